/*
 * View model for the test window. Its init, reset, key-up and message hooks are all empty.
 */
using System.Windows.Forms;
using MainUi.ViewModel;
using UiCommon;
using NaiveVmBase = UiCommon.NaiveVmBase;

namespace TestCmd
{
    public sealed class TestWindowViewModel : NaiveVmBase
    {
        protected override void Init()
        {
        }

        protected override void Reset()
        {
        }

        /// <summary>
        /// The key event is the Windows Forms type, taken from the using directive.
        /// </summary>
        protected override void HandleKeyUp(KeyEventArgs e)
        {
        }

        protected override void HandleMsg(MessageToken mt)
        {
        }
    }
}
