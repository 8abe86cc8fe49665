/*
 * Code-behind for the about page: on each navigation to it, it shows the running assembly's file
 * version, or a resource error text if reading that throws, and hyperlink clicks pass their
 * absolute URI to Process.Start.
 */
using DevExpress.Xpf.WindowsUI.Navigation;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Navigation;

namespace TORRARIO_PCServiceTool.Views {
    public partial class AboutView  {
        public AboutView() {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(DevExpress.Xpf.WindowsUI.Navigation.NavigationEventArgs e) {

			try {
                // FileVersion comes from the file's version resource, so a null result is shown as
                // it is and does not reach the catch.
                ApplicationVersion.Text = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
			} catch {
				ApplicationVersion.Text = TORRARIO_PCServiceTool.Views.Resources.About.Error_Version;
			}
			base.OnNavigatedTo(e);
		}

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(e.Uri.AbsoluteUri);

        }
    }

}
