/*
 * Code-behind for a window hosting the _PickReferSetting panel: when the panel becomes visible,
 * the window retitles itself and turns Expandable off; when the panel hides, both are restored.
 */
using System.Windows;
using UiCommon;

namespace MainUi.AlignMepCurve
{
    /// <summary>
    /// AlignHorizontalWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlignHorizontalWindow : UniqueWindow
    {
        public AlignHorizontalWindow()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because _PickReferSetting only exists once
            // the XAML has been loaded.
            _PickReferSetting.InitHorizontal();
        }

        private void _PickReferSetting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For IsVisibleChanged, NewValue is a boxed bool, and true means the panel has just
            // become visible.
            if ((bool) e.NewValue)
            {
                Title = "拾取参照标高";
                Expandable = false;
            }
            else
            {
                Title = "横管对齐";
                Expandable = true;
            }
        }
    }
}
