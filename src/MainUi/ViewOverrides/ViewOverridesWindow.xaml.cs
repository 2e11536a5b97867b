/*
 * Code-behind for the view overrides dialog, which passes the Apply click to its view model.
 */
using System.Windows;


namespace MainUi.ViewOverrides
{
    public partial class ViewOverridesWindow : System.Windows.Window
    {
        public ViewOverridesWindow()
        {
            this.InitializeComponent();
        }

        void ApplyClick(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ViewOverridesWindowViewModel;
            if (vm == null)
            {
                return;
            }

            var result = vm.ApplyModelToView();
            // A Cancel result keeps the dialog open. Any other result sets DialogResult, which
            // closes the window.
            if (result == MessageBoxResult.Cancel)
            {
                e.Handled = true;
                return;
            }

            this.DialogResult = true;
        }
    }
}
