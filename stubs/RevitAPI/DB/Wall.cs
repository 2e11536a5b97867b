// Stand-in for the host's Autodesk.Revit.DB.Wall (RevitAPI): a wall along its location line, of a wall type's
// width, with a height from its base.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        internal Wall()
        {
        }

        public WallType WallType
        {
            get { return Document?.GetElement(TypeId) as WallType; }
        }

        /// <summary>The stacked wall that this wall is a member of, or the invalid id.</summary>
        public ElementId StackedWallOwnerId { get; internal set; } = ElementId.InvalidElementId;

        public IList<ElementId> GetStackedWallMemberIds()
        {
            if (Document == null)
            {
                return new List<ElementId>();
            }
            return Document.Elements.OfType<Wall>().Where(w => w.StackedWallOwnerId == Id).Select(w => w.Id).ToList();
        }

        public double Width
        {
            get { return WallType?.Width ?? 0.0; }
        }

        /// <summary>The wall's exterior side: the location line's direction turned a quarter counter-clockwise in plan (walls drawn clockwise face out).</summary>
        public XYZ Orientation
        {
            get
            {
                Curve curve = (Location as LocationCurve)?.Curve;
                if (curve == null)
                {
                    return XYZ.BasisY;
                }
                XYZ d = curve.GetEndPoint(1) - curve.GetEndPoint(0);
                XYZ o = new XYZ(-d.Y, d.X, 0);
                return o.IsZeroLength() ? XYZ.BasisY : o.Normalize();
            }
        }
    }
}
