/*
 * Code-behind of the program settings page; it only loads markup.
 */
using DevExpress.Xpf.WindowsUI;

namespace TORRARIO_PCServiceTool.Views
{
  public partial class ProgramSettingsView : NavigationPage
  {
    public ProgramSettingsView()
    {
      InitializeComponent();
    }
  }
}
