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

    /// <summary>
    /// The eGalax touch controller's HID API (the vendor's native library). Functions that report
    /// success return a Win32 BOOL.
    /// </summary>
    internal static class NativeMethods
    {
        private const string HidApi = "EGalaxHidApi";

        /// <summary>
        /// Calls the callback once for each eGalax HID device, with pContext handed through.
        /// </summary>
        [DllImport(HidApi)]
        internal static extern int EnumerateHidDevices(IntPtr pContext, ENUM_HID_PROC callback);

        /// <summary>
        /// Returns the handle of the device, or IntPtr.Zero when it cannot be opened.
        /// </summary>
        [DllImport(HidApi)]
        internal static extern IntPtr OpenHIDDevice(tagHIDDeviceInfo info);

        [DllImport(HidApi)]
        internal static extern void CloseHIDDevice(IntPtr deviceHandle);

        /// <summary>
        /// Writes the model name as a zero-terminated ANSI string into the buffer.
        /// </summary>
        [DllImport(HidApi)]
        internal static extern bool GetDevModelName(IntPtr deviceHandle, IntPtr buffer);

        [DllImport(HidApi)]
        internal static extern bool GetDevVersionName(IntPtr deviceHandle, IntPtr buffer);

        [DllImport(HidApi)]
        internal static extern bool GetReportID(IntPtr deviceHandle, out byte reportId);

        [DllImport(HidApi)]
        internal static extern bool SetReportID(IntPtr deviceHandle, byte reportId);

        /// <summary>
        /// With set 0 the current glove mode is read into mode, with set 1 mode is written.
        /// </summary>
        [DllImport(HidApi)]
        internal static extern bool FingerGloveMode(IntPtr deviceHandle, int set, ref byte mode);
    }
}
