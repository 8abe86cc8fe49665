/*
 * Three fixed opaque RGB colours, created once at type initialisation and shared as read-only
 * static fields.
 */
using System.Windows.Media;

namespace TORRARIO_PCServiceTool.Views.Resources
{
    /// <summary>
    /// Status colours of the tool.
    /// </summary>
    public static class PFColors
    {
        public static readonly Color PF_GRAY3 = Color.FromRgb(0xB4, 0xB4, 0xB4);
        public static readonly Color PF_GREEN = Color.FromRgb(0x00, 0x96, 0x3C);
        public static readonly Color PF_ORANGE = Color.FromRgb(0xF0, 0x82, 0x00);
    }
}
