using System;
using System.Runtime.InteropServices;

namespace DALLETRA.WpfCommon
{
    /// <summary>
    /// Window messages shared between instances of the applications.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// The handle that sends a posted message to every top-level window.
        /// </summary>
        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

        /// <summary>
        /// The message that asks a running instance to bring its window to the front; registered,
        /// so every process gets the same id.
        /// </summary>
        public static readonly int WM_SHOW = RegisterWindowMessage("DALLETRA_WM_SHOW");

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);

        [DllImport("user32")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
    }
}
