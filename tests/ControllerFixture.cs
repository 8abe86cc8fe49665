using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using WelvoNia.TORRARIO.ServiceControllerClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The controller stand-in on a pty at /dev/ttyACM0 (socat), SyleRa's ServiceControllerService in a
    /// ServiceHost on net.tcp loopback, and a client-library client connected to it with a ServiceControllerServiceClient
    /// as its callback object. The WMI device file holds the display whose brightness the keys change.
    /// </summary>
    public sealed class ControllerFixture : IDisposable
    {
        public const string PortName = "/dev/ttyACM0";

        /// <summary>
        /// Base rows of the controller's variable table. Values are written the way the board
        /// reports them: some decimal, some hex, one quoted text.
        /// </summary>
        public static readonly string[] Table =
        {
            "SYS_Version='1.3.1-b42'", "SYS_Revision=4711", "SYS_RevisionDate=2026-11-02", "SYS_BuildDate=2026-11-03",
            "SYS_FeatureMask=0x0011", "SYS_FiberOpticStatus=0x31", "SYS_Restart=0", "SYS_Bootloader=0",
            "KEY_Sensitivity=5", "KEY_Locked=0x00", "KEY_AutoLockTime=30",
            "TCU_OnTime=0x1234", "TCU_PoweredTime=5000", "TCU_Temp_Current=41.5", "TCU_Temp_CPU_On_Min=20.25",
            "TCU_Temp_CPU_On_Max=71", "DPU_Temp_Current=38", "DPU_Temp_CPU_On_Min=18.5", "DPU_Temp_CPU_On_Max=-3.5",
        };

        /// <summary>
        /// Suffixes of the temperature-range variables. Their index feeds the generated values in
        /// the constructor.
        /// </summary>
        public static readonly string[] RangeKeys =
            { "negative_20", "negative_10", "0", "10", "20", "30", "40", "50", "60", "70", "80", "90", "100", "over_100" };

        private readonly Process socat;
        private readonly ServiceHost host;
        private readonly DuplexChannelFactory<IServiceControllerService> factory;

        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "torrario-" + Guid.NewGuid().ToString("N"));
        public string TablePath => Path.Combine(Dir, "table.txt");
        public string EventsPath => Path.Combine(Dir, "events");
        public ServiceControllerServiceClient Client { get; } = new ServiceControllerServiceClient(null);
        public IServiceControllerService Proxy { get; }

        public ControllerFixture()
        {
            Directory.CreateDirectory(Dir);
            Assert.True(File.Exists(Paths.DeviceFile));
            // Production fields of both device and display. Each one is filled by
            // Parser.StringToHexString at width 16.
            var production = new[] { "Device_", "Display_" }.SelectMany(p => new[] { "SerialNumber", "PartNumber", "ProductionNumber", "Typecode", "ProductionDate" }
                .Select(f => $"{p}{f}={SyleRa.Parser.StringToHexString("", 16)}"));
            // Each value is 100 for Device or 200 for Display, plus 50 for On, plus the key's
            // index. So Device_Temp_CPU_Off_negative_20 is 100 and Display_Temp_CPU_On_over_100 is
            // 200 + 50 + 13 = 263.
            var temperatures = new[] { "Device_", "Display_" }.SelectMany(p => new[] { "Off", "On" }
                .SelectMany(s => RangeKeys.Select((k, i) => $"{p}Temp_CPU_{s}_{k}={(p == "Device_" ? 100 : 200) + (s == "On" ? 50 : 0) + i}")));
            File.WriteAllLines(TablePath, Table.Concat(production).Concat(temperatures));
            // The FIFO must exist before the controller opens it, so this waits for mkfifo to
            // finish.
            Run("mkfifo", EventsPath).WaitForExit();

            var controller = Path.Combine(Paths.Root, "stubs", "TorrarioController", "bin", "Debug", "TorrarioController.exe");
            socat = Run("socat", $"pty,link={PortName},raw,echo=0 \"EXEC:mono {controller} {TablePath} {EventsPath}\"");
            // Waits up to 100 × 50 ms for socat to create the pty link. On timeout the constructor
            // goes on without failing here.
            for (int i = 0; i < 100 && !File.Exists(PortName); i++)
                Thread.Sleep(50);

            var address = new Uri("net.tcp://127.0.0.1:" + Paths.FreePort() + "/SyleRa");
            host = new ServiceHost(typeof(SyleRa.ServiceControllerService), address);
            host.AddServiceEndpoint(typeof(SyleRa.IServiceControllerService), Binding(), SyleRa.SyleRa.ENDPOINT);
            host.Open();

            // Client is the callback object, so calls the service pushes to the client arrive
            // there.
            factory = new DuplexChannelFactory<IServiceControllerService>(Client, Binding(),
                new EndpointAddress(address + "/" + SyleRa.SyleRa.ENDPOINT));
            Proxy = factory.CreateChannel();
            // The controller answers once mono has started it behind the pty.
            for (int i = 0; i < 50 && string.IsNullOrEmpty(Proxy.GetComPortOfServiceController()); i++)
                Thread.Sleep(100);
        }

        /// <summary>Passes a line to the controller's events FIFO, as the board sends it by itself.</summary>
        public void Event(string line)
        {
            // Opening a FIFO for writing blocks until the controller's reader has it open. Closing
            // after the write ends that reader's stream, and the controller reopens the FIFO for
            // the next event.
            using (var events = new StreamWriter(new FileStream(EventsPath, FileMode.Open, FileAccess.Write)))
                events.Write(line + "\n");
        }

        /// <summary>
        /// Reads the table file rather than asking the controller, so it shows what the last Set
        /// stored. First throws if the name is absent.
        /// </summary>
        public string Variable(string name) =>
            File.ReadAllLines(TablePath).First(l => l.StartsWith(name + "=")).Substring(name.Length + 1);

        private static NetTcpBinding Binding() => new NetTcpBinding(SecurityMode.None);

        public static Process Run(string file, string arguments) =>
            Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });

        public void Dispose()
        {
            // Mono's duplex net.tcp channel does not close gracefully, so it is aborted.
            try { Proxy.Close(); } catch (CommunicationException) { }
            ((IClientChannel)Proxy).Abort();
            factory.Abort();
            host.Abort();
            if (!socat.HasExited)
                socat.Kill();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// xUnit gives every test class marked [Collection("controller")] this one fixture instance. It
    /// runs those classes one after another, so they share the table, the pty and the host.
    /// </summary>
    [CollectionDefinition("controller")]
    public class ControllerCollection : ICollectionFixture<ControllerFixture> { }
}
