namespace EGalaxTouchLib.DataTypes
{
    /// <summary>
    /// The numeric value is the report ID. ReadDeviceSettings reports MouseMode for ID 1 and
    /// MultiTouch for every other ID.
    /// </summary>
    public enum MouseMode
    {
        Unknown = -1,
        MouseMode = 1, // support mouse
        MultiTouch = 6 // support touch, no mouse
    }

    /// <summary>
    /// The numeric value equals the byte read and written through FingerGloveMode.
    /// </summary>
    public enum GloveMode
    {
        Unknown = -1,
        DefaultSensitivity = 0,   // Glove Mode Disable
        HigherSensitivity = 1  // Glove Mode Enable
    }
}
