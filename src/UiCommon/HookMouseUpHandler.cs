using System;
using Gma.System.MouseKeyHook;

namespace UiCommon
{
    /// <summary>
    /// 键鼠钩子捕获到鼠标按键抬起时，NaiveWindowBase.ThisHookMouseUp 的处理方法。
    /// </summary>
    /// <param name="e">抬起的按键及屏幕坐标。</param>
    [CLSCompliant(false)]
    public delegate void HookMouseUpHandler(MouseEventExtArgs e);
}
