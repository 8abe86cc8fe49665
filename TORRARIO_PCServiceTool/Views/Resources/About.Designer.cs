using System.Globalization;
using System.Resources;

namespace TORRARIO_PCServiceTool.Views.Resources
{
    /// <summary>
    /// Strongly typed access to the strings of About.resx, looked up for Culture (the UI culture when
    /// null).
    /// </summary>
    public class About
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("TORRARIO_PCServiceTool.Views.Resources.About", typeof(About).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Error_Version => ResourceManager.GetString(nameof(Error_Version), Culture);
    }
}
