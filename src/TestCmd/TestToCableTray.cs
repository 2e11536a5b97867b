/*
 * Replaces each picked straight MEP curve with a cable tray of the document's first cable tray
 * type. The tray runs between the same two end points on the same reference level, and
 * TestToDuct.SetDimension sizes it from the original. The original is then deleted. All of this
 * happens inside one transaction named after the class.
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
    internal sealed class TestToCableTray : CommandBase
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
                    // First throws if the document has no cable tray type. The type is looked up
                    // once and reused for every element.
                    var cableTrayTypeExam = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is CableTrayType).First() as CableTrayType;

                    foreach (var mepCurve in eles)
                    {
                        if (!mepCurve.IsRegularMep())
                        {
                            // Returning here skips Commit, so disposing the transaction rolls back
                            // any curves already converted.
                            return Result.Succeeded;
                        }

                        var level = mepCurve.ReferenceLevel;

                        var line  = mepCurve.GetLine();
                        var st    = line.GetEndPoint(0);
                        var ed    = line.GetEndPoint(1);

                        var newPipe = CableTray.Create(Aid.Doc, cableTrayTypeExam.Id, st, ed, level.Id);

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
