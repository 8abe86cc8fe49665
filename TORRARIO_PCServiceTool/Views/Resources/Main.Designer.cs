using System.Globalization;
using System.Resources;

namespace TORRARIO_PCServiceTool.Views.Resources
{
    /// <summary>
    /// Strongly typed access to the strings of Main.resx, looked up for Culture (the UI culture when
    /// null).
    /// </summary>
    public class Main
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("TORRARIO_PCServiceTool.Views.Resources.Main", typeof(Main).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string MessageBox_Text_FatalErrorConnectingService => ResourceManager.GetString(nameof(MessageBox_Text_FatalErrorConnectingService), Culture);

        public static string MessageBox_Title_FatalErrorConnectingService => ResourceManager.GetString(nameof(MessageBox_Title_FatalErrorConnectingService), Culture);

        public static string MessageBox_Text_MinimizeToTray => ResourceManager.GetString(nameof(MessageBox_Text_MinimizeToTray), Culture);

        public static string MessageBox_Title_MinimizeToTray => ResourceManager.GetString(nameof(MessageBox_Title_MinimizeToTray), Culture);

        public static string MessageBox_Text_SerialPortNotFound => ResourceManager.GetString(nameof(MessageBox_Text_SerialPortNotFound), Culture);

        public static string MessageBox_Text_SerialPortNotOpened => ResourceManager.GetString(nameof(MessageBox_Text_SerialPortNotOpened), Culture);

        public static string MessageBox_Title_TORRARIOServiceReturnedWithError => ResourceManager.GetString(nameof(MessageBox_Title_TORRARIOServiceReturnedWithError), Culture);

        public static string View_FrontkeySettings => ResourceManager.GetString(nameof(View_FrontkeySettings), Culture);

        public static string View_DeviceInformation => ResourceManager.GetString(nameof(View_DeviceInformation), Culture);

        public static string View_DeviceDiagnosis => ResourceManager.GetString(nameof(View_DeviceDiagnosis), Culture);

        public static string View_ExtendedDiagnosis => ResourceManager.GetString(nameof(View_ExtendedDiagnosis), Culture);

        public static string View_FibreOptics => ResourceManager.GetString(nameof(View_FibreOptics), Culture);

        public static string View_TouchscreenSettings => ResourceManager.GetString(nameof(View_TouchscreenSettings), Culture);

        public static string View_ProgramSettings => ResourceManager.GetString(nameof(View_ProgramSettings), Culture);

        public static string View_About => ResourceManager.GetString(nameof(View_About), Culture);
    }
}
