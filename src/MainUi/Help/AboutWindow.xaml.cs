/*
 * Code-behind for the About window: a hyperlink handler opens the link target through the shell,
 * and a mouse handler shows a diagnostic message naming the folder of the running assembly.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Common;
using UiCommon;

namespace MainUi.Help
{
    /// <summary>
    ///     AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : NaiveWindowBase
    {
        public AboutWindow ()
        {
            InitializeComponent ();
        }

        private void OnHyperlinkClick ( object sender, RoutedEventArgs e )
        {
            var link = sender as Hyperlink;
            Process.Start ( new ProcessStartInfo ( link.NavigateUri.AbsoluteUri ) );
        }

        private void OnMouseDown ( object sender, MouseButtonEventArgs e )
        {
            // Proceeds only when the left button is released and left Ctrl is held; any other
            // state returns without showing anything.
            if ( e.LeftButton != MouseButtonState.Released ||
                 Keyboard.IsKeyDown ( Key.LeftCtrl ) == false )
                return;

            var sb = new StringBuilder ();
            sb.AppendLine ( "Running in Release mode." );

            string asmFile = FileUtils.GetCurrentAssemblyFullName ();
            sb.AppendLine ( $"At {Path.GetDirectoryName ( asmFile )}." );

            MessageBox.Show ( sb.ToString () );
        }
    }
}
