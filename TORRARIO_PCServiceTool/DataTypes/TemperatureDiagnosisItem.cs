/*
 * Parses service controller replies of the form "R_Get <variable>=<value>" into temperature
 * diagnosis items. The variable splits on underscores into five parts: a storage prefix, "Temp", a
 * third part, an On flag and a key into a fixed table of 10-degree bands. The value is a duration
 * in hex or decimal. For example, "R_Get Display_Temp_A_On_30=0x1A" gives DPU, CpuOn true, a range
 * of 20 to 30 and a duration of 26. Anything that does not fit yields null.
 */
using WelvoNia.TORRARIO.ServiceControllerClient;
using System;
using System.Collections.Generic;

namespace TORRARIO_PCServiceTool.DataTypes
{
    public class Range
    {
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; internal set; }
        public double High { get; internal set; }
    }

    public class TemperatureDiagnosisItem
    {
        public string Variable { get; internal set; }
        public string RangeVariable { get; internal set; }
        public Range Range { get; internal set; }
        public EEPROM Eeprom { get; internal set; }
        public bool CpuOn { get; internal set; }
        public int Duration { get; internal set; }
    }

    public static class TemperatureDiagnosisFactory
    {
        /// <summary>
        /// Each key names the upper end of its band, so "30" spans 20 to 30. The outer bands run to
        /// Double.MinValue and Double.MaxValue, and neighbouring bands share their boundary values.
        /// </summary>
        static Dictionary<string, Range> ranges = new Dictionary<string, Range>
        {
            {"negative_20", new Range(Double.MinValue, -20)},
            {"negative_10", new Range(-20, -10)},
            {"0", new Range(-10, 0)},
            {"10", new Range(0, 10)},
            {"20", new Range(10, 20)},
            {"30", new Range(20, 30)},
            {"40", new Range(30, 40)},
            {"50", new Range(40, 50)},
            {"60", new Range(50, 60)},
            {"70", new Range(60, 70)},
            {"80", new Range(70, 80)},
            {"90", new Range(80, 90)},
            {"100", new Range(90, 100)},
            {"over_100", new Range(100, Double.MaxValue)}
        };
        static public TemperatureDiagnosisItem CreateTemperatureDiagnosisItem(string scResultMessage)
        {
            try
            {
                // A null message throws here and is caught below, so it also yields null.
                if (scResultMessage.StartsWith("R_Get "))
                {
                    var splitted = scResultMessage.Split(new char[] { ' ', '=' });
                    // Extra spaces or a second '=' produce more than three pieces and give null.
                    if (splitted.Length == 3)
                    {
                        return SplitResultMessage(splitted[1], splitted[2]);
                    }
                }

            }
            catch (Exception ex)
            {
                PFlog4net.Log.Error(typeof(TemperatureDiagnosisFactory), $"Exception CreateTemperatureDiagnosisItem({scResultMessage})", ex);
            }
            return null;
        }

        static TemperatureDiagnosisItem SplitResultMessage(string messageVariable, string messageValue)
        {
            PFlog4net.Log.Debug(typeof(TemperatureDiagnosisFactory), $"SplitResultMessage({messageVariable}, {messageValue}");
            // The limit of five keeps any further underscores in the last part, so
            // "..._On_negative_20" still gives the table key "negative_20".
            var splittedVariable = messageVariable.Split(new char[] { '_' }, 5);
            if (splittedVariable.Length < 5 || splittedVariable[1] != "Temp")
            {
                return null;
            }

            if (!ranges.ContainsKey(splittedVariable[4]))
            {
                return null;
            }

            EEPROM storage = (splittedVariable[0] == "Display") ? EEPROM.DPU : EEPROM.CPU;
            bool cpuOn = splittedVariable[3] == "On";
            Range range = ranges[splittedVariable[4]];
            // A malformed or overflowing number throws and is caught by the caller, which then
            // returns null.
            int duration = messageValue.StartsWith("0x") ? Convert.ToInt32(messageValue, 16) : Convert.ToInt32(messageValue);
            return new TemperatureDiagnosisItem()
            {
                CpuOn = cpuOn,
                Eeprom = storage,
                Variable = splittedVariable[4],
                Range = range,
                Duration = duration,
                RangeVariable = splittedVariable[0] + "_" + splittedVariable[1] + "_" + splittedVariable[2] + "_" + splittedVariable[3]
            };
        }
    }

}
