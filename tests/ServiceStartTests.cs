/*
 * Starts each service program as a separate mono-service process and checks its event log, which
 * MONO_EVENTLOG_TYPE points at a fresh temp folder. The last entry of a data row is the stop
 * message; all earlier entries must appear while the service runs. The service is killed using the
 * process id in its lock file, and then the stop message is awaited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>Both services start and stop under mono-service, as under the Service Control Manager.</summary>
    public class ServiceStartTests
    {
        /// <summary>
        /// Joins every .log file under the folder. Returns an empty string until the folder exists,
        /// since nothing is logged before the service writes.
        /// </summary>
        private static string EventLog(string dir) => string.Join("\n",
            Directory.Exists(dir) ? Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText) : new string[0]);

        [Theory]
        [InlineData("SyleRa", "SyleRa.exe", "Dordevel+Quadalio TORRARIO Service running.", "Dordevel+Quadalio TORRARIO Service stopping.")]
        [InlineData("EGalaxTouchService", "EGalaxTouchService.exe", "Initializing Service", "WriteGloveMode(1) returned True", "EGalaxTouchService running", "EGalaxTouchService stopping")]
        public void ServiceStartsLogsAndStops(string folder, string program, params string[] entries)
        {
            Assert.True(File.Exists(Paths.DeviceFile));
            // A stored GloveMode of 1 is in place before the start, which the touch service's row
            // expects as "WriteGloveMode(1) returned True".
            using (var settings = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Dordevel+Quadalio\EGalaxService"))
            {
                settings.SetValue("GloveMode", 1, RegistryValueKind.DWord);
                settings.Flush();
            }
            var dir = Path.Combine(Path.GetTempPath(), "torrario-start-" + Guid.NewGuid().ToString("N"));
            var bin = Path.Combine(Paths.Root, folder, "bin", "Debug");
            // The lock file lies beside the log folder, not inside it. The code waits for the
            // launcher to exit and then relies on the lock file for the service's process id.
            var start = new ProcessStartInfo("mono-service", $"-l:{dir}.lock -d:{bin} {program}") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + dir;
            Process.Start(start).WaitForExit();

            var watch = Stopwatch.StartNew();
            try
            {
                // Waits up to 20 seconds for the last running entry, then requires every entry
                // except the stop message.
                while (!EventLog(dir).Contains(entries[entries.Length - 2]) && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Thread.Sleep(100);
                foreach (var running in entries.Take(entries.Length - 1))
                    Assert.Contains(running, EventLog(dir));
            }
            finally
            {
                // Kills the service in finally, so it stops even when an assert above fails.
                Process.Start("kill", File.ReadAllText(dir + ".lock").Trim()).WaitForExit();
            }

            // The same stopwatch continues, so the stop wait ends 30 seconds after the start, not
            // 30 seconds after the kill.
            while (!EventLog(dir).Contains(entries.Last()) && watch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(100);
            Assert.Contains(entries.Last(), EventLog(dir));
        }
    }
}
