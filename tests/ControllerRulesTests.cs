/*
 * Pins down the text and number rules the controller traffic depends on, with no controller or
 * service running. It covers how SyleRa's Parser reads numbers, booleans, hex-packed strings and
 * reply lines, and how I2CWarningDetector counts level bands. Each test builds its own parser or
 * detector, so no state is shared.
 */
using SyleRa;
using WelvoNia.TORRARIO.ServiceControllerClient;
using Xunit;

namespace Tests
{
    /// <summary>The rules the controller jobs rest on: SyleRa's Parser and the client's I2CWarningDetector.</summary>
    public class ControllerRulesTests
    {
        /// <summary>
        /// Hex is accepted with a 0x or &amp;h prefix in either case. A refused text leaves value
        /// at 0, as "0x-1" shows.
        /// </summary>
        [Theory]
        [InlineData("0x1F", true, 31)]
        [InlineData("&h1f", true, 31)]
        [InlineData("-5", true, -5)]
        [InlineData("0x-1", false, 0)]
        [InlineData("abc", false, 0)]
        public void ParserReadsDecimalAndHexNumbers(string text, bool ok, int expected)
        {
            Assert.Equal(ok, Parser.ConsoleIntToInt(text, out var value));
            Assert.Equal(expected, value);
        }

        [Fact]
        public void ParserBooleansAreTrueOnlyAboveZero()
        {
            // Both booleans round-trip through BoolToConsoleBool. "-1" is a valid number yet reads
            // as false, and a non-number such as "yes" is refused.
            Assert.True(Parser.ConsoleBoolToBool(Parser.BoolToConsoleBool(true), out var on) && on);
            Assert.True(Parser.ConsoleBoolToBool(Parser.BoolToConsoleBool(false), out var off) && !off);
            Assert.True(Parser.ConsoleBoolToBool("-1", out var negative) && !negative);
            Assert.False(Parser.ConsoleBoolToBool("yes", out _));
        }

        [Fact]
        public void ParserHexStringsArePaddedCutAndReadBackToTheFirstZero()
        {
            // The width counts bytes. "AB" at width 4 gives 41 42 plus two zero bytes, and reading
            // back stops at the first zero byte. "ABC" at width 2 is cut to "4142", and a width
            // larger than the text keeps all 20 characters.
            Assert.Equal("41420000", Parser.StringToHexString("AB", 4));
            Assert.Equal("AB", Parser.HexStringToString("41420000"));
            Assert.Equal("ab", Parser.HexStringToString("6162"));
            Assert.Equal(new string('Q', 16), Parser.HexStringToString(Parser.StringToHexString(new string('Q', 20), 16)));
            Assert.Equal("4142", Parser.StringToHexString("ABC", 2));
            Assert.Equal(new string('Q', 20), Parser.HexStringToString(Parser.StringToHexString(new string('Q', 20), 24)));
        }

        [Fact]
        public void ParserRefusesMalformedLines()
        {
            // A reply line needs the R_ prefix and exactly one '='. Both R_Get and R_Set replies
            // are read.
            Assert.False(new Parser("R_Get SYS_Version").GetResponse(out _, out _));
            Assert.False(new Parser("R_Get A=1=2").GetResponse(out _, out _));
            Assert.False(new Parser("Get SYS_Version").GetResponse(out _, out _));
            Assert.True(new Parser("R_Set KEY_Locked=0xff").GetResponse(out var name, out var value));
            Assert.Equal(("KEY_Locked", "0xff"), (name, value));

            // BTN_Menu=1 and BTN_Home=pressed are refused, while BTN_TouchEnable=0x01 reads as
            // SCButton.Touch pressed.
            Assert.False(new Parser("Set BTN_Menu=1").GetButton(out _, out _));
            Assert.False(new Parser("Set BTN_Home=pressed").GetButton(out _, out _));
            Assert.True(new Parser("Set BTN_TouchEnable=0x01").GetButton(out var button, out var pressed));
            Assert.Equal((SyleRa.SCButton.Touch, true), (button, pressed));

            Assert.False(new Parser("Set I2CWatchDogWarning=").GetI2CWatchDogWarning(out _));
            // 0x80000000 has its top bit set. Casting to uint shows that the status keeps that
            // bit.
            Assert.True(new Parser("Set SYS_FiberOpticStatus=0x80000000").GetFiberOpticStatus(out var status));
            Assert.Equal(0x80000000u, (uint)status);
        }

        [Fact]
        public void DetectorCountsEveryBandCrossedInOneJump()
        {
            // One jump from nothing to 160 crosses all three bands at once and counts each of
            // them.
            var detector = new I2CWarningDetector(new NullLogger());
            Assert.True(detector.AddI2CEvent(160));
            var counts = detector.GetI2CWarning();
            Assert.Equal((1L, 1L, 1L), (counts.InfoCount, counts.WarningCount, counts.ErrorCount));
        }

        [Fact]
        public void DetectorCountsABandOnceUntilTheLevelFallsBelowIt()
        {
            var detector = new I2CWarningDetector(new NullLogger());
            // Walk: 20 and 60 each enter a new band and return true. Repeating 60 or falling to 30
            // adds nothing, and falling to 5 rearms both counted bands.
            Assert.True(detector.AddI2CEvent(20));
            Assert.True(detector.AddI2CEvent(60));
            Assert.False(detector.AddI2CEvent(60));
            Assert.False(detector.AddI2CEvent(30));
            Assert.False(detector.AddI2CEvent(5));
            var counts = detector.GetI2CWarning();
            Assert.Equal((1L, 1L, 0L), (counts.InfoCount, counts.WarningCount, counts.ErrorCount));

            // After the rearm, 55 counts both bands again, giving 2, 2, 0. A dip to 52 and a rise
            // to 58 do not rearm the warning band, so nothing more is counted.
            Assert.True(detector.AddI2CEvent(55));
            Assert.False(detector.AddI2CEvent(55));
            Assert.False(detector.AddI2CEvent(52));
            Assert.False(detector.AddI2CEvent(58));
            counts = detector.GetI2CWarning();
            Assert.Equal((2L, 2L, 0L), (counts.InfoCount, counts.WarningCount, counts.ErrorCount));
        }
    }
}
