/*
 * Code-behind for the connection window; its single handler opens the description window as a
 * modal dialog owned by this window.
 */
namespace MainUi.ConnectMepCurve
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using UiCommon;

    /// <summary>
    /// ConnectMepWindow.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "<挂起>")]
    public partial class ConnectMepWindow: UniqueWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectMepWindow"/> class.
        /// </summary>
        public ConnectMepWindow()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var window = new ConnectMepDescrptionWindow();
            // With Owner set, the description dialog stays tied to this window, and ShowDialog
            // blocks until it closes.
            window.Owner                 = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }
    }
}
