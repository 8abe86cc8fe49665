/*
 * Carries the info, warning and error counts from an I2CWarningDetector warning, next to the
 * detector's three level constants. The parameterless constructor leaves all three counts at zero.
 */
using WelvoNia.TORRARIO.ServiceControllerClient;

namespace TORRARIO_PCServiceTool.DataTypes
{
    public class I2CDetectionModel
    {
        public int I2CInfoLevel { get; } = I2CWarningDetector.InfoLevel;
        public int I2CWarningLevel { get; } = I2CWarningDetector.WarningLevel;
        public int I2CErrorLevel { get; } = I2CWarningDetector.ErrorLevel;

        public I2CDetectionModel(I2CWarningDetector.I2CWarning warning)
        {
            I2CInfoCount = warning.InfoCount;
            I2CWarningCount = warning.WarningCount;
            I2CErrorCount = warning.ErrorCount;
        }

        public I2CDetectionModel()
        {

        }

        public long I2CInfoCount { get; }

        public long I2CWarningCount { get; }

        public long I2CErrorCount { get; }
    }
}
