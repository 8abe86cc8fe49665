/*
 * Defines two bit-flag sets, a feature mask and a fiber-optic status word, whose named values all
 * lie in the low 16 bits. Reserved members keep unnamed bits listed.
 */
using System;

namespace SyleRa
{
    /// <summary>
    /// Feature Mask values
    /// </summary>
    [Flags]
    public enum Features : uint
    {
        /// <summary>
        /// Each value is a single bit, so values combine with OR; for example PwrBtn_Disable |
        /// TouchDisable gives 0x101.
        /// </summary>
        PwrBtn_Disable = 0x00000001,
        PwrBtn_Sleep = 0x00000002,
        NoPwrOn_Startup = 0x00000004,
        Reserved8 = 0x00000008,
        FibreOpticEnabled = 0x00000010,
        Reserved20 = 0x00000020,
        Reserved40 = 0x00000040,
        Reserved80 = 0x00000080,
        TouchDisable = 0x00000100,
        NoBrightnessUp = 0x00000200,
        NoBrightnessDown = 0x00000400,
        NoHomeButton = 0x00000800,
        EnableKeypadLocking = 0x00001000,
        LockKeypadOnStartup = 0x00002000,
        Reserved4000 = 0x00004000,
        Reserved8000 = 0x00008000,
    }

    /// <summary>
    /// Status bits combine the same way; for example Installed | LINK1000 | Duplex is 0x31.
    /// </summary>
    [Flags]
    public enum FiberOpticStatus : uint
    {
        Installed = 0x00000001,
        TX_Fault = 0x00000002,
        LOS = 0x00000004,
        LINK100 = 0x00000008,
        LINK1000 = 0x00000010,
        Duplex = 0x00000020,
        TX = 0x00000040,
        RX = 0x00000080,
        Reserved100 = 0x00000100,
        Reserved200 = 0x00000200,
        Reserved400 = 0x00000400,
        Reserved800 = 0x00000800,
        Reserved1000 = 0x00001000,
        Reserved2000 = 0x00002000,
        Reserved4000 = 0x00004000,
        Reserved8000 = 0x00008000,
    }
}
