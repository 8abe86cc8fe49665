using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    internal static class Paths
    {
        /// <summary>The checkout's root: the first folder above the test assembly that holds stubs/.</summary>
        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(Paths).Assembly.Location));
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>
        /// The WMI device file of every test (stubs/System.Management and the native eGalax API read it):
        /// the display, the touch controller and the service controller's serial device.
        /// </summary>
        public static readonly string DeviceFile = CreateDeviceFile();

        public const string TouchRow = @"Win32_PnPEntity|DeviceID=HID\VID_0EEF&PID_C000&COL01\7&2F3C1A&0&0000|Description=HID-compliant touch screen|Model=eGalaxTouch EXC3189|Version=3189_v1.4.1|ConfigManagerErrorCode=0";

        private static string CreateDeviceFile()
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "torrario-devices-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, new[]
            {
                @"WmiMonitorBrightnessMethods|InstanceName=DISPLAY\TORRARIO\1&0&UID0|CurrentBrightness=100",
                @"Win32_PnPEntity|DeviceID=USB\VID_0483&PID_5740\TORRARIO0001|Description=USB Serial Device|ConfigManagerErrorCode=0",
                TouchRow,
            });
            Environment.SetEnvironmentVariable("WMI_DEVICE_FILE", path);
            return path;
        }

        /// <summary>The device file's row that starts like prefix, or null.</summary>
        public static string Row(string prefix) => File.ReadAllLines(DeviceFile).FirstOrDefault(l => l.StartsWith(prefix));

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
