/*
 * Times reads of the selected element's integer id through an ElemWrap. The same loop of 100
 * million reads runs twice, and both elapsed times are shown in seconds, one per line. An empty
 * transaction is then committed.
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
    public sealed class TestGeometry : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var elem = Aid.UiDoc.SelectOneElem();
            var wrap = ElemWrap.Create(elem);

            var loopCount = 100_000_000;

        
            var sw   = new System.Diagnostics.Stopwatch();
            sw.Start();
            for (int i = 0; i < loopCount; i++)
            {
                // The value read is thrown away, so only the cost of the property access is
                // measured.
                var id = wrap.Id.IntegerValue;
            }
            sw.Stop();
            var res = sw.Elapsed.TotalSeconds.ToString();

            // Restart sets the elapsed time back to zero, so the second figure covers only the
            // second loop and the two runs can be compared.
            sw.Restart();
            for (int i = 0; i < loopCount; i++)
            {
                var id = wrap.Id.IntegerValue;
            }
            sw.Stop();
            res += "\n" + sw.Elapsed.TotalSeconds.ToString();

            Util.ShowMessageBox(res);

            using (var trans = new Transaction(Aid.Doc))
            {
                trans.Start(GetType().Name);
                trans.Commit();
                return Result.Succeeded;
            }
        }


    }
}
