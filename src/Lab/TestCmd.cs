/*
 * Runs as a Revit external command that opens one manual transaction on the active document, calls
 * Run inside it and commits. Any exception is turned into a failed result that carries the
 * exception's message. Run sets up several jig drawing shapes, then gives the first rectangle to a
 * point picker for interactive placement.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;

namespace Lab
{
    [Transaction(TransactionMode.Manual)]
    public class TestCmd : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                // If Run throws, the transaction is disposed here without Commit, so Revit rolls
                // back whatever Run changed before the catch returns Failed.
                using (var ts = new Transaction(Aid.Doc))
                {
                    // The name passed to Start is what Revit shows for this step in its undo list.
                    ts.Start("模板命令事务");
                    Run();
                    ts.Commit();
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }


        private void Run()
        {
            // Where Angle is set below it is Math.PI/6, a 30 degree rotation; this first rectangle
            // keeps the default angle and is the one handed to the picker.
            var jw = new RectJigDraw(Aid.View)
            {
                Width = 10.0,
                Height = 8.0,
                ShowDiagonal = true,
            };
            jw.SetBasePoint(RectPosition.MinX_MinY);
            
            var rw = new RectJigDraw(Aid.View)
            {
                Width = 10.0,
                Height = 8.0,
                Angle = Math.PI/6,
                ShowDiagonal = true,
                BaseOnBoundingBox = true,
                 Offset = new XYZ(-1,-1,0)
            };
            rw.SetBasePoint(RectPosition.MinX_MinY);
            
             var ow = new OvalJigDraw(Aid.View)
            {
                Width = 10.0,
                Height = 8.0,
                Angle = Math.PI/6,
                ShowDiagonal = true,
            };
            ow.SetBasePoint(RectPosition.MinX_MinY);
             
             var ow2 = new OvalJigDraw(Aid.View)
             {
                 Width = 10.0,
                 Height = 8.0,
                 Angle = Math.PI/6,
                 ShowDiagonal = true,
                 BaseOnBoundingBox = true
             };
             ow2.SetBasePoint(RectPosition.MaxX_MinY);
             
             var ow3 = new RoundJigDraw(Aid.View)
             {
                 Diameter = 10.0,
                 Angle = Math.PI/6,
                 ShowDiagonal = true,
             };
             ow3.SetBasePoint(RectPosition.MinX_MinY);



            // The picker is given jw as its JigDraw before Execute is called, and Execute's result
            // goes into p.
            var picker = new JigPointPicker(Aid.UiDoc)
            {
                JigDraw = jw
            };
            var p = picker.Execute();

        }
    }
}
