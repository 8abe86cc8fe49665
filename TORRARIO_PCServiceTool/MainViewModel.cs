/*
 * Drives the main window: the hamburger menu pages and the single service client that page view
 * models reach through their parent. OnViewLoaded subscribes to client and session-switch events,
 * starts the client, and creates the home button settings. OnViewUnloaded removes the session
 * subscription and stops the client. When the proxy faults, the client is started again after five
 * seconds, and this repeats for as long as faults keep coming. A home key press runs the current
 * home button function, unless the session is locked or the console is disconnected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using TORRARIO_PCServiceTool.DataTypes;
using TORRARIO_PCServiceTool.Views;
using WelvoNia.TORRARIO.ServiceControllerClient;
using Microsoft.Win32;
using PFlog4net;
using Resources = TORRARIO_PCServiceTool.Views.Resources;

namespace TORRARIO_PCServiceTool
{
    /// <summary>
    /// DevExpress builds a runtime subclass: virtual properties raise change notifications, and
    /// OnShowExtendedDiagnosisChanged runs when ShowExtendedDiagnosis changes, which is why the
    /// constructor is protected.
    /// </summary>
    [POCOViewModel]
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// These flags are written by the session-switch handler and read by the button-press
        /// handler; volatile makes each read see the latest write.
        /// </summary>
        private volatile bool isSessionLocked;
        private volatile bool isDisconnected;

        /// <summary>
        /// Services are resolved on each access, so they work only once the view has registered
        /// them.
        /// </summary>
        protected ICurrentWindowService CurrentWindowService => this.GetService<ICurrentWindowService>();
        protected IMessageBoxService MessageBoxService => this.GetService<IMessageBoxService>();
        protected IDispatcherService DispatcherService => this.GetService<IDispatcherService>();
        /// <summary>
        /// The one client instance, shared with the page view models.
        /// </summary>
        public ServiceControllerServiceClient TORRARIOServiceClient { get; } = new ServiceControllerServiceClient(new NullLogger());

        protected MainViewModel()
        {
            PFlog4net.Log.CreateInstance(log4net.Core.Level.Debug);

            // The list order is the menu order; the extended diagnosis page is inserted at index
            // 3, right after Device diagnosis.
            Items = new ObservableCollection<HamburgerMenuItemModel>
            {
                new HamburgerMenuItemModel(Resources.Main.View_FrontkeySettings, nameof(FrontkeySettingsView)),
                new HamburgerMenuItemModel(Resources.Main.View_DeviceInformation, nameof(InformationView)),
                new HamburgerMenuItemModel(Resources.Main.View_DeviceDiagnosis, nameof(DiagnosisView)),
                new HamburgerMenuItemModel(Resources.Main.View_FibreOptics, nameof(FibreOpticsView)),
                new HamburgerMenuItemModel(Resources.Main.View_TouchscreenSettings, nameof(TouchscreenSettingsView)),
                new HamburgerMenuItemModel(Resources.Main.View_ProgramSettings, nameof(ProgramSettingsView)),
                new HamburgerMenuItemModel(Resources.Main.View_About, nameof(AboutView))
            };
            SelectedItem = Items[0];
        }

        public virtual ObservableCollection<HamburgerMenuItemModel> Items { get; protected set; }
        public virtual HamburgerMenuItemModel SelectedItem { get; set; }

        public virtual bool ShowExtendedDiagnosis { get; set; }

        public virtual HomeButtonSettingsModel HomeButtonSettings { get; protected set; }

        public virtual bool TORRARIOServiceNotConnected { get; protected set; }
        public virtual bool TORRARIOServiceControllerPortNotFound { get; protected set; }

        [Command]
        public void OnViewLoaded()
        {
            TORRARIOServiceClient.OnButtonPressReceived += OnButtonPressReceived;
            TORRARIOServiceClient.OnI2CWarningReceived += (sender, warning) =>
            {
                PFlog4net.Log.Debug(this, $"OnI2CWarningReceived {warning.WarningCount} {warning.InfoCount} {warning.ErrorCount}");
            };

            TORRARIOServiceClient.OnServiceProxyOpened += (sender, args) =>
            {
                // The property is bound in the view, so it is set on the UI thread.
                DispatcherService.Invoke(() =>
                {
                    PFlog4net.Log.Info(this, $"TORRARIOServiceClient connected.");
                    TORRARIOServiceNotConnected = false;
                });
            };

            TORRARIOServiceClient.OnServiceProxyFaulted += (sender, args) =>
            {
                // Invoke returns at the first await, so the 5-second wait does not block the UI
                // thread. If the restart faults again, this handler runs again, retrying every
                // five seconds.
                DispatcherService.Invoke(async () =>
                {
                    PFlog4net.Log.Info(this, $"TORRARIOServiceClient disconnected.");
                    TORRARIOServiceNotConnected = true;
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    StartTORRARIOService();
                });
            };

            SystemEvents.SessionSwitch += SystemEventsOnSessionSwitch;

            StartTORRARIOService();

            HomeButtonSettings = HomeButtonSettingsModel.Create();
        }

        private void SystemEventsOnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            PFlog4net.Log.Info(this, $"{e.Reason}");

            // Other reasons, such as remote connects, leave both flags unchanged.
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    this.isSessionLocked = true;
                    break;
                case SessionSwitchReason.SessionUnlock:
                    this.isSessionLocked = false;
                    break;
                case SessionSwitchReason.ConsoleDisconnect:
                    this.isDisconnected = true;
                    break;
                case SessionSwitchReason.ConsoleConnect:
                    this.isDisconnected = false;
                    break;
            }
        }

        [Command]
        public void OnViewUnloaded()
        {
            PFlog4net.Log.Info(this, "Stopping TORRARIO Service");

            SystemEvents.SessionSwitch -= SystemEventsOnSessionSwitch;

            TORRARIOServiceClient.Stop();
        }

        [Command]
        public void ActivateMainWindow()
        {
            // Show undoes the Hide from the tray, Normal undoes a minimize, and Activate brings
            // the window to the front.
            CurrentWindowService.Show();
            CurrentWindowService.SetWindowState(WindowState.Normal);
            CurrentWindowService.Activate();
        }

        private void OnButtonPressReceived(object sender, ButtonPressEventArg e)
        {
            // While locked or disconnected, key presses are logged and dropped, not queued.
            if (this.isSessionLocked || this.isDisconnected)
            {
                PFlog4net.Log.Debug(this, $"Session is locked {this.isSessionLocked} or disconnected {this.isDisconnected}");
                return;
            }

            PFlog4net.Log.Debug(this, $"OnButtonPressReceived {e.Button} {e.Status}");

            // Status true is taken as the press; only the home key does anything, dispatched to
            // the UI thread.
            if (e.Button == SCButton.Home && e.Status)
            {
                DispatcherService.BeginInvoke(() =>
                {
                    HomeButtonSettings.StartCurrentFunction();
                });
            }
        }

        protected void OnShowExtendedDiagnosisChanged()
        {
            PFlog4net.Log.Debug(this, "OnShowExtendedDiagnosisChanged()");

            // The check keeps repeated true settings from adding the page twice.
            bool alreadyExists = Items.Any(x => x.PageName == nameof(ExtendedDiagnosisView));

            if (ShowExtendedDiagnosis && !alreadyExists)
            {
                Items.Insert(3, new HamburgerMenuItemModel(Resources.Main.View_ExtendedDiagnosis, nameof(ExtendedDiagnosisView)));
            }
        }

        private void StartTORRARIOService()
        {
            try
            {
                PFlog4net.Log.Debug(this, $"Starting TORRARIO Service");
                var result = TORRARIOServiceClient.Start();

                PFlog4net.Log.Info(this, string.Format(Resources.Main.MessageBox_Title_TORRARIOServiceReturnedWithError, result));

                string errorMessage = string.Empty;
                // Only the two serial-port results give a message; every other result leaves it
                // empty, so the port flag below is false.
                switch (result)
                {
                    case StartResultEnum.SerialPortNotFound:
                        errorMessage = Resources.Main.MessageBox_Text_SerialPortNotFound;
                        break;
                    case StartResultEnum.SerialPortNotOpened:
                        errorMessage = Resources.Main.MessageBox_Text_SerialPortNotOpened;
                        break;
                }

                // BeginInvoke queues the flag update, whether this runs on the UI thread from the
                // load or the fault handler.
                DispatcherService.BeginInvoke(() =>
                {
                    TORRARIOServiceControllerPortNotFound = !string.IsNullOrEmpty(errorMessage);
                });
            }
            catch (Exception ex)
            {
                // Any exception from Start shows the error and then ends the process with exit
                // code 1000 once the box is closed.
                DispatcherService.BeginInvoke(() =>
                {
                    MessageBoxService.Show(
                        string.Format(Resources.Main.MessageBox_Text_FatalErrorConnectingService, ex.Message),
                        Resources.Main.MessageBox_Title_FatalErrorConnectingService,
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);

                    Environment.Exit(1000);
                });

            }
        }
    }
}
