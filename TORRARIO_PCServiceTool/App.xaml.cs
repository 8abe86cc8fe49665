/*
 * Runs the program as a single instance. It shows the splash screen, creates the log, and sets the
 * UI culture from the stored language unless that is null or "System". It then tries to take the
 * named mutex without waiting. If it gets the mutex, it builds and shows the main window, passes
 * on whether /ExtendedDiagnosis was given, and minimizes the window if /min was given. If it does
 * not, it broadcasts the show message so the running window comes forward (unless /min was given)
 * and exits. OnExit releases the mutex.
 */
using DevExpress.Xpf.Core;
using PFlog4net;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TORRARIO_PCServiceTool.Views;

namespace TORRARIO_PCServiceTool
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// The fixed name makes every start of the program open the same mutex, so only one process
        /// can hold it.
        /// </summary>
        private readonly Mutex mutex = new Mutex(true, "{AED63790-7652-4078-99E4-5DC0FEB2F06E}");

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            try
            {
                DXSplashScreen.Show<SplashScreenView>();

                PFlog4net.Log.CreateInstance();

                PFlog4net.Log.Debug(this, "Checking for Language Setting in Registry");

                var currentLanguage = ProgramSettingsViewModel.ReadCurrentLanguage();
                // An unknown culture name makes GetCultureInfo throw, which ends up in the catch
                // below with exit code 1.
                if (currentLanguage != null && !currentLanguage.Equals("System", StringComparison.InvariantCultureIgnoreCase))
                {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(currentLanguage);
                }

                bool minimizeAtStartup = e.Args.Any() && e.Args.Contains("/min");
                // A zero timeout returns at once: true means this process holds the mutex, false
                // means another instance does.
                if (mutex.WaitOne(TimeSpan.Zero, true))
                {
                    MainWindow wnd = new MainWindow();
                    (wnd.DataContext as MainViewModel).ShowExtendedDiagnosis = e.Args.Any() && e.Args.Contains("/ExtendedDiagnosis");
                    wnd.Show();

                    DXSplashScreen.Close();

                    if (minimizeAtStartup)
                    {
                        // Minimizing after Show makes the window's StateChanged handler hide it,
                        // so a /min start leaves it only in the tray.
                        wnd.WindowState = System.Windows.WindowState.Minimized;
                    }
                }
                else
                {
                    if (!minimizeAtStartup)
                    {
                        // The running instance's window hook reacts to this broadcast by restoring
                        // and activating its window.
                        NativeMethods.PostMessage(
                        (IntPtr)NativeMethods.HWND_BROADCAST,
                        NativeMethods.WM_SHOWME,
                        IntPtr.Zero,
                        IntPtr.Zero);
                    }
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                PFlog4net.Log.Error(this, "Exception Loading program", ex);
                // Without a window the program ends, so that the mutex it may hold does not keep
                // later starts out.
                Environment.Exit(1);
            }
        }
        protected override void OnExit(System.Windows.ExitEventArgs e)
        {
            mutex.ReleaseMutex();
            base.OnExit(e);
        }
    }
}
