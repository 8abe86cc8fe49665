using System.IO;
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
