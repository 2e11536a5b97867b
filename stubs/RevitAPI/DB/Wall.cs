// Stand-in for the host's Autodesk.Revit.DB.Wall (RevitAPI): a wall along its location line or arc, of its
// wall type's width, standing on its base level with a base offset and an unconnected height.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        private double baseOffset;
        private double height;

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

        /// <summary>The wall's exterior side: the location line's direction turned a quarter counter-clockwise in
        /// plan (walls drawn clockwise face out).</summary>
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

        /// <summary>Adds a straight wall on a level (the host's Wall.Create, with an unconnected height).</summary>
        internal static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset)
        {
            if (document == null || curve == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(document == null ? nameof(document) : nameof(curve));
            }
            if (height <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(height));
            }
            var wall = new Wall { TypeId = wallTypeId, LevelId = levelId, height = height, baseOffset = offset };
            wall.Location = new LocationCurve(curve);
            document.AddElement(wall);
            wall.Category = document.GetCategory(BuiltInCategory.OST_Walls);
            wall.AddWallParameters();
            return wall;
        }

        private void AddWallParameters()
        {
            AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, () => LevelId, v => Change(() => LevelId = (ElementId)v));
            AddParameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, () => baseOffset, v => Change(() => baseOffset = (double)v));
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, () => height, v => Change(() => height = (double)v));
            AddParameter(BuiltInParameter.WALL_HEIGHT_TYPE, StorageType.ElementId, () => ElementId.InvalidElementId, null);
        }

        private void Change(Action change)
        {
            change();
            NotifyModified();
        }

        internal override void OnDuplicated(Element original)
        {
            base.OnDuplicated(original);
            AddWallParameters();
        }

        /// <summary>Moves the wall; a vertical move changes its base offset.</summary>
        internal override void ApplyTransform(Transform transform)
        {
            Curve curve = (Location as LocationCurve)?.Curve;
            if (curve != null)
            {
                XYZ start = curve.GetEndPoint(0);
                double dz = transform.OfPoint(start).Z - start.Z;
                baseOffset += dz;
                base.ApplyTransform(Transform.CreateTranslation(new XYZ(0, 0, -dz)).Multiply(transform));
                return;
            }
            base.ApplyTransform(transform);
        }

        private double BaseElevation
        {
            get { return ((Document?.GetElement(LevelId) as Level)?.Elevation ?? 0.0) + baseOffset; }
        }

        /// <summary>The wall's body: its width about the location line or arc (in plan), from its base up its height.</summary>
        internal override IList<Solid> GetSolids()
        {
            Curve curve = (Location as LocationCurve)?.Curve;
            if (curve == null || Width <= 0 || height <= 0)
            {
                return base.GetSolids();
            }
            double z = BaseElevation;
            var lines = new List<Curve>();
            if (curve is Arc arc)
            {
                // An arc wall: its outer and inner arcs about the same centre, closed by its two ends.
                XYZ c = new XYZ(arc.Center.X, arc.Center.Y, z);
                double t0 = arc.GetEndParameter(0), t1 = arc.GetEndParameter(1);
                Curve outer = Arc.Create(c, arc.Radius + Width / 2, t0, t1, arc.XDirection, arc.YDirection);
                Curve inner = Arc.Create(c, arc.Radius - Width / 2, t0, t1, arc.XDirection, arc.YDirection);
                lines.Add(outer);
                lines.Add(Line.CreateBound(outer.GetEndPoint(1), inner.GetEndPoint(1)));
                lines.Add(inner.CreateReversed());
                lines.Add(Line.CreateBound(inner.GetEndPoint(0), outer.GetEndPoint(0)));
                return new List<Solid> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(lines) }, XYZ.BasisZ, height) };
            }
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            XYZ start = new XYZ(a.X, a.Y, z), end = new XYZ(b.X, b.Y, z);
            XYZ side = Orientation * (Width / 2);
            var corners = new[] { start - side, end - side, end + side, start + side };
            for (int i = 0; i < 4; i++)
            {
                lines.Add(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            }
            return new List<Solid> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(lines) }, XYZ.BasisZ, height) };
        }

        internal override BoundingBoxXYZ GetBoundingBox()
        {
            IList<Solid> solids = GetSolids();
            return solids.Count == 0 ? null : solids[0].GetBoundingBox();
        }
    }
}
