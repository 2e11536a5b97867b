using System.Windows.Forms;

namespace UiCommon
{
    /// <summary>
    /// 键鼠钩子捕获到按键抬起时，NaiveWindowBase.ThisHookKeyUp 的处理方法。
    /// </summary>
    /// <param name="e">抬起的键；处理方法可设 Handled。</param>
    public delegate void HookKeyUpHandler(KeyEventArgs e);
}
