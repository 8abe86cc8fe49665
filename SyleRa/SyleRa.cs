/*
 * Runs as a Windows service that hosts the WCF ServiceControllerService on a local named pipe.
 * OnStart creates and opens the host, and OnStop closes and disposes it. Power broadcasts go to
 * ServiceControllerService.PowerStateChanged as either Suspend or Resume.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;

namespace SyleRa
{
    public class SyleRa : ServiceBase
    {
        // Constants
        public const string ENDPOINT = "ServiceControllerService";
        public const string BASE_URI = "net.pipe://localhost/Dordevel+Quadalio/SyleRa";

        // Fields
        private ServiceHost host;
        private System.ComponentModel.IContainer components;

        // Inititalization
        public SyleRa()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If started open and host and wait for incoming requests through the named pipe.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log.Info(this, string.Format("{0} starting.", ServiceName));

            // ENDPOINT is a relative address, so clients connect to BASE_URI followed by
            // /ServiceControllerService. The infinite send and receive timeouts keep idle pipe
            // sessions from being closed.
            host = new ServiceHost(typeof(ServiceControllerService),
                new Uri(BASE_URI)
            );

            // Create named pipe endpoint without proxy
            NetNamedPipeBinding namedPipeBinding = new NetNamedPipeBinding()
            {
                OpenTimeout = TimeSpan.FromSeconds(5),
                CloseTimeout = TimeSpan.FromSeconds(5),
                SendTimeout  = TimeSpan.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue
            };

            // Add the created endpoint to the service host
            host.AddServiceEndpoint(
                typeof(IServiceControllerService),
                namedPipeBinding,
                ENDPOINT
            );

            // Open comes after AddServiceEndpoint because an opened host can no longer take
            // endpoints. If Open throws, the exception leaves OnStart and the service fails to
            // start.
            host.Open();

            Log.Info(this, string.Format("{0} running.", ServiceName));
        }

        protected override void OnStop()
        {
            Log.Info(this, string.Format("{0} stopping.", ServiceName));

            // host is null when OnStop runs without OnStart having created it.
            if (host != null)
            {
                host.Close();
                ((IDisposable)host).Dispose();
            }
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            Log.Info(this, "Received: " + powerStatus);

            // Of all broadcasts, only Suspend and the three resume statuses are forwarded. Any
            // other status, such as a battery or power-source change, is only logged.
            if (powerStatus == PowerBroadcastStatus.Suspend)
                ServiceControllerService.PowerStateChanged(this, ServiceControllerService.PowerStatus.Suspend);
            else if (
                powerStatus == PowerBroadcastStatus.ResumeAutomatic ||
                powerStatus == PowerBroadcastStatus.ResumeCritical  ||
                powerStatus == PowerBroadcastStatus.ResumeSuspend
            ) ServiceControllerService.PowerStateChanged(this, ServiceControllerService.PowerStatus.Resume);

            return base.OnPowerEvent(powerStatus);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CanHandlePowerEvent must be true, or Windows never calls OnPowerEvent.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanHandlePowerEvent = true;
            this.ServiceName = "Dordevel+Quadalio TORRARIO Service";
        }
    }
}
