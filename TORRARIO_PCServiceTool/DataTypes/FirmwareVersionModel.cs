/*
 * Turns the firmware version record from the service controller client into display strings and a
 * comparable Version, then derives from that version whether the keylock feature is available. The
 * version text is cleaned and parsed inside a try block that logs failures. A null record leaves
 * every property at its default, so the keylock flag stays false.
 */
using System;
using PFlog4net;
using WelvoNia.TORRARIO.ServiceControllerClient;

namespace TORRARIO_PCServiceTool.DataTypes
{
    public class FirmwareVersionModel
    {
        public string RawVersion { get; }

        public string BuildDate { get; }

        public string Revision { get; }

        public string RevisionDate { get; }

        public Version ConvertedVersion { get; }

        public bool IsKeylockFeatureAvailable { get; }

        public FirmwareVersionModel(FirmwareVersion firmwareVersion)
        {

            if (firmwareVersion == null)
                return;

            try
            {
                BuildDate = firmwareVersion.BuildDate;
                Revision = firmwareVersion.Revision;
                RevisionDate = firmwareVersion.RevisionDate;
                var tempversion = firmwareVersion.Version;
                tempversion = tempversion.Trim('\'');

                // Cuts the text at the first "-b" in any letter case, so "'1.3.2-beta'" becomes
                // "1.3.2" once the quotes are trimmed.
                if (tempversion.IndexOf("-b", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    tempversion = tempversion.Substring(0, tempversion.IndexOf("-b", StringComparison.CurrentCultureIgnoreCase));
                }

                RawVersion = tempversion;

                if (Version.TryParse(RawVersion, out Version convertedVersion) == false)
                {
                    // Text that does not parse, such as "2", falls back to 1.0, which is below
                    // 1.3.1 and so turns keylock off.
                    ConvertedVersion = Version.Parse("1.0");
                    Log.Debug(this, "Could not Parse Firmware Version");
                }
                else
                {
                    ConvertedVersion = convertedVersion;
                }

                Log.Debug(this, $"Converted Firmware Version: {ConvertedVersion}");
            }
            catch (Exception ex)
            {
                Log.Error(this, "Couldn't convert FirmwareVersion", ex);
            }

            IsKeylockFeatureAvailable = ConvertedVersion >= Version.Parse("1.3.1");
            Log.Info(this, $"TORRARIO supports Keylock {IsKeylockFeatureAvailable}");
        }
    }
}
