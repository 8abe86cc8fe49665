using TORRARIO_PCServiceTool.Extensions;

namespace TORRARIO_PCServiceTool.Views
{
    /// <summary>
    /// Interaction logic for DiagnosisView.xaml
    /// </summary>
    public partial class DiagnosisView
    {
        /// <summary>
        /// Content is defined in the matching XAML.
        /// </summary>
        public DiagnosisView()
        {
            InitializeComponent();
        }
    }
}
