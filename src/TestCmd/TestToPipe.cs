/*
 * Replaces each picked straight MEP curve with a pipe of the document's first pipe type and first
 * piping system type. The pipe runs between the original's end points on its reference level and
 * is sized by TestToDuct.SetDimension, after which the original is deleted. All of this happens in
 * one transaction named after the class.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using RevitCommon;

namespace TestCmd
{
    [Transaction(TransactionMode.Manual)]
    internal sealed class TestToPipe : CommandBase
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
                    var eles            = picker.PickedData.HostElements.OfType<MEPCurve>().ToArray();
                    var pipeTypeExam    = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is PipeType).First() as PipeType;
                    // Both First calls throw when no matching type exists, before any element is
                    // changed.
                    var systemTypeExam  = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is PipingSystemType).First() as PipingSystemType;

                    foreach (var mepCurve in eles)
                    {
                        if (!mepCurve.IsRegularMep())
                        {
                            // Leaving here skips Commit, so the transaction's disposal rolls back
                            // any pipes already made.
                            return Result.Succeeded;
                        }

                        var level = mepCurve.ReferenceLevel;

                        var line  = mepCurve.GetLine();
                        var st    = line.GetEndPoint(0);
                        var ed    = line.GetEndPoint(1);

                        // Pipe.Create takes the system type before the pipe type, then the level
                        // and the two end points.
                        var newPipe = Pipe.Create(Aid.Doc, systemTypeExam.Id, pipeTypeExam.Id, level.Id, st, ed);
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
