using DevExpress.Xpf.WindowsUI;

namespace TORRARIO_PCServiceTool.Views
{
  /// <summary>
  /// Interaction logic for FibreOpticsView.xaml
  /// </summary>
  public partial class FibreOpticsView : NavigationPage
  {
    /// <summary>
    /// Code-behind for the fibre-optic status page; it only loads the XAML.
    /// </summary>
    public FibreOpticsView()
    {
      InitializeComponent();
    }
  }
}
