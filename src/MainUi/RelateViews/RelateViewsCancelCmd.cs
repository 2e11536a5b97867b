/*
 * Ends the relate-views mode on the current UI application. The command is offered only while that
 * mode is active and at least one document is open.
 */
#region Namespaces

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;
using WinForms = System.Windows.Forms;

#endregion

namespace MainUi.RelateViews
{
    [Transaction(TransactionMode.Manual)]
    public sealed class RelateViewsCancelCmd : CommandBase
    {
        protected override Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            RelateViewsCmd.Deactivate(Aid.UiApp);
            return Result.Succeeded;
        }

        protected override bool IsCommandAvailable(UIApplication app, CategorySet selectedCategories)
        {
            return RelateViewsCmd.Activated && !app.Application.Documents.IsEmpty;
        }
    }
}
