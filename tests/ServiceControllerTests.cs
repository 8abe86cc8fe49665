/*
 * Runs each job of the service controller service through the IServiceControllerService proxy of a
 * shared fixture in the "controller" collection. xUnit builds a new instance for every test, and
 * the constructor reopens the fixture's port, so a test that closes the port or suspends the
 * service still leaves the next test an open port. Results are checked in two ways: by the proxy's
 * return values, and by reading the fixture's variables by name. Events such as raw data, key
 * presses, I2C warnings and brightness changes arrive asynchronously and are polled with WaitFor.
 * Tests that change shared state, such as the fixture's table file or event handlers, undo it in
 * finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using WelvoNia.TORRARIO.ServiceControllerClient;
using Xunit;

namespace Tests
{
    /// <summary>Each job of SyleRa's ServiceControllerService, called through the client library's contract.</summary>
    [Collection("controller")]
    public class ServiceControllerTests
    {
        /// <summary>
        /// Shared by every test in the collection; xUnit passes it to each constructor, so port
        /// state and subscribed handlers carry over between tests.
        /// </summary>
        private readonly ControllerFixture fixture;
        private IServiceControllerService Proxy => fixture.Proxy;

        public ServiceControllerTests(ControllerFixture fixture)
        {
            this.fixture = fixture;
            // Open must report true even when an earlier test left the port open, because every
            // test, including the first, passes through here.
            Assert.True(Proxy.Open(ControllerFixture.PortName));
        }

        /// <summary>
        /// Polls the condition every 20 ms until it holds or five seconds pass, then evaluates it
        /// once more. A condition that becomes true right at the deadline still counts, and a
        /// timeout returns false, so Assert.True fails instead of the test hanging. The condition
        /// runs many times, so it must have no side effects.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(5))
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public void FindsOpensAndClosesTheControllerPort()
        {
            Assert.Contains(ControllerFixture.PortName, Proxy.GetPorts());
            Assert.Equal(ControllerFixture.PortName, Proxy.GetComPortOfServiceController());
            Assert.True(Proxy.IsAlive());
            // The service must report the assembly version of its own program, read here from the
            // same assembly loaded in the test process.
            Assert.Equal(typeof(SyleRa.SyleRa).Assembly.GetName().Version.ToString(), Proxy.GetServiceVersion());

            // IsAlive must follow the port state: false after Close, true again after reopening.
            Assert.True(Proxy.Close());
            Assert.False(Proxy.IsAlive());
            Assert.True(Proxy.Open(ControllerFixture.PortName));
            Assert.True(Proxy.IsAlive());
        }

        [Fact]
        public void ReadsFirmwareVersion()
        {
            Assert.True(Proxy.ReadFirmwareVersion(out var version));
            // The version keeps the quotes the controller sends; ToolLogicTests shows
            // FirmwareVersionModel dropping them.
            Assert.Equal("'1.3.1-b42'", version.Version);
            Assert.Equal("4711", version.Revision);
            Assert.Equal("2026-11-02", version.RevisionDate);
            Assert.Equal("2026-11-03", version.BuildDate);
        }

        [Fact]
        public void WritesAndReadsProductionDataOfBothEeproms()
        {
            var cpu = new ProductionData { SerialNumber = "SN-1001", PartNumber = "70123456", ProductionNumber = "P-77", Typecode = "TORRARIO-15", ProductionDate = "2026-10-01" };
            var dpu = new ProductionData { SerialNumber = "SN-2002", PartNumber = "70654321", ProductionNumber = "P-88", Typecode = "DPU-15", ProductionDate = "2026-09-30" };
            Assert.True(Proxy.WriteProductionData(EEPROM.CPU, cpu));
            Assert.True(Proxy.WriteProductionData(EEPROM.DPU, dpu));

            // Device_ variables belong to the CPU EEPROM, and the DPU write that followed must not
            // have replaced them. The variable holds the serial as hex digits padded with zeros,
            // and only the first 32 digits (16 bytes) are compared.
            Assert.Equal("534E2D3130303100000000000000000000000000000000000000000000000000".Substring(0, 32), fixture.Variable("Device_SerialNumber"));
            Assert.True(Proxy.ReadProductionData(EEPROM.CPU, out var readCpu));
            Assert.True(Proxy.ReadProductionData(EEPROM.DPU, out var readDpu));
            Assert.Equal(new[] { "SN-1001", "70123456", "P-77", "TORRARIO-15", "2026-10-01" },
                new[] { readCpu.SerialNumber, readCpu.PartNumber, readCpu.ProductionNumber, readCpu.Typecode, readCpu.ProductionDate });
            Assert.Equal(new[] { "SN-2002", "70654321", "P-88", "DPU-15", "2026-09-30" },
                new[] { readDpu.SerialNumber, readDpu.PartNumber, readDpu.ProductionNumber, readDpu.Typecode, readDpu.ProductionDate });
        }

        [Fact]
        public void WritesAndReadsFeatureMask()
        {
            // The proxy takes the mask as int, so the flags are combined first and then cast.
            int mask = (int)(Features.FibreOpticEnabled | Features.NoHomeButton | Features.EnableKeypadLocking);
            Assert.True(Proxy.WriteFeatureMask(mask));
            // The controller's variable holds the written mask as hex text.
            Assert.Equal("0x1810", fixture.Variable("SYS_FeatureMask"));
            Assert.True(Proxy.ReadFeatureMask(out var read));
            Assert.Equal(mask, read);
        }

        [Fact]
        public void WritesAndReadsKeypadSettings()
        {
            Assert.True(Proxy.WriteKeypadSensitivity(7));
            Assert.True(Proxy.ReadKeypadSensitivity(out var sensitivity));
            Assert.Equal(7, sensitivity);

            Assert.True(Proxy.WriteKeypadLocked(true));
            // A locked keypad is stored as "0xff", not as "1".
            Assert.Equal("0xff", fixture.Variable("KEY_Locked"));
            Assert.True(Proxy.ReadKeypadLocked(out var locked));
            Assert.True(locked);
            Assert.True(Proxy.WriteKeypadLocked(false));
            Assert.True(Proxy.ReadKeypadLocked(out locked));
            Assert.False(locked);

            // The auto-lock time must survive a write and read unchanged; 120 is used as the
            // example value.
            Assert.True(Proxy.WriteKeypadAutoLockTime(120));
            Assert.True(Proxy.ReadKeypadAutoLockTime(out var autoLock));
            Assert.Equal(120, autoLock);
        }

        [Fact]
        public void ReadsDiagnosticData()
        {
            Assert.True(Proxy.ReadDiagnosticData(out var data));
            // 0x1234 is 4660. The expected values include fractions and a negative temperature, so
            // the reading must keep both sign and decimals.
            Assert.Equal(0x1234, data.TCU_OnTime);
            Assert.Equal(5000, data.TCU_PoweredTime);
            Assert.Equal(41.5, data.TCU_Temp_Current);
            Assert.Equal(20.25, data.TCU_Temp_CPU_On_Min);
            Assert.Equal(-3.5, data.DPU_Temp_CPU_On_Max);
        }

        [Fact]
        public void ReadsTemperatureHistogramsOfBothEeproms()
        {
            Assert.True(Proxy.ReadTemperatureData(EEPROM.CPU, out var cpuOff, out var cpuOn));
            // Each histogram has 14 buckets with consecutive durations: 100 to 113 for CPU off and
            // 150 to 163 for CPU on.
            Assert.Equal(14, cpuOff.Count);
            Assert.Equal(Enumerable.Range(100, 14), cpuOff.Select(i => i.Duration));
            Assert.Equal(Enumerable.Range(150, 14), cpuOn.Select(i => i.Duration));
            // The buckets are 10 degrees wide. Bucket 0 is open below, up to -20. Counting up from
            // it gives bucket 5 as 20 to 30 and bucket 13 as starting at 100.
            Assert.Equal(double.MinValue, cpuOff[0].Temperature_Range_Low);
            Assert.Equal(-20, cpuOff[0].Temperature_Range_Up);
            Assert.Equal(20, cpuOn[5].Temperature_Range_Low);
            Assert.Equal(30, cpuOn[5].Temperature_Range_Up);
            Assert.Equal(100, cpuOn[13].Temperature_Range_Low);

            Assert.True(Proxy.ReadTemperatureData(EEPROM.DPU, out var dpuOff, out var dpuOn));
            Assert.Equal(200, dpuOff[0].Duration);
            // The DPU buckets are read separately: off starts at 200, and on ends at 263, which
            // fits a run of 14 starting at 250.
            Assert.Equal(263, dpuOn[13].Duration);
        }

        [Fact]
        public void ReadsFiberOpticStatus()
        {
            Assert.True(Proxy.ReadFiberOpticStatus(out var status));
            // The status comes back as int and is compared as a flag combination.
            Assert.Equal(FiberOpticStatus.Installed | FiberOpticStatus.LINK1000 | FiberOpticStatus.Duplex, (FiberOpticStatus)status);
        }

        [Fact]
        public void RestartsAndEntersBootloader()
        {
            Assert.True(Proxy.RestartController());
            // Both commands set their variable to "1".
            Assert.Equal("1", fixture.Variable("SYS_Restart"));
            Assert.True(Proxy.EnterBootloader());
            Assert.Equal("1", fixture.Variable("SYS_Bootloader"));
        }

        [Fact]
        public void RawCommandIsAnsweredAsRawData()
        {
            // Events are raised off the test thread, so received lines go into a concurrent queue.
            var received = new ConcurrentQueue<string>();
            EventHandler<string> handler = (sender, data) => received.Enqueue(data);
            // The handler is removed in finally so that later tests sharing the fixture's client
            // do not keep feeding this queue.
            fixture.Client.OnRawDataReceived += handler;
            try
            {
                Proxy.SendRAWCommand("Get SYS_Revision\n");
                // The answer arrives as a raw event: the command text prefixed with "R_", followed
                // by "=" and the value.
                Assert.True(WaitFor(() => received.Contains("R_Get SYS_Revision=4711")));
            }
            finally
            {
                fixture.Client.OnRawDataReceived -= handler;
            }
        }

        [Fact]
        public void KeyPressReachesTheClient()
        {
            var presses = new ConcurrentQueue<ButtonPressEventArg>();
            EventHandler<ButtonPressEventArg> handler = (sender, e) => presses.Enqueue(e);
            fixture.Client.OnButtonPressReceived += handler;
            try
            {
                // A press followed by a release of the Home button must produce two events in
                // order, with status true and then false. Take(2) ignores any later events.
                fixture.Event("Set BTN_Home=1");
                fixture.Event("Set BTN_Home=0");
                Assert.True(WaitFor(() => presses.Count >= 2));
                Assert.Equal(new[] { (SCButton.Home, true), (SCButton.Home, false) }, presses.Select(p => (p.Button, p.Status)).Take(2));
            }
            finally
            {
                fixture.Client.OnButtonPressReceived -= handler;
            }
        }

        [Fact]
        public void BrightnessKeysStepTheDisplayBrightness()
        {
            // Reads the brightness from the device file's row; Substring(18) skips
            // "CurrentBrightness=", so "CurrentBrightness=90" gives "90". If the row is missing,
            // the result is null and the wait keeps polling.
            string Brightness() => Paths.Row("WmiMonitorBrightnessMethods")?.Split('|').First(p => p.StartsWith("CurrentBrightness=")).Substring(18);

            fixture.Event("Set BTN_BrightnessDown=1");
            // One Down press from the initial 100 steps the brightness to 90.
            Assert.True(WaitFor(() => Brightness() == "90"));
            fixture.Event("Set BTN_BrightnessDown=0");
            // Up is pressed twice without a release in between. The result must be 100, and after
            // a further 200 ms still 100, so no extra step may appear late. This leaves the row at
            // the value it started from.
            fixture.Event("Set BTN_BrightnessUp=1");
            fixture.Event("Set BTN_BrightnessUp=1");
            Assert.True(WaitFor(() => Brightness() == "100"));
            Thread.Sleep(200);
            Assert.Equal("100", Brightness());
        }

        [Fact]
        public void I2CWarningsAreCountedByTheClient()
        {
            // The counts are read before the events so that earlier tests' warnings do not matter.
            var before = fixture.Client.I2CWarning;
            fixture.Event("Set I2CWatchDogWarning=0");
            fixture.Event("Set I2CWatchDogWarning=60");
            // The two events together must add exactly one warning and one info, and no error.
            Assert.True(WaitFor(() => fixture.Client.I2CWarning.WarningCount == before.WarningCount + 1));
            Assert.Equal(before.InfoCount + 1, fixture.Client.I2CWarning.InfoCount);
            Assert.Equal(before.ErrorCount, fixture.Client.I2CWarning.ErrorCount);
        }

        [Fact]
        public void SuspendClosesThePortAndResumeOpensIt()
        {
            // The static power handler is called directly with this test as sender. Suspend must
            // close the port and Resume must reopen it.
            SyleRa.ServiceControllerService.PowerStateChanged(this, SyleRa.ServiceControllerService.PowerStatus.Suspend);
            Assert.False(Proxy.IsAlive());
            SyleRa.ServiceControllerService.PowerStateChanged(this, SyleRa.ServiceControllerService.PowerStatus.Resume);
            Assert.True(Proxy.IsAlive());
        }

        [Fact]
        public void RequestTheControllerLeavesUnansweredFails()
        {
            // Removes two answers from the fixture's table file. The finally block writes back the
            // full table so that later tests get answers again.
            var table = File.ReadAllLines(fixture.TablePath);
            File.WriteAllLines(fixture.TablePath, table.Where(l => !l.StartsWith("KEY_Locked=") && !l.StartsWith("TCU_Temp_Current=")));
            try
            {
                Assert.False(Proxy.ReadKeypadLocked(out _));
                Assert.False(Proxy.WriteKeypadLocked(true));
                // Missing only TCU_Temp_Current is enough to make the whole diagnostic read fail
                // and to give null data.
                Assert.False(Proxy.ReadDiagnosticData(out var data));
                Assert.Null(data);
            }
            finally
            {
                File.WriteAllLines(fixture.TablePath, table);
            }
        }
    }
}
