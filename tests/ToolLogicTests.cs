/*
 * Tests two pieces of the service tool's logic: parsing temperature answer lines into diagnosis
 * items, and turning a firmware version into a comparable version and a keylock flag.
 */
using TORRARIO_PCServiceTool.DataTypes;
using WelvoNia.TORRARIO.ServiceControllerClient;
using Xunit;

namespace Tests
{
    /// <summary>The PC Service Tool's logic that needs no window: temperature lines and firmware versions.</summary>
    public class ToolLogicTests
    {
        [Fact]
        public void TemperatureLinesOfDeviceAndDisplayBecomeItems()
        {
            // Device_ maps to the CPU EEPROM and On to CpuOn. The suffix "20" names the bucket
            // from 10 to 20, and the value 0x1A is read as hex, giving 26.
            var device = TemperatureDiagnosisFactory.CreateTemperatureDiagnosisItem("R_Get Device_Temp_CPU_On_20=0x1A");
            Assert.Equal((EEPROM.CPU, true, "20", 10.0, 20.0, 26, "Device_Temp_CPU_On"),
                (device.Eeprom, device.CpuOn, device.Variable, device.Range.Low, device.Range.High, device.Duration, device.RangeVariable));

            // Display_ maps to the DPU EEPROM. "negative_20" stands for -20, so the bucket runs
            // from double.MinValue to -20, and 90 is read as decimal 90.
            var display = TemperatureDiagnosisFactory.CreateTemperatureDiagnosisItem("R_Get Display_Temp_CPU_Off_negative_20=90");
            Assert.Equal((EEPROM.DPU, false, "negative_20", double.MinValue, -20.0, 90, "Display_Temp_CPU_Off"),
                (display.Eeprom, display.CpuOn, display.Variable, display.Range.Low, display.Range.High, display.Duration, display.RangeVariable));
        }

        /// <summary>
        /// Each line breaks one rule: Set instead of Get, 25 is not a bucket bound, Version instead
        /// of Temp, no On/Off part or bound, two "=" signs, or a value that is not a number. Each
        /// must yield null, not an exception.
        /// </summary>
        [Theory]
        [InlineData("R_Set Device_Temp_CPU_On_20=5")]
        [InlineData("R_Get Device_Temp_CPU_On_25=5")]
        [InlineData("R_Get Device_Version_CPU_On_20=5")]
        [InlineData("R_Get Device_Temp_CPU=5")]
        [InlineData("R_Get Device_Temp_CPU_On_20=1=2")]
        [InlineData("R_Get Device_Temp_CPU_On_20=warm")]
        public void TemperatureLinesOfAnotherFormAreRefused(string line)
        {
            Assert.Null(TemperatureDiagnosisFactory.CreateTemperatureDiagnosisItem(line));
        }

        [Theory]
        [InlineData("'1.3.1-b42'", "1.3.1", true)]
        [InlineData("1.3.0", "1.3.0", false)]
        [InlineData("unknown", "1.0", false)]
        public void KeylockNeedsFirmware131(string version, string converted, bool keylock)
        {
            var model = new FirmwareVersionModel(new FirmwareVersion { Version = version });
            Assert.Equal(converted, model.ConvertedVersion.ToString());
            Assert.Equal(keylock, model.IsKeylockFeatureAvailable);
        }

        [Fact]
        public void NoFirmwareVersionHasNoKeylock()
        {
            // A missing firmware version means no keylock, not an exception.
            Assert.False(new FirmwareVersionModel(null).IsKeylockFeatureAvailable);
        }
    }
}
