using System;
using System.Management;
using System.Threading.Tasks;
using PFlog4net;

namespace EGalaxTouchLib
{
    /// <summary>
    /// Watches Windows device arrival and removal and reapplies the stored touch settings once the
    /// touch controller comes back after it was lost.
    /// </summary>
    internal class TouchMonitor : IDisposable
    {
        private readonly ManagementEventWatcher watcher = new ManagementEventWatcher();
        private readonly TouchService touchService;

        /// <summary>
        /// Set only when a removal leaves no touch controller found, and cleared only after a
        /// restore succeeds. Arrivals of unrelated devices therefore do nothing unless the touch
        /// was lost first.
        /// </summary>
        private bool restoreSettings;

        /// <summary>
        /// The last queued search; each event's search runs after it, in the order the events came.
        /// </summary>
        private Task pending = Task.CompletedTask;
        private readonly object syncObject = new object();

        internal TouchMonitor(TouchService touchService)
        {
            this.touchService = touchService;

            MonitorDeviceChangeEvent();
        }

        private void MonitorDeviceChangeEvent()
        {
            Log.DebugEnterFunction(this);

            // This function is called if there is any change in hardware devices..
            WqlEventQuery query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 OR EventType = 3") ;
            query.WithinInterval = TimeSpan.FromSeconds(2);
            watcher.EventArrived += new EventArrivedEventHandler(Watcher_EventArrived);
            watcher.Query = query;
            watcher.Start();
        }

        #region Event Handlers
        /// <summary>
        /// This method is called when there is any changes in Hardware devices.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArrivedEventArgs"/> instance containing the event data.</param>
        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The work runs in tasks so the WMI event thread does not wait on HID enumeration; they
            // run one after another, so an arrival sees the flag a removal before it has set.
            // FindTouch and RestoreSettings catch their own exceptions, because this catch does
            // not reach into the tasks.
            Log.Debug(this, nameof(Watcher_EventArrived));
            try
            {
                //Checking for Event Type
                short eventType = Convert.ToInt16(e.NewEvent.Properties["EventType"].Value);
                if (eventType == 2)
                {
                    Log.Info(this, "Windows detected a new device");
                    // One Time Search
                    lock (syncObject) pending = pending.ContinueWith(_ =>
                    {
                        // If the restore fails, the flag stays set and the next arrival of any
                        // device retries.
                        if (restoreSettings && touchService.FindTouch(out tagHIDDeviceInfo _))
                        {
                            Log.Info(this, "Touch was restarted - restoring Settings.");
                            if (touchService.RestoreSettings())
                            {
                                restoreSettings = false;
                            }
                        }
                    });
                }

                if (eventType == 3)
                {
                    Log.Info(this, "Windows detected that a device was removed from the computer");
                    //1 Time Search
                    lock (syncObject) pending = pending.ContinueWith(_ =>
                    {
                        // If another device was removed while the touch is still present, the flag
                        // is left as it is.
                        if (!touchService.FindTouch(out tagHIDDeviceInfo _))
                        {
                            Log.Info(this, "Found no EGalax Touch!");
                            restoreSettings = true;
                        }
                    });
                }
            }
            catch (Exception exception)
            {
                Log.Error(this, exception.ToString());
            }
        }
        #endregion Event Handlers
        /// <summary>
        /// Stop comes before Dispose so that no further events arrive during disposal.
        /// </summary>
        public void Dispose()
        {
            watcher?.Stop();
            watcher?.Dispose();
        }
    }
}
