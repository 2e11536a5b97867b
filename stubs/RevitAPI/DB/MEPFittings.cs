// Part of the stand-in for the host's fitting creation (Autodesk.Revit.Creation.Document.New...Fitting, RevitAPI);
// not a host type. A fitting is a FamilyInstance of the fitting that the curve type names, with one connector at
// each joined end, connected to the curve connector there. Elbows, tees and crosses bring the joined curve ends
// to the point where the curves' lines meet; transitions, unions and takeoffs leave them where they are (a
// takeoff's branch end is brought to the main curve's surface).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Builds each fitting as a family instance of the type that the curve's MEPCurveType names.
    /// Its MEPModel is replaced by a MechanicalFitting whose connectors are added one per joined
    /// connector, sized and placed from that connector. Its extent is taken from those connectors'
    /// ends alone. In the host a fitting is a family instance whose connectors and geometry come
    /// from the fitting family itself. So in this stub a fitting's connectors, sizes and bounding
    /// box only follow the joined connectors, never the family's own content.
    /// </summary>
    internal static class MEPFittings
    {
        internal static FamilyInstance Elbow(Document document, Connector c1, Connector c2)
        {
            var at = Meet(c1, c2);
            var fitting = Make(document, PartType.Elbow, "elbow", at, c1, c2);
            var bend = Math.PI - c1.CoordinateSystem.BasisZ.AngleTo(c2.CoordinateSystem.BasisZ);
            foreach (Connector c in fitting.MEPModel.ConnectorManager.All)
            {
                c.Angle = bend;
            }
            return fitting;
        }

        internal static FamilyInstance Tee(Document document, Connector c1, Connector c2, Connector c3)
        {
            return Make(document, PartType.Tee, "tee", Meet(c1, c3), c1, c2, c3);
        }

        internal static FamilyInstance Cross(Document document, Connector c1, Connector c2, Connector c3, Connector c4)
        {
            return Make(document, PartType.Cross, "cross", Meet(c1, c3), c1, c2, c3, c4);
        }

        internal static FamilyInstance Transition(Document document, Connector c1, Connector c2)
        {
            // Two facing ends of one size at one point need no fitting: the host joins them and gives null.
            Check(c1);
            Check(c2);
            var f1 = c1.CoordinateSystem;
            var f2 = c2.CoordinateSystem;
            if (c1.Shape == c2.Shape && f1.Origin.IsAlmostEqualTo(f2.Origin) && (f1.BasisZ + f2.BasisZ).GetLength() < 1e-6
                && (c1.Shape == ConnectorProfileType.Round
                    ? Math.Abs(c1.Radius - c2.Radius) < 1e-9
                    : Math.Abs(c1.Width - c2.Width) < 1e-9 && Math.Abs(c1.Height - c2.Height) < 1e-9))
            {
                c1.ConnectTo(c2);
                return null;
            }
            return Make(document, PartType.Transition, "transition", null, c1, c2);
        }

        internal static FamilyInstance Union(Document document, Connector c1, Connector c2)
        {
            return Make(document, PartType.Union, "union", null, c1, c2);
        }

        internal static FamilyInstance Takeoff(Document document, Connector connector, MEPCurve curve)
        {
            Check(connector);
            if (curve == null || !curve.IsValidObject || curve is InsulationLiningBase || !(curve.LineOf() is Line main))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve cannot take a takeoff.");
            }
            var branch = connector.CoordinateSystem;
            var dir = branch.BasisZ;
            if (main.Direction.CrossProduct(dir).IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Fitting cannot be created between the input connectors because the takeoff is parallel to the curve.");
            }
            // Where the branch's line meets the main line, and the main curve's surface there.
            var onAxis = ClosestOnFirst(main.Origin, main.Direction, branch.Origin, dir);
            var mainFrame = curve.ConnectorManager.All[1].CoordinateSystem;
            var half = curve.ConnectorShape == ConnectorProfileType.Round
                ? curve.Diameter / 2
                : Math.Abs(dir.DotProduct(mainFrame.BasisX)) * curve.Width / 2 + Math.Abs(dir.DotProduct(mainFrame.BasisY)) * curve.Height / 2;
            var surface = onAxis - dir * half;
            if (connector.Owner is MEPCurve && connector.ConnectorType == ConnectorType.End)
            {
                connector.Origin = surface;
            }
            var symbol = SymbolFor(curve, PartType.TapPerpendicular, "takeoff");
            var fitting = Place(document, symbol, surface, connector);
            var model = (MechanicalFitting)fitting.MEPModel;
            var toMain = model.AddConnector(connector.Domain, connector.Shape, MEPModel.Frame(surface, dir, branch.BasisY));
            var toBranch = model.AddConnector(connector.Domain, connector.Shape, MEPModel.Frame(surface, dir.Negate(), branch.BasisY));
            CopySize(connector, toMain);
            CopySize(connector, toBranch);
            var onCurve = new Connector(curve, curve.ConnectorManager.All.Count, ConnectorType.Curve, curve.ConnectorDomain, connector.Shape,
                MEPModel.Frame(surface, dir.Negate(), branch.BasisY));
            CopySize(connector, onCurve);
            curve.ConnectorManager.Add(onCurve);
            toMain.ConnectTo(onCurve);
            toBranch.ConnectTo(connector);
            return WithExtent(fitting);
        }

        /// <summary>The point where the lines of two connectors' curves meet (the middle of their closest points).</summary>
        private static XYZ Meet(Connector a, Connector b)
        {
            Check(a);
            Check(b);
            var fa = a.CoordinateSystem;
            var fb = b.CoordinateSystem;
            if (fa.BasisZ.CrossProduct(fb.BasisZ).IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Fitting cannot be created between the input connectors because they are parallel.");
            }
            var pa = ClosestOnFirst(fa.Origin, fa.BasisZ, fb.Origin, fb.BasisZ);
            var pb = ClosestOnFirst(fb.Origin, fb.BasisZ, fa.Origin, fa.BasisZ);
            return (pa + pb) / 2;
        }

        /// <summary>The point of the first line (point p, direction u) closest to the second line (q, v).</summary>
        private static XYZ ClosestOnFirst(XYZ p, XYZ u, XYZ q, XYZ v)
        {
            var w = p - q;
            var a = u.DotProduct(u);
            var b = u.DotProduct(v);
            var c = v.DotProduct(v);
            var d = u.DotProduct(w);
            var e = v.DotProduct(w);
            var den = a * c - b * b;
            var s = Math.Abs(den) < 1e-12 ? 0 : (b * e - c * d) / den;
            return p + u * s;
        }

        private static void Check(Connector c)
        {
            if (c == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("connector");
            }
            if (!c.IsValidObject)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The connector's element is not in the document.");
            }
        }

        private static FamilyInstance Make(Document document, PartType partType, string kind, XYZ at, params Connector[] joined)
        {
            foreach (var c in joined)
            {
                Check(c);
            }
            if (joined.Select(c => c.Owner.Id).Distinct().Count() != joined.Length)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Fitting cannot be created between the input connectors of one element.");
            }
            var curve = joined.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault();
            if (curve == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Failed to insert " + kind + ": none of the connectors is of an MEP curve.");
            }
            var symbol = SymbolFor(curve, partType, kind);
            // Curve ends are brought to the meeting point; other connectors stay and fix where the fitting goes.
            if (at != null)
            {
                var fixedOne = joined.FirstOrDefault(c => !(c.Owner is MEPCurve) || c.ConnectorType != ConnectorType.End);
                if (fixedOne != null)
                {
                    at = fixedOne.Origin;
                }
                foreach (var c in joined.Where(c => c.Owner is MEPCurve && c.ConnectorType == ConnectorType.End))
                {
                    c.Origin = at;
                }
            }
            var fitting = Place(document, symbol, at ?? joined[0].Origin, joined[0]);
            var model = (MechanicalFitting)fitting.MEPModel;
            foreach (var c in joined)
            {
                var frame = c.CoordinateSystem;
                var mine = model.AddConnector(c.Domain, c.Shape, MEPModel.Frame(frame.Origin, frame.BasisZ.Negate(), frame.BasisY));
                CopySize(c, mine);
                mine.ConnectTo(c);
            }
            return WithExtent(fitting);
        }

        /// <summary>The fitting that the curve's type puts in for a part type.</summary>
        private static FamilySymbol SymbolFor(MEPCurve curve, PartType partType, string kind)
        {
            var type = curve.Document.GetElement(curve.GetTypeId()) as MEPCurveType;
            FamilySymbol symbol = null;
            switch (partType)
            {
                case PartType.Elbow:
                    symbol = type?.Elbow;
                    break;
                case PartType.Tee:
                    symbol = type?.Tee;
                    break;
                case PartType.Cross:
                    symbol = type?.Cross;
                    break;
                case PartType.Transition:
                    symbol = type?.Transition;
                    break;
                case PartType.Union:
                    symbol = type?.Union;
                    break;
                default:
                    symbol = type?.Tap;
                    break;
            }
            if (symbol == null || !symbol.IsValidObject)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Failed to insert " + kind + ": no routing preferences give a fitting for the curve type.");
            }
            return symbol;
        }

        private static FamilyInstance Place(Document document, FamilySymbol symbol, XYZ at, Connector first)
        {
            var level = first.Owner.Document.GetElement(first.Owner.LevelId) as Level;
            var fitting = FamilyInstance.Place(document, at, symbol, null, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            if (fitting.Category == null)
            {
                fitting.Category = document.GetCategory(CategoryOf(first));
            }
            fitting.MEPModel = new MechanicalFitting(fitting);
            var system = (first.Owner as MEPCurve)?.MEPSystem;
            fitting.AddParameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_TYPE_PARAM, StorageType.ElementId,
                system?.GetTypeId() ?? ElementId.InvalidElementId, true);
            return fitting;
        }

        /// <summary>Gives a new fitting the extent of its connectors' ends (it has no geometry of its own).</summary>
        private static FamilyInstance WithExtent(FamilyInstance fitting)
        {
            var points = new List<XYZ>();
            foreach (var c in fitting.MEPModel.ConnectorManager.All)
            {
                var f = c.CoordinateSystem;
                var a = f.BasisX * (c.Shape == ConnectorProfileType.Round ? c.Radius : c.Width / 2);
                var b = f.BasisY * (c.Shape == ConnectorProfileType.Round ? c.Radius : c.Height / 2);
                points.AddRange(new[] { f.Origin - a - b, f.Origin + a - b, f.Origin + a + b, f.Origin - a + b });
            }
            if (points.Count > 0)
            {
                fitting.Extent = new BoundingBoxXYZ
                {
                    Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                    Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
                };
            }
            return fitting;
        }

        private static BuiltInCategory CategoryOf(Connector c)
        {
            switch (c.Domain)
            {
                case Domain.DomainHvac:
                    return BuiltInCategory.OST_DuctFitting;
                case Domain.DomainPiping:
                    return BuiltInCategory.OST_PipeFitting;
                default:
                    return c.Owner is Autodesk.Revit.DB.Electrical.Conduit ? BuiltInCategory.OST_ConduitFitting : BuiltInCategory.OST_CableTrayFitting;
            }
        }

        private static void CopySize(Connector from, Connector to)
        {
            if (from.Shape == ConnectorProfileType.Round)
            {
                to.Radius = from.Radius;
            }
            else
            {
                to.Width = from.Width;
                to.Height = from.Height;
            }
        }
    }
}
