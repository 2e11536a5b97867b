/*
 * Replaces each picked straight MEP curve with a duct, and also holds SetDimension, which the
 * pipe, conduit and cable tray commands call as well. The command takes the document's first duct
 * type and first mechanical system type. It draws each duct between the original's end points on
 * its reference level, copies the size across, then deletes the original. All of this happens in
 * one transaction.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;

namespace TestCmd
{
    [Transaction(TransactionMode.Manual)]
    internal sealed class TestToDuct : CommandBase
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
                    var ductTypeExam    = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is DuctType).First() as DuctType;
                    // Both lookups throw if the document holds no element type of that kind.
                    var systemTypeExam  = new FilteredElementCollector(Aid.Doc).WhereElementIsElementType().Where(a => a is MechanicalSystemType).First() as MechanicalSystemType;

                    foreach (var mepCurve in eles)
                    {
                        if (!mepCurve.IsRegularMep())
                        {
                            // Leaving here skips Commit, so disposing the open transaction rolls
                            // back any ducts made before a non-regular curve is met.
                            return Result.Succeeded;
                        }

                        var level = mepCurve.ReferenceLevel;

                        var line  = mepCurve.GetLine();
                        var st    = line.GetEndPoint(0);
                        var ed    = line.GetEndPoint(1);

                        var newDuct = Duct.Create(Aid.Doc, systemTypeExam.Id, ductTypeExam.Id, level.Id, st, ed);
                        // The size is copied while the original still exists, and it is deleted
                        // only afterwards.
                        SetDimension(mepCurve, newDuct);
                        Aid.Doc.Delete(mepCurve.Id);
                    }
                }

                trans.Commit();
                return Result.Succeeded;
            }
        }

        /// <summary>
        /// Picks one of four branches from the roundness of the source and the target, so every
        /// shape pairing sets some dimension on the target.
        /// </summary>
        internal static void SetDimension(MEPCurve from, MEPCurve to)
        {
            var fromIsRound = from.IsRound();
            var toIsRound   = to.IsRound();

            if (fromIsRound & toIsRound)
            {
                //round to round
                to.SetDiameter(from.Diameter);
            }
            else if (!fromIsRound && !toIsRound)
            {
                //rectangle to rectangle
                to.SetWidth(from.Width);
                to.SetHeight(from.Height);
            }
            else if (fromIsRound && !toIsRound)
            {
                //round to rectangle
                to.SetWidth(from.Diameter);
                // Round to rectangle gives a square whose side equals the diameter: a diameter of
                // 0.25 gives 0.25 by 0.25.
                to.SetHeight(from.Diameter);
            }
            else if (!fromIsRound & toIsRound)
            {
                //rectangle to round
                var diameter = from.Width.GreaterThan(from.Height) ? from.Width : from.Height;
                // Rectangle to round takes the larger side, so 0.5 wide by 0.3 high gives a
                // diameter of 0.5. Equal sides fall to Height, which is the same value.
                to.SetDiameter(diameter);
            }
        }
    }
}
