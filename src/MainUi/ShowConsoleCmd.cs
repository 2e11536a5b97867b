/*
 * A Revit external command that toggles the console through ConsoleManager and always reports
 * success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common;
using MessageBox = System.Windows.MessageBox;
using StackPanel = System.Windows.Controls.StackPanel;
using System.Windows.Forms;


namespace MainUi
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class ShowConsoleCmd : RevitCommon.CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ConsoleManager.Toggle();
            return Result.Succeeded;
        }

        /// <summary>
        /// Returning true keeps the command enabled whatever the active document or the selected
        /// categories are.
        /// </summary>
        protected override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
