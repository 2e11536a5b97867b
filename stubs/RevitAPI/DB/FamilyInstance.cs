// Stand-in for the host's Autodesk.Revit.DB.FamilyInstance (RevitAPI): a placed family symbol, with its
// placement (origin and axes), host and level.
using System;
using System.Linq;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        private Transform placement = Transform.Identity;

        internal FamilyInstance()
        {
        }

        public FamilySymbol Symbol
        {
            get { return Document?.GetElement(TypeId) as FamilySymbol; }
            set
            {
                if (value == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
                }
                ChangeTypeId(value.Id);
                NotifyModified();
            }
        }

        public Element Host
        {
            get { return HostId == ElementId.InvalidElementId ? null : Document?.GetElement(HostId); }
        }

        internal ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public XYZ FacingOrientation
        {
            get { return placement.BasisY; }
        }

        public Autodesk.Revit.DB.Structure.StructuralType StructuralType { get; internal set; }

        private MEPModel mepModel;
        private bool mepModelMade;

        /// <summary>The MEP part of the instance (its connectors), or null when it is not an MEP part.</summary>
        public MEPModel MEPModel
        {
            get
            {
                if (!mepModelMade && Document != null)
                {
                    mepModel = MEPModel.For(this);
                    mepModelMade = true;
                }
                return mepModel;
            }
            internal set
            {
                mepModel = value;
                mepModelMade = true;
            }
        }

        public override Transform GetTransform()
        {
            return new Transform(placement);
        }

        /// <summary>Places a new instance of a symbol in the document at a point, with an optional host and level.</summary>
        internal static FamilyInstance Place(Document document, XYZ location, FamilySymbol symbol, Element host, Level level,
            Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            // No active-symbol check here: an inactive symbol is placed, unlike Revit's
            // NewFamilyInstance, which throws.
            if (symbol == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(symbol));
            }
            var instance = new FamilyInstance
            {
                TypeId = symbol.Id,
                HostId = host?.Id ?? ElementId.InvalidElementId,
                LevelId = level?.Id ?? ElementId.InvalidElementId,
                StructuralType = structuralType,
            };
            instance.placement = Transform.CreateTranslation(location ?? XYZ.Zero);
            instance.Location = new LocationPoint(location ?? XYZ.Zero);
            instance.Name = symbol.Name;
            document.AddElement(instance);
            instance.Category = symbol.Category ?? symbol.Family?.Category;
            instance.AddInstanceParameters();
            // The family's own parameters, read from its file, are given to each instance with the type's values.
            foreach (Parameter parameter in symbol.ParameterList.ToList())
            {
                if (parameter.Definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.INVALID)
                {
                    Parameter own = parameter.CopyStored();
                    if (own != null)
                    {
                        instance.AddParameter(own);
                    }
                }
            }
            return instance;
        }

        private void AddInstanceParameters()
        {
            AddParameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, StorageType.ElementId, () => LevelId, v =>
            {
                LevelId = (ElementId)v;
                NotifyModified();
            });
            AddParameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM, StorageType.Double, () => placement.Origin.Z - LevelElevation(),
                v => ApplyTransform(Transform.CreateTranslation(new XYZ(0, 0, (double)v - (placement.Origin.Z - LevelElevation())))));
        }

        internal override void OnDuplicated(Element original)
        {
            base.OnDuplicated(original);
            AddInstanceParameters();
            mepModel = (original as FamilyInstance)?.mepModel?.CopyFor(this);
        }

        internal override void OnCopiedWith(Element original, IDictionary<ElementId, Element> copies)
        {
            base.OnCopiedWith(original, copies);
            ConnectorManager.CopyConnections(original, copies);
        }

        private double LevelElevation()
        {
            return (Document?.GetElement(LevelId) as Level)?.Elevation ?? 0.0;
        }

        internal override void ApplyTransform(Transform transform)
        {
            placement = transform.Multiply(placement);
            mepModel?.TransformBy(transform);
            base.ApplyTransform(transform);
        }

        internal override BoundingBoxXYZ GetBoundingBox()
        {
            BoundingBoxXYZ local = Symbol?.LocalBox;
            return local == null ? base.GetBoundingBox() : BoxOf(local, placement);
        }
    }
}
