// Runtime stand-in of Windows' System.Windows.Automation.AutomationElement (UIAutomationClient) under Mono, not used at compile time: the type that the pickers' undo and redo load; there is no automation tree here.
namespace System.Windows.Automation
{
    public sealed class AutomationElement
    {
        private AutomationElement()
        {
        }
    }
}
