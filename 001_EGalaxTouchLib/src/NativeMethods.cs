using System;
using System.Runtime.InteropServices;

namespace EGalaxTouchLib
{
    internal struct HWND__ // Needed for declaration of HWND
    {
        public int unused;
    }

    internal struct tagTouchRaw
    {
        public int cx;
        public int cy;
        public int cz;
        public int bPressed;
    }

    internal struct tagMTouchPoint
    {
        public byte State;
        public byte ContactID;
        public int X;
        public int Y;
        public int CX;
        public int CY;
        public int CZ;
    }

    /// <summary>
    /// Field order and types define the unmanaged layout, so fields must not be reordered or
    /// resized.
    /// </summary>
    internal struct tagHIDDeviceInfo
    {
        /// <summary>
        /// The name is stored inline as 512 characters. With the default Ansi marshalling that is
        /// 512 bytes, and longer names are truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string strDeviceName;
        public uint m_ulInLength;
        public uint m_ulOutLength;
        public ushort m_VID;
        public ushort m_PID;
    }

    internal struct tagMTContacts
    {
        public byte State;
        public byte ContactID;
        public UInt16 cx;
        public UInt16 cy;
        public UInt16 cz;
        public UInt16 Filter;
    }

    internal struct tagMTReport
    {
        public byte ReportID;
        public byte NumsOfContacts;

        /// <summary>
        /// The report always marshals exactly 5 contact slots. NumsOfContacts tells how many of
        /// them are used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.Struct)]
        public tagMTContacts[] Contact;

        public int ScanTime;
    }

    /// <summary>
    /// The strings are marshalled as ANSI by default. EnumCallback always returns 1.
    /// </summary>
    internal delegate int ENUM_HID_PROC(IntPtr pContext,
    [In] string szSymbolicName,
    [In] string szProduct,
    uint ulInLength,
    uint ulOutLength);

    internal delegate void MTOUCHPOINT_CALLBACK(
                                                                            IntPtr pContext,
                                                                            IntPtr pMTouchPointArray,
                                                                            int CountOfPoints,
        [In, MarshalAs(UnmanagedType.LPStr)]                                string pDevName
        );

    internal delegate void TOUCHHOOK_CALLBACK(
                                            System.IntPtr pContext,
                                            System.IntPtr wParam,
                                            System.IntPtr lParam
        );
}
