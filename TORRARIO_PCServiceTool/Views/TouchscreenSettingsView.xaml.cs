/*
 * Code-behind of the touch settings page; it only loads markup.
 */
using DevExpress.Xpf.WindowsUI;

namespace TORRARIO_PCServiceTool.Views
{
  public partial class TouchscreenSettingsView : NavigationPage
  {
    public TouchscreenSettingsView()
    {
      InitializeComponent();
    }
  }
}
