// Stand-in for the host's Autodesk.Revit.DB.MEPModel (RevitAPI): the MEP part of a family instance (a fitting,
// accessory, terminal or equipment) and its connectors.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class MEPModel : APIObject
    {
        internal MEPModel(FamilyInstance owner)
        {
            Owner = owner;
            ConnectorManager = new ConnectorManager(owner, new List<Connector>());
        }

        public ConnectorManager ConnectorManager { get; }

        internal FamilyInstance Owner { get; }

        /// <summary>Adds a connector to the instance at a place (its BasisZ points out of the instance).</summary>
        internal Connector AddConnector(Domain domain, ConnectorProfileType shape, Transform coordinateSystem)
        {
            var c = new Connector(Owner, ConnectorManager.All.Count, ConnectorType.End, domain, shape, coordinateSystem);
            ConnectorManager.Add(c);
            return c;
        }

        /// <summary>The MEP part of a copy of the instance: the same kind, with connectors where the original's are.</summary>
        internal MEPModel CopyFor(FamilyInstance copy)
        {
            var model = this is MechanicalFitting ? new MechanicalFitting(copy) : new MEPModel(copy);
            foreach (var c in ConnectorManager.All)
            {
                model.ConnectorManager.Add(c.CopyFor(copy));
            }
            return model;
        }

        /// <summary>Moves or turns the connectors with their instance.</summary>
        internal void TransformBy(Transform transform)
        {
            foreach (var c in ConnectorManager.All)
            {
                c.TransformBy(transform);
            }
        }

        /// <summary>The MEP part of a new instance, by its category and its family's part type, with the
        /// connectors that such a part has (placed at the instance's origin, along its axes); null for an
        /// instance that is not an MEP part.</summary>
        internal static MEPModel For(FamilyInstance instance)
        {
            var category = instance.Category == null ? BuiltInCategory.INVALID : (BuiltInCategory)instance.Category.Id.IntegerValue;
            Domain domain;
            switch (category)
            {
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_DuctAccessory:
                case BuiltInCategory.OST_DuctTerminal:
                case BuiltInCategory.OST_MechanicalEquipment:
                    domain = Domain.DomainHvac;
                    break;
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_PipeAccessory:
                case BuiltInCategory.OST_PlumbingFixtures:
                case BuiltInCategory.OST_Sprinklers:
                    domain = Domain.DomainPiping;
                    break;
                case BuiltInCategory.OST_CableTrayFitting:
                case BuiltInCategory.OST_ConduitFitting:
                    domain = Domain.DomainCableTrayConduit;
                    break;
                default:
                    return null;
            }
            var isFitting = category == BuiltInCategory.OST_DuctFitting || category == BuiltInCategory.OST_PipeFitting
                || category == BuiltInCategory.OST_CableTrayFitting || category == BuiltInCategory.OST_ConduitFitting;
            var model = isFitting ? new MechanicalFitting(instance) : new MEPModel(instance);
            var shape = domain == Domain.DomainPiping || category == BuiltInCategory.OST_ConduitFitting
                ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular;
            var t = instance.GetTransform();
            // The directions that the part's connectors face, in the instance's own axes.
            var faces = new List<XYZ>();
            switch (isFitting ? MechanicalFitting.PartTypeOf(instance) : PartType.Undefined)
            {
                case PartType.Elbow:
                    faces.Add(-XYZ.BasisX);
                    faces.Add(XYZ.BasisY);
                    break;
                case PartType.Tee:
                    faces.Add(-XYZ.BasisX);
                    faces.Add(XYZ.BasisX);
                    faces.Add(XYZ.BasisY);
                    break;
                case PartType.Cross:
                    faces.Add(-XYZ.BasisX);
                    faces.Add(XYZ.BasisX);
                    faces.Add(XYZ.BasisY);
                    faces.Add(-XYZ.BasisY);
                    break;
                case PartType.Cap:
                    faces.Add(-XYZ.BasisX);
                    break;
                case PartType.TapPerpendicular:
                case PartType.TapAdjustable:
                case PartType.SpudPerpendicular:
                case PartType.SpudAdjustable:
                    faces.Add(-XYZ.BasisY);
                    faces.Add(XYZ.BasisY);
                    break;
                default:
                    if (category == BuiltInCategory.OST_DuctTerminal || category == BuiltInCategory.OST_PlumbingFixtures
                        || category == BuiltInCategory.OST_Sprinklers || category == BuiltInCategory.OST_MechanicalEquipment)
                    {
                        faces.Add(-XYZ.BasisZ);
                    }
                    else
                    {
                        faces.Add(-XYZ.BasisX);
                        faces.Add(XYZ.BasisX);
                    }
                    break;
            }
            foreach (var face in faces)
            {
                model.AddConnector(domain, shape, Frame(t.Origin, t.OfVector(face)));
            }
            return model;
        }

        /// <summary>A connector's coordinate system at a point, facing a direction.</summary>
        internal static Transform Frame(XYZ origin, XYZ basisZ, XYZ basisY = null)
        {
            var z = basisZ.Normalize();
            var y = basisY ?? (System.Math.Abs(z.Z) > 1 - 1e-9 ? XYZ.BasisY : XYZ.BasisZ);
            y = (y - z * y.DotProduct(z)).Normalize();
            var x = y.CrossProduct(z).Normalize();
            var frame = new Transform(Transform.Identity);
            frame.Origin = origin;
            frame.BasisX = x;
            frame.BasisY = y;
            frame.BasisZ = z;
            return frame;
        }
    }
}
