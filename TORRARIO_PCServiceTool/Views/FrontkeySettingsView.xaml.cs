/*
 * Code-behind for a navigation page that only loads its XAML.
 */
using DevExpress.Xpf.WindowsUI;

namespace TORRARIO_PCServiceTool.Views
{
  public partial class FrontkeySettingsView : NavigationPage
  {
    public FrontkeySettingsView()
    {
      InitializeComponent();
    }
  }
}
