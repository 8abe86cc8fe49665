/*
 * Loads the touch controller's name, version, selectable modes and current settings over a
 * named-pipe WCF channel when the view loads, and writes the edited modes and disable flag back on
 * Save. Each command opens its own channel and closes it after its calls. ShowWarning comes on
 * when a read returns null, a write reports false or any call throws, and goes off again after a
 * complete read or a successful write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using DevExpress.Mvvm.DataAnnotations;
using PFlog4net;
using WelvoNia.EgalaxTouch;

namespace TORRARIO_PCServiceTool.Views
{
    /// <summary>
    /// Reads and writes the touch controller's settings through the EGalaxTouchService.
    /// </summary>
    [POCOViewModel]
    public class TouchscreenSettingsViewModel
    {
        public virtual string TouchName { get; protected set; }
        public virtual string TouchVersion { get; protected set; }

        /// <summary>
        /// The selectable modes, value to name.
        /// </summary>
        public virtual Dictionary<byte, string> MouseModes { get; protected set; }
        public virtual Dictionary<byte, string> GloveModes { get; protected set; }

        public virtual byte MouseMode { get; set; }
        public virtual byte GloveMode { get; set; }
        public virtual bool TouchDisable { get; set; }
        public virtual bool ShowWarning { get; protected set; }

        protected TouchscreenSettingsViewModel()
        {
        }

        private static IEGalaxTouchService Connect()
        {
            // Each call creates a new channel to the endpoint in Constants; the caller closes it
            // through IClientChannel once its calls are done.
            return ChannelFactory<IEGalaxTouchService>.CreateChannel(new NetNamedPipeBinding(), new EndpointAddress(Constants.URI_IEGALAXTOUCHSERVICE));
        }

        [AsyncCommand]
        public async Task OnViewLoaded()
        {
            try
            {
                var service = Connect();
                // Info and settings are read one after the other on the same channel, and either
                // may come back null.
                var info = await service.ReadDeviceInfoAsync();
                var settings = await service.ReadDeviceSettingsAsync();
                // Modes are keyed by their byte value, so MouseMode and GloveMode hold keys of
                // these dictionaries; two modes sharing a value would make ToDictionary throw and
                // end in the warning.
                MouseModes = service.GetAvailableMouseModes().ToDictionary(mode => mode.Value, mode => mode.Name);
                GloveModes = service.GetAvailableGloveModes().ToDictionary(mode => mode.Value, mode => mode.Name);
                ((IClientChannel)service).Close();

                TouchName = info?.TouchName;
                TouchVersion = info?.TouchVersion;
                // With null settings the mode and disable values keep what they had.
                if (settings != null)
                {
                    MouseMode = settings.MouseMode;
                    GloveMode = settings.GloveMode;
                    TouchDisable = settings.TouchDisable;
                }

                ShowWarning = info == null || settings == null;
            }
            catch (Exception ex)
            {
                Log.Error(this, "Exception reading the touch settings", ex);
                ShowWarning = true;
            }
        }

        [AsyncCommand]
        public async Task Save()
        {
            try
            {
                var service = Connect();
                // Only the two modes and the disable flag are written; name and version are
                // read-only.
                var ok = await service.WriteDeviceSettingsAsync(new DeviceSettings { MouseMode = MouseMode, GloveMode = GloveMode, TouchDisable = TouchDisable });
                ((IClientChannel)service).Close();
                Log.Info(this, $"WriteDeviceSettingsAsync returned {ok}");
                // A false result from the service shows the warning just as an exception does.
                ShowWarning = !ok;
            }
            catch (Exception ex)
            {
                Log.Error(this, "Exception writing the touch settings", ex);
                ShowWarning = true;
            }
        }
    }
}
