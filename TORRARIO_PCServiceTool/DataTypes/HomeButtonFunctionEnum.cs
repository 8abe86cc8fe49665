using TORRARIO_PCServiceTool.Extensions;

namespace TORRARIO_PCServiceTool.DataTypes
{
    /// <summary>
    /// What the home key does: nothing, a Windows shortcut (show the desktop, open the explorer, switch
    /// tasks) or start the configured program.
    /// </summary>
    public class HomeButtonFunctionEnum : EnumBase
    {
        public static readonly HomeButtonFunctionEnum Disabled = new HomeButtonFunctionEnum(nameof(Disabled));
        public static readonly HomeButtonFunctionEnum Desktop = new HomeButtonFunctionEnum(nameof(Desktop));
        public static readonly HomeButtonFunctionEnum Explorer = new HomeButtonFunctionEnum(nameof(Explorer));
        public static readonly HomeButtonFunctionEnum Taskswitcher = new HomeButtonFunctionEnum(nameof(Taskswitcher));
        public static readonly HomeButtonFunctionEnum Program = new HomeButtonFunctionEnum(nameof(Program));

        private HomeButtonFunctionEnum(string name) : base(name)
        {
        }
    }
}
