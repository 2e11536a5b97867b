// Stand-in for the host's Autodesk.Revit.DB.Connector (RevitAPI).
// A connector of an MEP curve sits at one end of the curve's line (index 0 = start, 1 = end) and follows the line;
// a connector of a fitting or other family instance keeps its own place. Connections are held both ways.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Connector : APIObject
    {
        private readonly List<Connector> refs = new List<Connector>();
        private readonly MEPCurve curve;
        private readonly int end;
        private XYZ origin;
        private Transform coordinateSystem;
        private double radius;
        private double width;
        private double height;

        // A connector at one end of an MEP curve (end 0 = start, 1 = end).
        internal Connector(MEPCurve owner, int end)
        {
            curve = owner;
            Owner = owner;
            Id = end;
            this.end = end;
            ConnectorType = ConnectorType.End;
            Domain = owner.ConnectorDomain;
        }

        // A connector that keeps its own place: of a family instance (End), or a tap's place on a curve (Curve).
        internal Connector(Element owner, int id, ConnectorType type, Domain domain, ConnectorProfileType shape, Transform coordinateSystem)
        {
            Owner = owner;
            Id = id;
            end = -1;
            ConnectorType = type;
            Domain = domain;
            OwnShape = shape;
            SetCoordinateSystem(coordinateSystem);
        }

        public Element Owner { get; }

        public int Id { get; }

        public ConnectorType ConnectorType { get; }

        public Domain Domain { get; }

        internal ConnectorProfileType OwnShape { get; set; }

        public bool IsValidObject => Owner != null && Owner.IsValidObject;

        public ConnectorProfileType Shape => curve != null ? curve.ConnectorShape : OwnShape;

        public XYZ Origin
        {
            get
            {
                return curve == null ? origin : curve.LineOf().GetEndPoint(end);
            }
            set
            {
                if (curve == null)
                {
                    var old = coordinateSystem;
                    MEPCurve.RecordUndo(Owner, () => SetCoordinateSystem(old));
                    coordinateSystem = new Transform(coordinateSystem);
                    origin = value;
                    coordinateSystem.Origin = value;
                    Owner?.NotifyModified();
                    return;
                }
                curve.MoveEnd(end, value);
            }
        }

        public Transform CoordinateSystem
        {
            get
            {
                if (curve == null)
                {
                    return new Transform(coordinateSystem);
                }
                var line = curve.LineOf();
                var param = end == 0 ? 0.0 : 1.0;
                var tangent = line.ComputeDerivatives(param, true).BasisX.Normalize();
                var z = end == 0 ? tangent.Negate() : tangent;
                // As the host has it, a curve's connector has BasisY pointing away from the section's top
                // (the top of a plain horizontal duct is -BasisY).
                var y = curve.UpOf(tangent).Negate();
                var x = y.CrossProduct(z).Normalize();
                return new Transform(Transform.Identity) { Origin = Origin, BasisX = x, BasisY = y, BasisZ = z };
            }
        }

        internal void SetCoordinateSystem(Transform value)
        {
            coordinateSystem = new Transform(value);
            origin = value.Origin;
        }

        // A connector like this one (place, size, angle), of another element, not connected.
        internal Connector CopyFor(Element owner)
        {
            return new Connector(owner, Id, ConnectorType, Domain, OwnShape, coordinateSystem)
            {
                radius = radius,
                width = width,
                height = height,
                angle = angle
            };
        }

        // Moves and turns a connector that keeps its own place (when its family instance is moved or turned).
        internal void TransformBy(Transform transform)
        {
            if (curve == null)
            {
                var old = coordinateSystem;
                MEPCurve.RecordUndo(Owner, () => SetCoordinateSystem(old));
                SetCoordinateSystem(transform.Multiply(coordinateSystem));
            }
        }

        public double Radius
        {
            get => curve != null ? curve.Diameter / 2 : radius;
            set
            {
                if (curve != null)
                {
                    curve.Diameter = value * 2;
                }
                else
                {
                    var old = radius;
                    MEPCurve.RecordUndo(Owner, () => radius = old);
                    radius = value;
                }
            }
        }

        public double Width
        {
            get => curve != null ? curve.Width : width;
            set
            {
                if (curve != null)
                {
                    curve.Width = value;
                }
                else
                {
                    var old = width;
                    MEPCurve.RecordUndo(Owner, () => width = old);
                    width = value;
                }
            }
        }

        public double Height
        {
            get => curve != null ? curve.Height : height;
            set
            {
                if (curve != null)
                {
                    curve.Height = value;
                }
                else
                {
                    var old = height;
                    MEPCurve.RecordUndo(Owner, () => height = old);
                    height = value;
                }
            }
        }

        private double angle;

        // The angle of a fitting connector (the bend of an elbow, the turn of a branch), in radians; a curve's
        // connector has none.
        public double Angle
        {
            get => angle;
            set
            {
                if (curve != null)
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("Failed to set angle.");
                }
                var old = angle;
                MEPCurve.RecordUndo(Owner, () => angle = old);
                angle = value;
                Owner?.NotifyModified();
            }
        }

        public bool IsConnected => refs.Any(r => r.IsValidObject);

        public ConnectorSet AllRefs => new ConnectorSet(refs.Where(r => r.IsValidObject));

        public bool IsConnectedTo(Connector connector) => connector != null && refs.Contains(connector) && connector.IsValidObject;

        public void ConnectTo(Connector connector)
        {
            if (connector == null || connector == this)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The connector cannot be connected to itself or to nothing.");
            }
            if (connector.Owner != null && Owner != null && connector.Owner.Id == Owner.Id)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Cannot connect two connectors of one element.");
            }
            if (!refs.Contains(connector))
            {
                refs.Add(connector);
                MEPCurve.RecordUndo(Owner, () => refs.Remove(connector));
            }
            if (!connector.refs.Contains(this))
            {
                connector.refs.Add(this);
                MEPCurve.RecordUndo(Owner, () => connector.refs.Remove(this));
            }
        }

        public void DisconnectFrom(Connector connector)
        {
            if (connector == null || !refs.Contains(connector))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connectors are not connected.");
            }
            refs.Remove(connector);
            connector.refs.Remove(this);
            MEPCurve.RecordUndo(Owner, () =>
            {
                refs.Add(connector);
                connector.refs.Add(this);
            });
        }

        // What the family says of its connector (the first is the primary, the second the secondary); a curve's
        // connector has no family and so none.
        public MEPConnectorInfo GetMEPConnectorInfo() => curve != null || ConnectorType == ConnectorType.Curve ? null : new MEPConnectorInfo(Id == 0, Id == 1);
    }
}
