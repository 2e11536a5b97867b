/*
 * A command skeleton that opens a transaction, commits it without making any change and reports
 * success.
 */
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;

// ReSharper disable once CheckNamespace
namespace TestCmd
{
    [Transaction(TransactionMode.Manual)]
    public sealed class TestCommandTemplate : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            using (var trans = new Transaction(Aid.Doc))
            {
                // Starting with GetType().Name labels the undo entry with the concrete class name.
                trans.Start(GetType().Name);
                trans.Commit();
                return Result.Succeeded;
            }
        }
    }
}
