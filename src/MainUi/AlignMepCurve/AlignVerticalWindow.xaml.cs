/*
 * Window that calls InitVertical on its pick-reference control and switches its title and
 * expandability as that control is shown or hidden.
 */
using System.Windows;
using UiCommon;

namespace MainUi.AlignMepCurve
{
    /// <summary>
    ///     AlignVerticalWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlignVerticalWindow : UniqueWindow
    {
        public AlignVerticalWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which loads the XAML elements.
            _PickReferSetting.InitVertical();
        }

        private void _PickReferSetting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new visibility as a boxed bool; while picking, expanding is
            // turned off.
            if ((bool)e.NewValue)
            {
                Title = "拾取参照标高";
                Expandable = false;
            }
            else
            {
                Title = "立管对齐";
                Expandable = true;
            }
        }
    }
}
