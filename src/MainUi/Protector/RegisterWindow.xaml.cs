/*
 * Code-behind for the registration window: it opens clicked hyperlinks outside the window and
 * closes the window on Escape.
 */
using System.Windows;
using System.Windows.Input;

namespace MainUi.Protector
{
    public partial class RegisterWindow
    {
        public RegisterWindow()
        {
            InitializeComponent();
        }

        void RequestNavigateEventHandle(object sender, RoutedEventArgs e)
        {
            // The link's absolute URI is handed to Process.Start, which opens it with the system's
            // default handler rather than inside this window.
            var link = e.OriginalSource as System.Windows.Documents.Hyperlink;
            var url = link?.NavigateUri.AbsoluteUri;
            var p = new System.Diagnostics.ProcessStartInfo(url);
            System.Diagnostics.Process.Start(p);
        }

        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            // 窗口关闭
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
