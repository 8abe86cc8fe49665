using System;
using System.Management;

namespace EGalaxTouchLib
{
    /// <summary>
    /// Switches Plug and Play devices off and on through WMI's Win32_PnPEntity Disable and Enable
    /// methods.
    /// </summary>
    internal static class DisableHardware
    {
        /// <summary>
        /// Disables (or enables) each device whose hardware id the filter accepts. Returns false when
        /// no device matched or a device refused.
        /// </summary>
        public static bool DisableDevice(Func<string, bool> filter, bool disable)
        {
            bool found = false;
            bool success = true;
            using (var searcher = new ManagementObjectSearcher("SELECT DeviceID FROM Win32_PnPEntity"))
            using (var devices = searcher.Get())
            {
                foreach (ManagementObject device in devices)
                {
                    var deviceId = device.GetPropertyValue("DeviceID") as string;
                    if (deviceId == null || !filter(deviceId))
                        continue;

                    found = true;
                    var result = device.InvokeMethod(disable ? "Disable" : "Enable", null);
                    success &= Convert.ToUInt32(result) == 0;
                }
            }

            return found && success;
        }
    }
}
