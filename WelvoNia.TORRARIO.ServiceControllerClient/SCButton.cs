using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    /// <summary>
    /// The types of the buttons supported by the Service Controller.
    /// </summary>
    public enum SCButton
    {
        /// <summary>
        /// Sits outside the zero-based range, so it can never collide with a real button value.
        /// </summary>
        Invalid = -1,
        Power = 0,
        Touch,
        BrightnessDown,
        BrightnessUp,
        Home
    }

    /// <summary>
    /// Event arguments to report the button events.
    /// </summary>
    public class ButtonPressEventArg : EventArgs
    {
        /// <summary>
        /// <see cref="SCButton"/>
        /// </summary>
        public readonly SCButton Button;
        /// <summary>
        /// True if the events means the button is pressed, otherwise it means the button was released.
        /// </summary>
        public readonly bool Status;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="button"><see cref="Button"/></param>
        /// <param name="status"><see cref="Status"/></param>
        public ButtonPressEventArg(SCButton button, bool status)
        {
            this.Button = button;
            this.Status = status;
        }
    }
}
