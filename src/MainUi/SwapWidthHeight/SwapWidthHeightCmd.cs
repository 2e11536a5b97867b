/*
 * Revit command that swaps the outside width and height of a picked non-round MEP curve. It
 * repeats in a loop: pick one element, swap its sizes in its own transaction, pick again. The loop
 * ends when the user cancels or picking fails. One Transaction object is reused and started and
 * committed once for each pick.
 */
namespace MainUi.SwapWidthHeight
{
    using System;
    using System.Linq;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using Autodesk.Revit.UI;
    using AppContext.Protector;
    using Locale;
    using RevitCommon;
    using UiCommon;
    using ExternalCommandData = Autodesk.Revit.UI.ExternalCommandData;

    [Transaction(TransactionMode.Manual)]
    [Auth(AuthType.Registered)]
    public class SwapWidthHeightCmd: UniqueTransactionCmd
    {
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            // Created once outside the loop; each pick calls Start and Commit on it, so every swap
            // is a separate undo step.
            using (var trans = new Transaction(Aid.Doc))
            {
                var filter = new SelectionFilter();
                // The picker offers only elements that pass IsRegularMep and are not round, so
                // circular ducts and pipes cannot be picked.
                filter.Predicates.Add(e => e.IsRegularMep() && !(e as MEPCurve).IsRound());

                while (true)
                {
                    var picker = new SinglePicker(Aid.UiDoc)
                    {
                        Filter = filter,
                        Prompt = "拾取“桥架”、“矩形风管”或者“椭圆风管”以互换其宽度和高度值",
                    };

                    var result = picker.Execute();
                    if(result == PickerResult.Done)
                    {
                        // Only the first host element of the pick is changed.
                        var curve = picker.PickedData.HostElements.First() as MEPCurve;
                        // Both sizes are read before any setter runs, so the second setter still
                        // gets the original value; for example, 400 wide by 200 high becomes 200
                        // wide by 400 high.
                        var width = curve.GetWidth(SizeType.Outside);
                        var height = curve.GetHeight(SizeType.Outside);

                        // Stays empty for any curve type not listed below, which leaves the
                        // transaction name with only a trailing space after the label.
                        var kind = string.Empty;
                        if(curve is Duct)
                        {
                            kind = "风管";
                        }
                        else if(curve is FlexDuct)
                        {
                            kind = "软风管";
                        }
                        else if(curve is Pipe)
                        {
                            kind = "管道";
                        }
                        else if(curve is FlexPipe)
                        {
                            kind = "软管道";
                        }
                        else if(curve is CableTray)
                        {
                            kind = "电缆桥架";
                        }
                        else if(curve is Conduit)
                        {
                            kind = "线管";
                        }

                        trans.Start("宽高互换" + " " + kind);

                        curve.SetWidth(height);
                        curve.SetHeight(width);

                        trans.Commit();
                    }
                    else if(result == PickerResult.Cancelled)
                    {
                        // Cancelling is the normal way to leave the loop.
                        break;
                    }
                    else if(result == PickerResult.Failed)
                    {
                        // Shows a dialog and stops looping; Execute still returns Succeeded.
                        TaskDialog.Show(Application.AppName, "拾取操作失败");
                        break;
                    }
                }

                return Result.Succeeded;
            }
        }
    }
}
