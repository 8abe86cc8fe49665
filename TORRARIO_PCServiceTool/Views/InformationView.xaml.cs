using DevExpress.Xpf.WindowsUI;

namespace TORRARIO_PCServiceTool.Views
{
  /// <summary>
  /// Interaction logic for InformationView.xaml 
  /// </summary>
  public partial class InformationView : NavigationPage
  {
    /// <summary>
    /// Code-behind for the information page; it only loads the XAML.
    /// </summary>
    public InformationView()
    {
      InitializeComponent();
    }
  }
}
