/*
 * Code-behind for the view-linking dialog, which only reacts to messages from its view model. On
 * OK it marks the dialog as accepted and sends OkToViewModel, so the view model fills
 * CheckedViewIds before the caller reads it. On cancel it notifies the view model with
 * CancelToViewModel and sets DialogResult to false.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using UiCommon;

namespace MainUi.RelateViews
{
    /// <summary> 带视窗联动的视图选项二级窗口。 </summary>
    public partial class RelateViewsWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RelateViewsWindow()
        {
            InitializeComponent();
        }

        /// <summary> 处理视图消息。 </summary>
        /// <param name="mt">消息枚举值。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleMsg(MessageToken mt)
        {
            switch (mt)
            {
                // A caller that opened the window with ShowDialog gets true here and can then read
                // the ids the view model collected.
                case MessageToken.OkToView:
                    // 窗口被正常关闭
                    DialogResult = true;
                    // ViewModel层确认按键
                    Messenger.Default.Send(MessageToken.OkToViewModel);
                    // 窗口隐藏
                    Close();
                    break;
                // Cancel sends its message first; the view model ignores it, so the earlier
                // selection result is kept as it was.
                case MessageToken.CancelToView:
                    Messenger.Default.Send(MessageToken.CancelToViewModel);
                    // 按默认值
                    DialogResult = false;
                    // 窗口隐藏
                    Close();
                    break;
            }
        }

    }
}
