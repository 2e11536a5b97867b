/*
 * Base classes for commands tied to a UniqueWindow. A command is refused with a message while the
 * open window's CommandType equals its own type. Otherwise any open window is closed before the
 * command proceeds.
 */
using RevitCommon;

namespace UiCommon
{
    public abstract class UniqueCommand : CommandBase
    {
        protected override bool CanExecute(ref string msg)
        {
            if (UniqueWindow.Current?.CommandType == GetType())
            {
                msg = "当前命令窗口正在运行。";
                return false;
            }

            UniqueWindow.Current?.Close();
            return true;
        }
    }
    public abstract class UniqueTransactionCmd : TransactionCmdBase
    {
        protected override bool CanExecute(ref string msg)
        {
            // The transaction variant asks its base class first, so a refusal there keeps the base
            // message and leaves the current window open.
            if (base.CanExecute(ref msg))
            {
                if (UniqueWindow.Current?.CommandType == GetType())
                {
                    msg = "当前命令窗口正在运行。";
                    return false;
                }

                UniqueWindow.Current?.Close();
                return true;
            }
            return false;
        }
    }
}
