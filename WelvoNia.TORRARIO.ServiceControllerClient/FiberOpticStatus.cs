/*
 * Names the bits of the status word that ReadFiberOpticStatus returns as a plain int; as a Flags
 * enum, several bits can be set at once and tested with HasFlag.
 */
using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [Flags]
    public enum FiberOpticStatus : uint
    {
        Installed = 0x0001,
        TX_Fault = 0x0002,
        LOS = 0x0004,
        LINK100 = 0x0008,
        LINK1000 = 0x0010,
        Duplex = 0x0020,
        TX = 0x0040,
        RX = 0x0080,
        Reserved100 = 0x0100,
        Reserved200 = 0x0200,
        Reserved400 = 0x0400,
        Reserved800 = 0x0800,
        Reserved1000 = 0x1000,
        Reserved2000 = 0x2000,
        Reserved4000 = 0x4000,
        Reserved8000 = 0x8000
    }
}
