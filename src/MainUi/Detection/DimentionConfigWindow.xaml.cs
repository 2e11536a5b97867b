/*
 * Code-behind for a dialog with five numeric text boxes, one each for round duct, rectangular
 * duct, cable tray, pipe and conduit. Typed text is filtered so only text containing digits is
 * accepted. Any box left empty is reset to "0" when it loses focus. The Escape key either closes
 * the window or, while a child prompt is flagged as showing, only clears that flag. Cancel sets
 * DialogResult to false and then closes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using UiCommon;

namespace MainUi.Detection
{
    /// <summary>
    ///     DimentionConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DimentionConfigWindow : NaiveWindowBase
    {
        public DimentionConfigWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so the flag is shared by all instances. The first Escape press while it is set
        /// clears it instead of closing the window.
        /// </summary>
        internal static bool IsShowingChild
        {
            get;
            set;
        } = false;

        /// <summary>
        /// 重写窗口的键盘事件
        /// </summary>
        /// <param name="e"></param>
        protected override void ThisHook_KeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            // Every key-up is marked handled, not only Escape.
            e.Handled = true;
            if (e.KeyData == System.Windows.Forms.Keys.Escape)//执行Esc键
            {
                if (IsShowingChild)//如果正在显示提示信息，只重置标志
                {
                    IsShowingChild = false;
                }
                else//否则关闭窗体
                {
                    Close();
                }
            }
        }

        #region 输入数值验证

        /// <summary>
        /// 输入值
        /// </summary>
        private void txtNum_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // IsMatch looks for one to four digits anywhere in the composed text. For example, "7"
            // is accepted and "a" is rejected.
            Regex re1 = new Regex(@"\d{1,4}");
            e.Handled = !re1.IsMatch(e.Text);
        }

        /// <summary>
        /// 丢失焦点
        /// </summary>
        private void tbRoundDuctExtend_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Guarantees that the box never stays empty after it loses focus.
            if (string.IsNullOrEmpty(tbRoundDuctExtend.Text))
            {
               tbRoundDuctExtend.Text = "0";
            }
        }

        private void tbRectDuctExtend_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbRectDuctExtend.Text))
            {
                tbRectDuctExtend.Text = "0";
            }
        }

        private void tbCableTrayExtend_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbCableTrayExtend.Text))
            {
                tbCableTrayExtend.Text = "0";
            }
        }

        private void tbPipeExtend_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbPipeExtend.Text))
            {
                tbPipeExtend.Text = "0";
            }
        }

        private void tbConduitExtend_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbConduitExtend.Text))
            {
               tbConduitExtend.Text = "0";
            }
        }

        private  void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws InvalidOperationException when DialogResult is set on a window not opened
            // with ShowDialog. The empty catch lets Close run in either case.
            try
            {
                DialogResult = false;
            }
            catch { }
            Close();
        }

        #endregion

    }
}
