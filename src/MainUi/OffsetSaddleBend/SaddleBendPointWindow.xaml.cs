/*
 * Hosts the point saddle bend UI in a UniqueWindow and stops arrow keys from reaching its combo
 * box.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using UiCommon;

namespace MainUi.OffsetSaddleBend
{
    public partial class SaddleBendPointWindow : UniqueWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SaddleBendPointWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the preview event handled stops the combo box from changing its selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //拦截方向键。目的：通过键盘的上下键可以切换预设的角度，模式切换混乱。
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = true;
        }
    }
}
