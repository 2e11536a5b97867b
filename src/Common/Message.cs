/*
 * Thin wrappers over MessageBox.Show that display text, optionally with a caption. They return the
 * button the user pressed as a DialogResult, and each call blocks until the box is closed.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Common
{
    public static class Message
    {
        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogResult ShowMessageBox(string content)
        {
            return MessageBox.Show(content);
        }

        /// <summary>
        /// 显示消息框
        /// </summary>
        /// <param name="content"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DialogResult ShowMessageBox(string content, string caption)
        {
            // The caption becomes the title bar text of the box.
            return MessageBox.Show(content, caption);
        }
    }
}
