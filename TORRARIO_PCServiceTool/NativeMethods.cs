/*
 * Win32 interop for signalling between instances: a window message number registered by name, plus
 * PostMessage to broadcast it.
 */
using System;
using System.Runtime.InteropServices;

namespace TORRARIO_PCServiceTool
{
    class NativeMethods
    {
        public const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// RegisterWindowMessage returns the same number for the same string in every process.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME_{16B27D91-C039-48A3-AC26-B67646465703}");
        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32")]
        public static extern int RegisterWindowMessage(string message);
    }
}
