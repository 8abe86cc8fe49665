using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    // 1 Disable the power button
    // 2 sleep when power button is pressed (instedet of shutting down)
    // 4 no power on on start up
    // 8 reserved
    // 16 has fibre optic
    // 32 reserved
    // 64 reserved
    // 128 reserved
    // 256 disable capacitive touch
    // 512 disable up key for brightness change
    // 1024 disable down key for brightness change
    // 2048 disable the home key
    // 4096 enable keypad locking
    // 8192 lock keypad on startup
    // 16384 reserved
    // 32768 reserved

    [Flags]
    public enum Features : uint
    {
        /// <summary>
        /// Bit values must match the controller's feature mask; the mask travels as int through
        /// ReadFeatureMask and WriteFeatureMask, so casts to and from this uint enum are needed.
        /// </summary>
        PwrBtn_Disable = 0x0001,
        PwrBtn_Sleep = 0x0002,
        NoPwrOn_Startup = 0x0004,
        /// <summary>
        /// Reserved bits stay in the enum so masks read from the controller can be written back
        /// with those bits unchanged.
        /// </summary>
        Reserved8 = 0x0008,
        FibreOpticEnabled = 0x0010,
        Reserved20 = 0x0020,
        Reserved40 = 0x0040,
        Reserved80 = 0x0080,
        TouchDisable = 0x0100,
        NoBrightnessUp = 0x0200,
        NoBrightnessDown = 0x0400,
        NoHomeButton = 0x0800,
        EnableKeypadLocking = 0x1000,
        LockKeypadOnStartup = 0x2000,
        Reserved4000 = 0x4000,
        Reserved8000 = 0x8000
    }
}
