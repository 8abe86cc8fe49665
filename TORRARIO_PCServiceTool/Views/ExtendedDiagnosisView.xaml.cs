using System.Windows.Controls;

namespace TORRARIO_PCServiceTool.Views
{
    /// <summary>
    /// Interaction logic for ExtendedDiagnosisView.xaml
    /// </summary>
    public partial class ExtendedDiagnosisView
    {
        /// <summary>
        /// Content is defined in the matching XAML.
        /// </summary>
        public ExtendedDiagnosisView()
        {
            InitializeComponent();
        }
    }
}
