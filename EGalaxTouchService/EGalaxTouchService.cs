/*
 * Runs as a Windows service that exposes TouchService to local clients over a named-pipe WCF
 * endpoint, and starts the touch library's monitor after the host opens; stopping closes the host
 * before deactivating that monitor.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;
using PFlog4net;
using WelvoNia.EgalaxTouch;

namespace EGalaxTouchService
{
    /// <summary>
    /// The Windows service: hosts TouchService on the named pipe and watches the touch controller for
    /// replugs while it runs.
    /// </summary>
    public class EGalaxTouchService : ServiceBase
    {
        /// <summary>
        /// Set only in OnStart, so it stays null if the service stops before starting.
        /// </summary>
        private ServiceHost host;

        public EGalaxTouchService()
        {
            ServiceName = "EGalaxTouchService";
        }

        protected override void OnStart(string[] args)
        {
            Log.Info( this, $"{ServiceName} starting" );

            host = new ServiceHost(typeof(TouchService), new Uri(Constants.BASE_URI));
            host.AddServiceEndpoint(typeof(IEGalaxTouchService), new NetNamedPipeBinding(), Constants.ENDPOINT_IEGALAXTOUCHSERVICE);
            host.Open();

            // If host.Open throws, this line is never reached and the monitor stays off.
            EGalaxTouchLib.TouchService.Instance.InitializeMonitor();
            Log.Info( this, $"{ServiceName} running" );
        }

        protected override void OnStop()
        {
            Log.Info( this, $"{ServiceName} stopping" );
            // The null-conditional call handles a host that was never created.
            host?.Close();
            EGalaxTouchLib.TouchService.Instance.DeactivateMonitor();
        }
    }
}
