/*
 * Manual-transaction external command that caches the document's linked documents and runs an
 * empty named transaction, mapping cancellation and errors to Revit results.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;

namespace MainUi
{
    [Transaction(TransactionMode.Manual)]
    public sealed class TestCmd1 : CommandBase
    {
        /// <summary>
        /// The field is static, so the list fetched on the first run is kept for every later run of
        /// this command in the session.
        /// </summary>
        private static System.Collections.Generic.IList<LinkedDocument> _links;

        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (_links is null)
            {
                _links = Aid.Doc.GetLinkedDocuments();
            }
            // Disposing a transaction that was started but not committed rolls it back.
            using (var t = new Transaction(Aid.Doc))
            {
                try
                {
                    // The transaction takes the class name.
                    t.Start(GetType().Name);

                    t.Commit();
                    return Result.Succeeded;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // User cancellation is reported as Cancelled, with no error dialog.
                    return Result.Cancelled;
                }
                catch (Exception ex)
                {
                    // Other exceptions are shown to the user and then reported as Failed.
                    ex.ShowExceptionMessage();
                    return Result.Failed;
                }
            }
        }
    }
}
