// Stand-in for the host's Autodesk.Revit.DB.MEPCurve (RevitAPI): a pipe, duct, cable tray, conduit or flex
// curve that holds its line (LocationCurve), its size, its type, system and level, and two end connectors.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class MEPCurve : HostObject
    {
        private ConnectorManager connectorManager;
        private double diameter;
        private double width;
        private double height;
        private XYZ up;

        internal MEPCurve()
        {
        }

        public ConnectorManager ConnectorManager => connectorManager ?? (connectorManager = new ConnectorManager(this, CreateEndConnectors()));

        public double Diameter
        {
            get => diameter;
            // These setters take any value whatever the section's shape, unlike the host, which
            // throws when a size does not apply to the curve's shape, such as a diameter on a
            // rectangular duct.
            set
            {
                var old = diameter;
                RecordUndo(this, () => diameter = old);
                diameter = value;
                Touch();
            }
        }

        public double Width
        {
            get => width;
            set
            {
                var old = width;
                RecordUndo(this, () => width = old);
                width = value;
                Touch();
            }
        }

        public double Height
        {
            get => height;
            set
            {
                var old = height;
                RecordUndo(this, () => height = old);
                height = value;
                Touch();
            }
        }

        public Level ReferenceLevel
        {
            get => LevelId == ElementId.InvalidElementId ? null : Document?.GetElement(LevelId) as Level;
            set
            {
                var old = LevelId;
                RecordUndo(this, () => LevelId = old);
                LevelId = value?.Id ?? ElementId.InvalidElementId;
                Touch();
            }
        }

        public MEPSystem MEPSystem => SystemId == ElementId.InvalidElementId ? null : Document?.GetElement(SystemId) as MEPSystem;

        /// <summary>The system element that the curve belongs to.</summary>
        internal ElementId SystemId { get; set; } = ElementId.InvalidElementId;

        internal virtual Domain ConnectorDomain => Domain.DomainUndefined;

        internal virtual ConnectorProfileType ConnectorShape => ConnectorProfileType.Round;

        /// <summary>Sets the line, type, level and size parameters of a new curve and adds it to the document.</summary>
        internal void Place(Document document, BuiltInCategory category, ElementId typeId, ElementId levelId, Curve line)
        {
            TypeId = typeId ?? ElementId.InvalidElementId;
            LevelId = levelId ?? ElementId.InvalidElementId;
            Location = new LocationCurve(line);
            document.AddElement(this);
            Category = document.GetCategory(category);
            AddCurveParameters();
        }

        private void AddCurveParameters()
        {
            AddParameter(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, () => LineOf().Length, null);
            AddParameter(BuiltInParameter.RBS_START_LEVEL_PARAM, StorageType.ElementId, () => LevelId, v =>
            {
                var old = LevelId;
                RecordUndo(this, () => LevelId = old);
                LevelId = (ElementId)v;
                Touch();
            });
            AddParameter(BuiltInParameter.RBS_OFFSET_PARAM, StorageType.Double, () => LineOf().Evaluate(0.5, true).Z - LevelElevation(), v =>
            {
                var shift = new XYZ(0, 0, (double)v - (LineOf().Evaluate(0.5, true).Z - LevelElevation()));
                SetLine(LineOf().CreateTransformed(Transform.CreateTranslation(shift)));
            });
            AddParameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_TYPE_PARAM, StorageType.ElementId, () => MEPSystem?.GetTypeId() ?? ElementId.InvalidElementId, null);
            AddParameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_ABBREVIATION_PARAM, StorageType.String,
                () => (Document.GetElement(MEPSystem?.GetTypeId() ?? ElementId.InvalidElementId) as MEPSystemType)?.Abbreviation, null);
            AddSizeParameters();
            InsulationLiningBase.AddHostParameters(this);
        }

        /// <summary>A new curve of the same kind, type, level, system, size and section as this one, along a line.</summary>
        internal MEPCurve CopyAlong(Curve line)
        {
            var copy = (MEPCurve)Activator.CreateInstance(GetType(), true);
            copy.diameter = diameter;
            copy.width = width;
            copy.height = height;
            copy.up = up;
            copy.SystemId = SystemId;
            copy.Name = Name;
            copy.Place(Document, (BuiltInCategory)Category.Id.IntegerValue, TypeId, LevelId, line);
            return copy;
        }

        /// <summary>Breaks the curve at a point on it: this curve ends there, a new one goes on to the old end and
        /// takes over what was connected there.</summary>
        internal ElementId Break(XYZ point)
        {
            var line = LineOf();
            var result = line.Project(point);
            if (result == null || !(line is Line) || result.XYZPoint.DistanceTo(line.GetEndPoint(0)) < 1 / 256.0
                || result.XYZPoint.DistanceTo(line.GetEndPoint(1)) < 1 / 256.0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The point is not on the curve, or too near its end.");
            }
            var at = result.XYZPoint;
            var end = line.GetEndPoint(1);
            var oldEnd = ConnectorManager.All[1];
            var moved = oldEnd.AllRefs.Cast<Connector>().ToList();
            foreach (var c in moved)
            {
                oldEnd.DisconnectFrom(c);
            }
            MoveEnd(1, at);
            var copy = CopyAlong(Line.CreateBound(at, end));
            foreach (var c in moved)
            {
                copy.ConnectorManager.All[1].ConnectTo(c);
            }
            foreach (var cover in Document.Elements.OfType<InsulationLiningBase>().Where(e => e.HostElementId == Id).ToList())
            {
                InsulationLiningBase.Create((InsulationLiningBase)Activator.CreateInstance(cover.GetType(), true), Document, copy.Id,
                    cover.GetTypeId(), cover.Thickness, (BuiltInCategory)cover.Category.Id.IntegerValue);
            }
            return copy.Id;
        }

        /// <summary>Checks the arguments of a static Create of a curve.</summary>
        internal static void CheckCreate<TType>(Document document, ElementId typeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
            where TType : MEPCurveType
        {
            if (document == null || typeId == null || levelId == null || startPoint == null || endPoint == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(document == null ? nameof(document) : "argument");
            }
            if (!(document.GetElement(typeId) is TType))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a " + typeof(TType).Name + ".");
            }
            if (!(document.GetElement(levelId) is Level))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The level id is not a level.");
            }
            if (startPoint.DistanceTo(endPoint) < 1 / 256.0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The start and end points are too close.");
            }
        }

        /// <summary>Puts the curve into the system of a system type.</summary>
        internal void SetSystem<TSystemType>(ElementId systemTypeId)
            where TSystemType : MEPSystemType
        {
            if (systemTypeId == null || systemTypeId == ElementId.InvalidElementId)
            {
                return;
            }
            if (!(Document.GetElement(systemTypeId) is TSystemType))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a " + typeof(TSystemType).Name + ".");
            }
            var old = SystemId;
            RecordUndo(this, () => SystemId = old);
            SystemId = MEPSystem.Of(Document, systemTypeId).Id;
            Touch();
        }

        internal override IEnumerable<ElementId> GetDeletedWith()
        {
            return Document == null || this is InsulationLiningBase
                ? Enumerable.Empty<ElementId>()
                : InsulationLiningBase.GetInsulationIds(Document, Id).Concat(InsulationLiningBase.GetLiningIds(Document, Id));
        }

        internal override Element Duplicate()
        {
            var copy = (MEPCurve)base.Duplicate();
            copy.connectorManager = null;
            return copy;
        }

        internal override void OnDuplicated(Element original)
        {
            base.OnDuplicated(original);
            AddCurveParameters();
        }

        internal override void OnCopiedWith(Element original, IDictionary<ElementId, Element> copies)
        {
            base.OnCopiedWith(original, copies);
            ConnectorManager.CopyConnections(original, copies);
        }

        /// <summary>The curve's solid: its section swept along its line (insulation: its host's section grown by
        /// the thickness; lining: shrunk by it).</summary>
        internal override IList<Solid> GetSolids()
        {
            var section = SectionOf(out var line, out var x, out var y);
            if (section == null)
            {
                return base.GetSolids();
            }
            var o = line.GetEndPoint(0);
            CurveLoop loop;
            if (section.Item1 > 0)
            {
                var r = section.Item1;
                loop = CurveLoop.Create(new List<Curve> { Arc.Create(o, r, 0, Math.PI, x, y), Arc.Create(o, r, Math.PI, 2 * Math.PI, x, y) });
            }
            else
            {
                var a = x * (section.Item2 / 2);
                var b = y * (section.Item3 / 2);
                var p = new[] { o - a - b, o + a - b, o + a + b, o - a + b };
                loop = CurveLoop.Create(new List<Curve> { Line.CreateBound(p[0], p[1]), Line.CreateBound(p[1], p[2]), Line.CreateBound(p[2], p[3]), Line.CreateBound(p[3], p[0]) });
            }
            return new List<Solid> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, line.Direction, line.Length) };
        }

        internal override BoundingBoxXYZ GetBoundingBox()
        {
            var section = SectionOf(out var line, out var x, out var y);
            if (section == null)
            {
                return base.GetBoundingBox();
            }
            var a = x * (section.Item1 > 0 ? section.Item1 : section.Item2 / 2);
            var b = y * (section.Item1 > 0 ? section.Item1 : section.Item3 / 2);
            var points = new List<XYZ>();
            foreach (var o in new[] { line.GetEndPoint(0), line.GetEndPoint(1) })
            {
                points.AddRange(new[] { o - a - b, o + a - b, o + a + b, o - a + b });
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        /// <summary>The section (radius, or 0 and width and height) and the line and section axes of a straight
        /// curve; null when it has none.</summary>
        private Tuple<double, double, double> SectionOf(out Line line, out XYZ x, out XYZ y)
        {
            x = y = null;
            var owner = this;
            var grow = 0.0;
            if (this is InsulationLiningBase cover)
            {
                owner = Document?.GetElement(cover.HostElementId) as MEPCurve;
                grow = cover.IsLining ? -cover.Thickness : cover.Thickness;
            }
            line = owner?.LineOf() as Line;
            if (line == null)
            {
                return null;
            }
            var frame = owner.ConnectorManager.All[0].CoordinateSystem;
            x = frame.BasisX;
            y = frame.BasisY;
            var round = owner.ConnectorShape == ConnectorProfileType.Round;
            var r = round ? owner.Diameter / 2 + grow : 0;
            var w = round ? 0 : owner.Width + 2 * grow;
            var h = round ? 0 : owner.Height + 2 * grow;
            if (round ? r <= 1e-9 : w <= 1e-9 || h <= 1e-9)
            {
                return null;
            }
            return Tuple.Create(r, w, h);
        }

        /// <summary>Adds the parameters of the curve's size (each kind of curve has its own).</summary>
        internal virtual void AddSizeParameters()
        {
        }

        internal void AddSizeParameter(BuiltInParameter parameterId, Func<double> getter, Action<double> setter)
        {
            AddParameter(parameterId, StorageType.Double, () => getter(), setter == null ? (Action<object>)null : v => setter((double)v));
        }

        private double LevelElevation() => ReferenceLevel?.Elevation ?? 0.0;

        /// <summary>The curve of the element's location.</summary>
        internal Curve LineOf() => (Location as LocationCurve)?.Curve;

        internal void SetLine(Curve curve)
        {
            ((LocationCurve)Location).Curve = curve;
            Touch();
        }

        /// <summary>Moves one end of the line (0 = start, 1 = end) to a point.</summary>
        internal void MoveEnd(int end, XYZ point)
        {
            var line = LineOf();
            var start = end == 0 ? point : line.GetEndPoint(0);
            var finish = end == 1 ? point : line.GetEndPoint(1);
            SetLine(Line.CreateBound(start, finish));
        }

        /// <summary>The up direction of the section (the opposite of a connector's BasisY) for a direction of the line.</summary>
        internal XYZ UpOf(XYZ tangent)
        {
            var u = up ?? (Math.Abs(tangent.Z) > 1 - 1e-9 ? XYZ.BasisY : XYZ.BasisZ);
            var y = u - tangent * u.DotProduct(tangent);
            if (y.IsZeroLength())
            {
                y = tangent.CrossProduct(XYZ.BasisX).IsZeroLength() ? XYZ.BasisY : XYZ.BasisX - tangent * tangent.X;
            }
            return y.Normalize();
        }

        /// <summary>Moves or turns the curve: its line, and the width and height directions of its section.</summary>
        internal override void ApplyTransform(Transform transform)
        {
            var line = LineOf();
            var oldUp = line == null ? null : UpOf(line.ComputeDerivatives(0.5, true).BasisX.Normalize());
            base.ApplyTransform(transform);
            if (oldUp != null)
            {
                var old = up;
                RecordUndo(this, () => up = old);
                up = transform.OfVector(oldUp);
            }
        }

        private IEnumerable<Connector> CreateEndConnectors()
        {
            yield return new Connector(this, 0);
            yield return new Connector(this, 1);
        }

        internal void Touch()
        {
            NotifyModified();
        }

        /// <summary>Records, in the document's open transaction, how to put back an element's state.</summary>
        internal static void RecordUndo(Element element, Action undo)
        {
            if (element?.Document != null && element.Document.Contains(element))
            {
                element.Document.OpenTransaction?.RecordUndo(undo);
            }
        }
    }
}
