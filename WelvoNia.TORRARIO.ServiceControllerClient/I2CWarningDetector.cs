using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    /// <summary>
    /// The I2CWarningDetector is responsible to detect local peaks in a given I2C level
    /// This consist of a simple state machine that detect the rising and falling edges.
    /// </summary>
    public class I2CWarningDetector
    {
        public class I2CWarning : ICloneable
        {
            /// <summary>
            /// The number of the info local peaks
            /// </summary>
            public long InfoCount { get; internal set; }

            /// <summary>
            /// The number of the warning local peaks
            /// </summary>
            public long WarningCount { get; internal set; }

            /// <summary>
            /// The number of the error local peaks
            /// </summary>
            public long ErrorCount { get; internal set; }

            /// <summary>
            /// Clone the current I2C level values
            /// </summary>
            /// <returns></returns>
            public object Clone()
            {
                // A shallow copy is enough because the class holds only value-type counters.
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// The state machine states
        /// </summary>
        enum CountStatus
        {
            Init,
            Info,
            Warning,
            Error
        };

        /// <summary>
        /// The level values that defines the peaks. Any level greater than a peak means the start of it.
        /// </summary>
        public static int InfoLevel = 10;
        public static int WarningLevel = 50;
        public static int ErrorLevel = 150;

        /// <summary>
        /// Status is the band of the last level; a band is counted when the level rises into it,
        /// and again only after the level fell below it.
        /// </summary>
        private CountStatus status = CountStatus.Init;
        private long lastLevel { get; set; }
        private IServiceControllerClientLog Log { get; }
        private readonly I2CWarning data = new I2CWarning();

        /// <summary>
        /// The constructor
        /// </summary>
        public I2CWarningDetector(IServiceControllerClientLog log)
        {
            Log = log;
        }

        /// <summary>
        /// Gets the instance of the current I2C values.
        /// </summary>
        /// <returns>The I2C level report values.</returns>
        public I2CWarning GetI2CWarning()
        {
            // A copy is returned so callers never see the counters change under them after the
            // call.
            return (I2CWarning)data.Clone();
        }

        /// <summary>
        /// Receives the I2C level information and trigger the local peak detection.
        /// </summary>
        /// <param name="level">The I2C level value.</param>
        /// <returns>true if a local peak is detected, otherwise false.</returns>
        public bool AddI2CEvent(int level)
        {
            Log.Info(this, $"AddI2CEvent({level})");
            bool retVal = false;

            // A level equal to or below the previous one counts nothing and leaves status at its
            // own band, so a flat repeat never counts twice.
            if(level <= lastLevel)
            {
                status = level >= ErrorLevel ? CountStatus.Error : level >= WarningLevel ? CountStatus.Warning : level >= InfoLevel ? CountStatus.Info : CountStatus.Init;
                lastLevel = level;
                return false;
            }

            if (status == CountStatus.Init && level >= InfoLevel)
            {
                data.InfoCount++;
                this.status = CountStatus.Info;
                retVal = true;
                Log.Debug(this, $"InfoCount: {data.InfoCount}");
            }
            // The checks run in order so one large jump counts every band it crosses: from 0
            // straight to 160 adds one info, one warning and one error peak.
            if (status <= CountStatus.Info && level >= WarningLevel)
            {
                data.WarningCount++;
                this.status = CountStatus.Warning;
                retVal = true;
                Log.Info(this, $"WarningCount: {data.WarningCount}");
            }
            if (status <= CountStatus.Warning && level >= ErrorLevel)
            {
                data.ErrorCount++;
                this.status = CountStatus.Error;
                retVal = true;
                Log.Warn(this, $"ErrorCount: {data.ErrorCount}");
            }

            // Stored after the checks so the next call compares against this level; it starts at
            // zero, so a first report of 10 or more counts as a rise.
            lastLevel = level;

            return retVal;
        }
    }
}
