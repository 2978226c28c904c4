namespace DALLETRA.LicenceManager {
    using System;
    using System.Threading;
    using System.Windows;
    using DALLETRA.WpfCommon;


    /// <summary>
    /// Entry point. One instance runs at a time: a second start asks the running one to show its
    /// window through the WM_SHOW message that MainWindow listens for, and ends.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            bool createdNew;
            using (Mutex mutex = new Mutex(true, "DALLETRA.LicenceManager", out createdNew)) {
                if (!createdNew) {
                    NativeMethods.PostMessage(NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOW, IntPtr.Zero, IntPtr.Zero);
                    return;
                }

                Application app = new Application();
                app.Run(new MainWindow());
            }
        }
    }
}
