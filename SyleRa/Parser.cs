using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace SyleRa
{
    /// <summary>
    /// Custom parser, just to keep thing here almost similar to GXPSC services built upon ".NET 3.5"
    /// </summary>
    public class Parser
    {
        public readonly string input;

        public Parser(string input) { this.input = input; }

        /// <summary>
        /// Check for GUT get response from TORRARIO calls
        /// </summary>
        /// <returns>True if input is get response</returns>
        public bool IsGetResponse()
        {
            return input.StartsWith("R_Get ");
        }

        /// <summary>
        /// Check for GUT set response from TORRARIO calls
        /// </summary>
        /// <returns>True if input is set response</returns>
        public bool IsSetResponse()
        {
            return input.StartsWith("R_Set ");
        }

        /// <summary>
        /// Check for button event (set commands)
        /// </summary>
        /// <returns>True if input is a button event</returns>
        public bool IsButtonPress()
        {
            return input.StartsWith("Set BTN_");
        }

        /// <summary>
        /// Check for fiber optic event (set commands)
        /// </summary>
        /// <returns>True if input is a fiber optic event</returns>
        public bool IsFibreOpticEvent()
        {
            return input.StartsWith("Set SYS_FiberOpticStatus");
        }

        /// <summary>
        /// Check for I2C watchdog warning (set commands)
        /// </summary>
        /// <returns>True if input is an I2C watchdog warning</returns>
        public bool IsI2CWatchdogWarning()
        {
            return input.StartsWith("Set I2CWatchDogWarning");
        }


        public bool IsConsoleOutput()
        {
            return input.StartsWith("Set Console");
        }


        /// <summary>
        /// Format SC response for command and it's value
        /// </summary>
        /// <param name="command">Result for 'command'</param>
        /// <param name="value">Result for 'value'</param>
        /// <returns>True if format is as expected</returns>
        public bool GetResponse(out string command, out string value)
        {
            command = string.Empty;
            value = string.Empty;

            // Return false if this is neither a Get or Set response
            if (!IsGetResponse() && !IsSetResponse() ) return false;

            // Split the response into two parts
            string[] parts = input.Substring(6).Split(new char[] { '=' });

            // Explicitly check for arguments
            if (parts == null || parts.Length != 2) return false;
            
            // Return the TORRARIO commands that need to be run as a reaction to the 
            // command from Service control
            command = parts[0];
            value = parts[1];

            return true;
        }

        /// <summary>
        /// Parses a button event from the local TORRARIO instance
        /// </summary>
        /// <param name="button">Which button was pressed</param>
        /// <param name="status">Button status pressed or not</param>
        /// <returns>True if the format is as expected</returns>
        public bool GetButton(out SCButton button, out bool status)
        {
            // These defaults are returned on failure as well, so callers must check the result
            // before using them.
            button = SCButton.Home;
            status = false;

            if (!IsButtonPress()) return false;
            
            // Split the response into two parts
            string[] parts = input.Substring(4).Split(new char[] { '=' });

            if (parts.Length != 2) return false;

            // Convert to a 1 or 0 to interpret yes or no
            int value;

            if (!ConsoleIntToInt(parts[1], out value)) return false;

            // Set the output
            status = value != 0;

            // Decide whether we're looking at a button press or touch event
            if      (parts[0] == "BTN_Home")          button = SCButton.Home;
            else if (parts[0] == "BTN_BrightnessUp")  button = SCButton.BrightnessUp;
            else if (parts[0] == "BTN_BrightnessDown")button = SCButton.BrightnessDown;
            else if (parts[0] == "BTN_TouchEnable")   button = SCButton.Touch;
            else if (parts[0] == "BTN_Power")         button = SCButton.Power;
            else return false;

            return true;
        }

        /// <summary>
        /// Parses a fiber optic event from the local TORRARIO instance
        /// </summary>
        /// <param name="status">Current fiber optic status</param>
        /// <returns>True if the format is as expected</returns>
        public bool GetFiberOpticStatus(out FiberOpticStatus status)
        {
            status = (FiberOpticStatus)0;

            if (!IsFibreOpticEvent()) return false;

            // Split the response into two parts
            string[] parts = input.Substring(4).Split(new char[] { '=' });

            if (parts.Length != 2) return false;

            // Convert to a correctly interpretable int
            int value;
            if (!ConsoleIntToInt(parts[1], out value)) return false;

            // Cast the output to the appropriate return type
            try
            {
                // Hex values with the top bit set parse to negative ints. The unchecked cast keeps
                // the bit pattern, e.g. "0x80000000" becomes 0x80000000 rather than failing.
                status = (FiberOpticStatus)unchecked ((uint) value);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Parses the watchdog level
        /// </summary>
        /// <param name="level">Watchdog level</param>
        /// <returns>True if the format is as expected</returns>
        public bool GetI2CWatchDogWarning(out int level)
        {
            level = 0;

            if (!IsI2CWatchdogWarning()) return false;

            // Split the response into two parts
            string[] parts = input.Substring(4).Split(new char[] { '=' });

            if (parts.Length != 2) return false;

            // Convert to a correctly interpretable int
            if (!ConsoleIntToInt(parts[1], out level)) return false;

            return true;
        }

        /// <summary>
        /// Accepts decimal or hex with a "0x" or "&amp;H" prefix in any case, e.g. "0x1F" and "31"
        /// both give 31. Hex digits may not carry a sign.
        /// </summary>
        public static bool ConsoleIntToInt(string data, out int result)
        {
            result = 0;

            // Skip "0x" and "&H" first
            if (data.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase) || data.StartsWith ("&H", StringComparison.CurrentCultureIgnoreCase ) )
            {
                data = data.Substring (2);
                return int.TryParse(data, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result);
            }
            else { return int.TryParse(data, NumberStyles.Integer,  CultureInfo.CurrentCulture, out result); }
        }

        /// <summary>
        /// Only values above zero read as true; zero and negatives read as false. Returns false
        /// only when the text is not a number.
        /// </summary>
        public static bool ConsoleBoolToBool(string data, out bool result)
        {
            result = false;
            int temp;

            if (ConsoleIntToInt(data, out temp))
            {
                if (temp > 0)
                {
                    result = true;
                    return true;
                }
                else return true;
            }
            return false;
        }

        public static string BoolToConsoleBool(bool value)
        {
            // Both outputs read back correctly through ConsoleBoolToBool: 0xff gives 255, which is
            // true.
            return value ? "0xff" : "0x00";
        }

        /// <summary>
        /// Writes the ASCII bytes into a zero-filled buffer of len bytes, e.g. ("AB", 4) gives
        /// "41420000". Characters outside ASCII become '?'.
        /// </summary>
        public static string StringToHexString(string str, int len)
        {
            byte[] data = new byte[len];
            if (str.Length > len)
                str = str.Substring(0, len);

            Encoding.ASCII.GetBytes(str).CopyTo(data, 0);

            return ByteArrayToHexString(data);
        }

        /// <summary>
        /// Converts a hex string to a string, assumes ASCII encoding
        /// </summary>
        public static string HexStringToString(string hexStr)
        {
            byte[] data = HexStringToByteArray(hexStr);

            // Stops at the first zero byte, which drops the padding added by StringToHexString.
            int index = Array.IndexOf(data, (byte)0);
            if (index == -1) return Encoding.ASCII.GetString(data);
            else return Encoding.ASCII.GetString(data, 0, index);
        }

        /// <summary>
        /// Converts a byte array to hex string
        /// </summary>
        public static string ByteArrayToHexString(byte[] Bytes)
        {
            StringBuilder Result = new StringBuilder(Bytes.Length * 2);
            string HexAlphabet = "0123456789ABCDEF";

            foreach (byte B in Bytes)
            {
                // High nibble first, in uppercase, e.g. byte 0x3C gives "3C".
                Result.Append(HexAlphabet[B >> 4]);
                Result.Append(HexAlphabet[B & 0xF]);
            }

            return Result.ToString();
        }

        /// <summary>
        /// Converts a hex string to a byte array
        /// </summary>
        public static byte[] HexStringToByteArray(string Hex)
        {
            byte[] Bytes = new byte[Hex.Length / 2];
            int[] HexValue = new int[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 
                                         0x08, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                         0x00, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

            int x = 0, i = 0;
            for (i = 0; i < Hex.Length; i += 2)
            {
                // Each pair of characters becomes one byte, high digit first. A character is
                // looked up by its offset from '0' after it is made uppercase.
                Bytes[x] = (byte)(HexValue[Char.ToUpper(Hex[i + 0]) - '0'] << 4 | HexValue[Char.ToUpper(Hex[i + 1]) - '0']);
                ++x;
            }

            return Bytes;
        }

        public static string AddEqual(string rawMessage)
        {
            return "=" + rawMessage;
        }
    }
}
