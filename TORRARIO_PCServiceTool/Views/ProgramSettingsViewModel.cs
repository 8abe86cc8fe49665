using System.Collections.Generic;
using DevExpress.Mvvm.DataAnnotations;
using Microsoft.Win32;
using PFlog4net;

namespace TORRARIO_PCServiceTool.Views
{
    /// <summary>
    /// The program's settings, kept per user in the registry: the UI language, used from the next
    /// start on. The home key's settings on the same page are MainViewModel.HomeButtonSettings.
    /// </summary>
    [POCOViewModel]
    public class ProgramSettingsViewModel
    {
        public const string REG_SETTINGS = "SOFTWARE\\Dordevel+Quadalio\\TORRARIO PCServiceTool";
        public const string REG_CU_SETTINGS = @"HKEY_CURRENT_USER\" + REG_SETTINGS;

        /// <summary>
        /// "System" follows the operating system's language.
        /// </summary>
        public virtual IEnumerable<string> Languages { get; } = new[] { "System", "en" };

        public virtual string CurrentLanguage { get; set; } = ReadCurrentLanguage() ?? "System";

        protected ProgramSettingsViewModel()
        {
        }

        /// <summary>
        /// The stored UI language, or null when none was chosen.
        /// </summary>
        public static string ReadCurrentLanguage()
        {
            return (string)Registry.GetValue(REG_CU_SETTINGS, "Language", null);
        }

        protected void OnCurrentLanguageChanged()
        {
            Log.Info(this, $"Save Registry Language: {CurrentLanguage}");
            Registry.SetValue(REG_CU_SETTINGS, "Language", CurrentLanguage);
        }
    }
}
