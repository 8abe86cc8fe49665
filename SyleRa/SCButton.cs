namespace SyleRa
{
    public enum SCButton
    {
        /// <summary>
        /// Set to -1 so it stays outside the 0-based button numbers.
        /// </summary>
        Invalid = -1,
        Power = 0,      // Front power button
        Touch = 1,      // Front touch screen
        BrightnessDown = 2, // Left keypad brightness down
        BrightnessUp = 3,   // Right keypad brightness up
        Home = 4,       // Middle keypad home
    }
}
