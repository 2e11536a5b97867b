// Stand-in for the host's Autodesk.Revit.UI.UIView (RevitAPIUI): an open view window kept as
// data: the model rectangle it shows (its zoom corners) and its window rectangle.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIView : IDisposable
    {
        private readonly UIDocument _uiDocument;
        /// <summary>
        /// Both corners start at the origin, so GetZoomCorners gives a zero-size rectangle until a
        /// zoom sets them; in Revit the corners always show the model area the view window
        /// currently displays.
        /// </summary>
        private XYZ _corner1 = new XYZ(0, 0, 0);
        private XYZ _corner2 = new XYZ(0, 0, 0);

        internal UIView(UIDocument uiDocument, ElementId viewId)
        {
            _uiDocument = uiDocument;
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public bool IsValidObject { get; private set; } = true;

        /// <summary>The window's place on the screen; the host may set it.</summary>
        public Rectangle WindowRectangle { get; set; } = new Rectangle(0, 0, 1280, 720);

        public IList<XYZ> GetZoomCorners()
        {
            return new List<XYZ> { _corner1, _corner2 };
        }

        public Rectangle GetWindowRectangle()
        {
            return WindowRectangle;
        }

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            _corner1 = viewCorner1;
            _corner2 = viewCorner2;
        }

        public void Zoom(double zoomFactor)
        {
            if (zoomFactor <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(zoomFactor));
            }

            var center = (_corner1 + _corner2) / 2;
            _corner1 = center + (_corner1 - center) / zoomFactor;
            _corner2 = center + (_corner2 - center) / zoomFactor;
        }

        public void ZoomToFit()
        {
            var view = _uiDocument.Document.GetElement(ViewId) as View;
            BoundingBoxXYZ fit = null;
            foreach (var element in new FilteredElementCollector(_uiDocument.Document, ViewId).WhereElementIsNotElementType())
            {
                var box = element.get_BoundingBox(view);
                if (box == null)
                {
                    continue;
                }

                if (fit == null)
                {
                    fit = new BoundingBoxXYZ { Min = box.Min, Max = box.Max };
                }
                else
                {
                    fit.Min = new XYZ(Math.Min(fit.Min.X, box.Min.X), Math.Min(fit.Min.Y, box.Min.Y), Math.Min(fit.Min.Z, box.Min.Z));
                    fit.Max = new XYZ(Math.Max(fit.Max.X, box.Max.X), Math.Max(fit.Max.Y, box.Max.Y), Math.Max(fit.Max.Z, box.Max.Z));
                }
            }

            if (fit != null)
            {
                ZoomAndCenterRectangle(fit.Min, fit.Max);
            }
        }

        public void Close()
        {
            _uiDocument.CloseView(this);
            IsValidObject = false;
        }

        public void Dispose()
        {
        }
    }
}
