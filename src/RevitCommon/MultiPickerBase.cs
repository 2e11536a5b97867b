/*
 * Adds keyboard and mouse ways to finish multi-element picking. While an application-wide hook is
 * subscribed, a right click, Space or Enter ends the current multi-select by calling
 * Workspace.RevitWindow.FinishMultiSelect. The down handlers record the pressed key or button and
 * mark the event handled. The up handlers finish only when the released key or button matches the
 * one last pressed, so a press that began before picking does not end it. The three switches are
 * read on every event, so they can be changed while the hook is live, and SubscribeHook must run
 * before UnsubscribeHook.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Gma.System.MouseKeyHook;

namespace RevitCommon
{
    /// <summary>
    /// 拾取员基类
    /// </summary>
    public abstract class MultiPickerBase : ElemPickerBase
    {
        /// <summary>
        /// 右键是否可以终止拾取，即完成拾取，与平常右键弹出菜单完全无关。
        /// </summary>
        public bool RightClickFinish { get; set; } = true;
        /// <summary>
        /// 空格键是否可以完成拾取
        /// </summary>
        public bool SpaceFinish { get; set; } = true;
        /// <summary>
        /// 回车键是否可以完成拾取
        /// </summary>
        public bool EnterFinish { get; set; } = true;

        /// <summary>
        /// 用户解析多重拾取时的预先选中图元的属性。此属性不会解析重复或者已经拾取的图元。
        /// </summary>
        public List<Reference> PrePicked { get; } = new List<Reference>();

        /// <summary>
        /// 用于全局订阅鼠标键盘消息
        /// </summary>
        private IKeyboardMouseEvents _eve;
        private MouseButtons _killButton = MouseButtons.None;
        private Keys _lastKeyDown = Keys.None;


        public MultiPickerBase(UIDocument uiDoc) : base(uiDoc)
        {
            // Default prompt; callers may overwrite it through Prompt after construction.
            Prompt = "框选或点击多个图元。";
        }

        /// <summary>
        /// 当拾取开始时进行一次订阅，拾取完成时进行反订阅。
        /// </summary>
        protected void SubscribeHook() {
            _eve = Hook.AppEvents();
            // Removing before adding keeps each handler attached only once to this hook object,
            // even if it was already present.
            _eve.KeyDown -= OnKeyDown;
            _eve.KeyDown += OnKeyDown;
            _eve.KeyUp -= OnKeyUp;
            _eve.KeyUp += OnKeyUp;
            _eve.MouseDownExt -= OnMouseDown;
            _eve.MouseDownExt += OnMouseDown;
            _eve.MouseUpExt -= OnMouseUp;
            _eve.MouseUpExt += OnMouseUp;
        }
        protected void UnsubscribeHook() {
            _eve.KeyUp -= OnKeyUp;
            _eve.KeyDown -= OnKeyDown;
            _eve.MouseUpExt -= OnMouseUp;
            _eve.MouseDownExt -= OnMouseDown;
            // After this _eve is null, so calling UnsubscribeHook again without a new
            // SubscribeHook would dereference null.
            _eve.Dispose();
            _eve = null;
        }
        /// <summary>
        /// 当按键被按下时。
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e) {
            // KeyData includes modifier flags, so Ctrl+Space is stored as a different value and
            // does not match Keys.Space below.
            _lastKeyDown = e.KeyData;
            if (SpaceFinish && e.KeyData==Keys.Space)
            {
                e.Handled = true;
                return;
            }
            if (EnterFinish && e.KeyData==Keys.Return)
            {
                e.Handled = true;
            }
        }
        private void OnKeyUp(object sender, KeyEventArgs e) {
            if (_lastKeyDown == e.KeyData) {
                if (SpaceFinish && e.KeyData == Keys.Space)
                {
                    e.Handled = true;
                    Workspace.RevitWindow.FinishMultiSelect();
                    return;
                }
                if (EnterFinish && e.KeyData == Keys.Return)
                {
                    //避免进入工程项目名称修改时焦点在文本框的情况
                    System.Windows.IInputElement focusedControl = System.Windows.Input.Keyboard.FocusedElement;
                    // Enter finishes unless an enabled WPF TextBox holds keyboard focus; in that
                    // case the key is left to the text box and not marked handled.
                    if (
                        focusedControl is null
                        || !focusedControl.IsEnabled
                        || (focusedControl is System.Windows.Controls.TextBox) == false
                        )
                    {
                        e.Handled = true;
                        Workspace.RevitWindow.FinishMultiSelect();
                    }
                }
            }
        }
        /// <summary>
        /// 当鼠标弹起时。
        /// </summary>
        private void OnMouseUp(object sender, MouseEventExtArgs e) {
            if (e.Button==this._killButton && RightClickFinish && e.Button == MouseButtons.Right) {
                e.Handled = true;
                Workspace.RevitWindow.FinishMultiSelect();
            }
        }
        /// <summary>
        /// 当鼠标按下时。
        /// </summary>
        private void OnMouseDown(object sender, MouseEventExtArgs e) {
            this._killButton = e.Button;
            if (RightClickFinish && e.Button == MouseButtons.Right) {//阻止右键过度交互
                e.Handled = true;
            }
        }
    }
}
