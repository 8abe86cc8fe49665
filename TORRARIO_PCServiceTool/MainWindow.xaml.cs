/*
 * Keeps the main window in the tray. Minimizing, or closing and answering Yes, hides the window
 * instead of ending the program. A hook on the window procedure listens for the registered show
 * message that a second instance broadcasts, and it restores and activates the window.
 */
using System;
using System.ComponentModel;
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Interop;
using DevExpress.Xpf.WindowsUI;
using TORRARIO_PCServiceTool.Views;

namespace TORRARIO_PCServiceTool
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ThemedWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hiding a minimized window takes it out of the taskbar; WndProc later shows it again.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                Hide();
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The hook needs the native window handle, which exists only from OnSourceInitialized
            // on.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Yes cancels the close and hides the window; No lets the close go on, which ends the
            // program.
            var result = WinUIMessageBox.Show(Views.Resources.Main.MessageBox_Text_MinimizeToTray, Views.Resources.Main.MessageBox_Title_MinimizeToTray, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                e.Cancel = true;
                Hide();
            }

            base.OnClosing(e);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_SHOWME)
            {
                // Show is required because a minimized window was also hidden by the StateChanged
                // handler, and a window kept running in the tray was hidden by OnClosing.
                if (WindowState == WindowState.Minimized || !IsVisible)
                {
                    Show();
                    WindowState = WindowState.Normal;
                }

                Activate();
            }

            // Returning zero without setting handled lets every message, this one included, go on
            // to normal processing.
            return IntPtr.Zero;
        }
    }
}
