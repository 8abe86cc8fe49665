/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace TORRARIO_PCServiceTool {
	public partial class SplashScreenView : UserControl {
		public SplashScreenView() {
			InitializeComponent();
		}
	}
}
