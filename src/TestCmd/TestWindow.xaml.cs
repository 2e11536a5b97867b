/*
 * Code-behind for the test window. A button shows the control's MEP categories beside the view
 * model's so the binding between them can be checked.
 */
namespace TestCmd
{
    /// <summary>
    /// Test form
    /// </summary>
    public partial class TestWindow : UiCommon.UniqueWindow
    {
        /// <inheritdoc/>
        public TestWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If the data context is not this view model type, the click does nothing.
            if (DataContext is UiCommon.NaiveVmBase vm)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("控件属性值：" + mcc.MepCategories.ToString());
                sb.AppendLine("VM属性值：" + vm.MepCategories.ToString());
                System.Windows.MessageBox.Show(sb.ToString());
            }
        }
    }
}
