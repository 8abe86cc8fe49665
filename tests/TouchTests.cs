/*
 * Tests the touch service through a service instance and the library's singleton. The touch row of
 * the shared device file represents the controller: its presence and its ConfigManagerErrorCode.
 * Settings are stored under an HKLM registry key. Unplug and Plug edit that row, and tests that
 * unplug plug back in finally. The async calls are awaited with .Result.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using WelvoNia.EgalaxTouch;
using Xunit;
using Library = EGalaxTouchLib.TouchService;

namespace Tests
{
    /// <summary>
    /// EGalaxTouchService.TouchService called directly, over the library, the native eGalax API
    /// stand-in and the WMI stand-in, with the touch row of the shared device file as the controller.
    /// </summary>
    [Collection("touch")]
    public class TouchTests
    {
        private const string Settings = @"SOFTWARE\Dordevel+Quadalio\EGalaxService";
        private readonly EGalaxTouchService.TouchService service = new EGalaxTouchService.TouchService();

        static TouchTests()
        {
            // Reading Paths.DeviceFile runs its initializer, which writes the file and sets
            // WMI_DEVICE_FILE before the library first looks for devices.
            Assert.True(File.Exists(Paths.DeviceFile));
            // The library restores the stored settings when it is first used: start from none.
            Registry.LocalMachine.DeleteSubKeyTree(Settings, false);
        }

        /// <summary>
        /// Returns null when the key or the value is missing.
        /// </summary>
        private static object Stored(string name) => Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Settings, name, null);

        /// <summary>
        /// Removes only the exact TouchRow line; a row whose ConfigManagerErrorCode was changed
        /// stays.
        /// </summary>
        private static void Unplug() => File.WriteAllLines(Paths.DeviceFile, File.ReadAllLines(Paths.DeviceFile).Where(l => l != Paths.TouchRow));

        private static void Plug()
        {
            // Appends only when no HID row exists, so repeated calls never add a duplicate.
            if (Paths.Row("Win32_PnPEntity|DeviceID=HID") == null)
                File.AppendAllText(Paths.DeviceFile, Paths.TouchRow + "\n");
        }

        private DeviceSettings Read() => service.ReadDeviceSettingsAsync().Result;

        private bool Write(byte mouse, byte glove, bool touchDisable) =>
            service.WriteDeviceSettingsAsync(new DeviceSettings { MouseMode = mouse, GloveMode = glove, TouchDisable = touchDisable }).Result;

        [Fact]
        public void GetVersionIsTheProgramsVersion()
        {
            var program = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(EGalaxTouchService.TouchService).Assembly;
            Assert.Equal(program.GetName().Version.ToString(), service.GetVersion());
        }

        [Fact]
        public void ReadsModelAndVersionOfTheController()
        {
            var info = service.ReadDeviceInfoAsync().Result;
            Assert.Equal("eGalaxTouch EXC3189", info.TouchName);
            Assert.Equal("3189_v1.4.1", info.TouchVersion);
        }

        [Fact]
        public void WritesAndReadsSettingsAndTouchDisableSwitchesTheDevice()
        {
            // A successful write must also store MouseMode in the registry.
            Assert.True(Write(1, 1, false));
            var settings = Read();
            Assert.Equal((1, 1, false), (settings.MouseMode, settings.GloveMode, settings.TouchDisable));
            Assert.Equal(1, Stored("MouseMode"));

            // A disabled controller cannot take the modes any more, so the write reports false.
            Assert.False(Write(6, 0, true));
            // Disabling changes the row's ConfigManagerErrorCode to 22 and stores TouchDisable as
            // 1. Reads give null while the controller is disabled.
            Assert.Contains("ConfigManagerErrorCode=22", Paths.Row("Win32_PnPEntity|DeviceID=HID"));
            Assert.Equal(1, Stored("TouchDisable"));
            Assert.Null(Read());

            Assert.True(Write(6, 0, false));
            // Re-enabling sets the code back to 0, and the modes apply again.
            Assert.Contains("ConfigManagerErrorCode=0", Paths.Row("Win32_PnPEntity|DeviceID=HID"));
            settings = Read();
            Assert.Equal((6, 0, false), (settings.MouseMode, settings.GloveMode, settings.TouchDisable));
        }

        [Fact]
        public void ListsMouseAndGloveModes()
        {
            Assert.Equal(new[] { (1, "MouseMode"), (6, "MultiTouch") }, service.GetAvailableMouseModes().Select(m => ((int)m.Value, m.Name)));
            Assert.Equal(new[] { (0, "DefaultSensitivity"), (1, "HigherSensitivity") }, service.GetAvailableGloveModes().Select(m => ((int)m.Value, m.Name)));
        }

        [Fact]
        public void ReplugMonitorReappliesTheStoredSettings()
        {
            Assert.True(Write(1, 1, false));
            // The monitor is started only for this test and stopped in finally.
            Library.Instance.InitializeMonitor();
            try
            {
                Unplug();
                Assert.Null(Read());
                // Keeps the controller absent for three seconds before plugging it back in.
                Thread.Sleep(3000);
                Plug();
                DeviceSettings settings = null;
                // Polls up to 50 times at 200 ms, about 10 seconds. A replugged controller comes
                // back with modes 6 and 0, so reading mouse mode 1 shows the stored settings were
                // reapplied.
                for (int i = 0; i < 50 && (settings = Read())?.MouseMode != 1; i++)
                    Thread.Sleep(200);
                Assert.Equal((1, 1), (settings.MouseMode, settings.GloveMode));
            }
            finally
            {
                // Plugs back again in case an assert failed before the Plug above.
                Plug();
                Library.Instance.DeactivateMonitor();
            }
        }

        [Fact]
        public void WithoutControllerReadsGiveNullAndWritesFalse()
        {
            Unplug();
            try
            {
                Assert.Null(service.ReadDeviceInfoAsync().Result);
                Assert.Null(Read());
                Assert.False(Write(1, 0, false));
            }
            finally
            {
                Plug();
            }

            // The controller came back with its power-on modes.
            Assert.Equal((6, 0), (Read().MouseMode, Read().GloveMode));
        }

        [Fact]
        public void RestoreSkipsValuesThatWereNeverSaved()
        {
            Assert.True(Write(6, 1, false));
            // The registry is left holding only MouseMode=1, while the controller still has glove
            // mode 1 from the write above.
            Registry.LocalMachine.DeleteSubKeyTree(Settings, false);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + Settings, "MouseMode", 1, RegistryValueKind.DWord);

            // Restore applies MouseMode and creates no GloveMode value; the glove mode stays 1
            // from the earlier write.
            Assert.True(Library.Instance.RestoreSettings());
            Assert.Null(Stored("GloveMode"));
            var settings = Read();
            Assert.Equal((1, 1), (settings.MouseMode, settings.GloveMode));
        }

        [Fact]
        public void ReportIdOneReadsAsMouseModeAnyOtherAsMultiTouch()
        {
            Assert.True(Library.Instance.WriteMouseMode(1));
            Assert.Equal(1, Read().MouseMode);
            // Any report id other than 1, such as 3, reads back as the multitouch value 6.
            Assert.True(Library.Instance.WriteMouseMode(3));
            Assert.Equal(6, Read().MouseMode);
        }
    }
}
