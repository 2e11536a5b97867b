/*
 * Converts each picked straight MEP curve into a conduit of the document's first conduit type,
 * laid between the original's end points on its reference level. TestToDuct.SetDimension copies
 * the original's size onto the conduit, and the original is then deleted. All of this happens
 * inside one transaction named after the class.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using RevitCommon;

namespace TestCmd
{
    [Transaction(TransactionMode.Manual)]
    internal sealed class TestToConduit : CommandBase
    {
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            var thisName = GetType().Name;
            using (var trans = new Transaction(Aid.Doc, thisName))
            {
                trans.Start();

                var picker = new MultiPicker(Aid.UiDoc)
                {
                    Filter = SelectionFilter.RegularMep
                };
                if (picker.Execute() == PickerResult.Succeeded)
                {
                    var eles              = picker.PickedData.HostElements.OfType<MEPCurve>().ToArray();
                    // If no conduit type exists, First throws before any element is touched. The
                    // one type found is used for every conduit.
                    var conduitTypeExam   = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is ConduitType).First() as ConduitType;

                    foreach (var mepCurve in eles)
                    {
                        if (!mepCurve.IsRegularMep())
                        {
                            // This return bypasses Commit, so disposing the transaction undoes any
                            // conduits created before a curve fails the check.
                            return Result.Succeeded;
                        }

                        var level = mepCurve.ReferenceLevel;

                        var line  = mepCurve.GetLine();
                        var st    = line.GetEndPoint(0);
                        var ed    = line.GetEndPoint(1);

                        var newPipe = Conduit.Create(Aid.Doc, conduitTypeExam.Id, st, ed, level.Id);

                        // Sizes are read from the original while it still exists, which is why
                        // deletion comes after this call.
                        TestToDuct.SetDimension(mepCurve, newPipe);
                        Aid.Doc.Delete(mepCurve.Id);
                    }
                }

                trans.Commit();
                return Result.Succeeded;
            }
        }
    }
}
