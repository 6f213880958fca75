/*
 * Code-behind for an information window: a hyperlink click opens its target URI through
 * Process.Start, and the OK button closes the window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace NorvoVo.Views.Init
{
    /// <summary>
    /// MediaFeaturePackInfoDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaFeaturePackInfoDialog : Window
    {
        public MediaFeaturePackInfoDialog()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // AbsoluteUri gives the full escaped URI string for the shell to open.
            Process.Start(e.Uri.AbsoluteUri);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
