// Stand-in for the host's Autodesk.Revit.DB.Element (RevitAPI): an element of the in-memory Document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private List<Parameter> parameters = new List<Parameter>();
        private string name = string.Empty;

        internal Element()
        {
            Id = ElementId.InvalidElementId;
            UniqueId = string.Empty;
            LevelId = ElementId.InvalidElementId;
            OwnerViewId = ElementId.InvalidElementId;
            GroupId = ElementId.InvalidElementId;
            TypeId = ElementId.InvalidElementId;
        }

        public ElementId Id { get; internal set; }

        public Document Document { get; internal set; }

        public string UniqueId { get; internal set; }

        public virtual string Name
        {
            get { return name; }
            set { name = value ?? string.Empty; }
        }

        public Category Category { get; internal set; }

        private Location location;

        public virtual Location Location
        {
            get { return location; }
            internal set
            {
                location = value;
                if (location != null)
                {
                    location.Owner = this;
                }
            }
        }

        public ElementId LevelId { get; internal set; }

        /// <summary>The view that owns the element when it is view specific, else the invalid id.</summary>
        internal ElementId OwnerViewId { get; set; }

        /// <summary>The group that the element is a member of, else the invalid id.</summary>
        internal ElementId GroupId { get; set; }

        public bool Pinned { get; set; }

        public bool ViewSpecific
        {
            get { return OwnerViewId != ElementId.InvalidElementId; }
        }

        public bool IsValidObject
        {
            get { return Document != null && Document.Contains(this); }
        }

        /// <summary>The id of the element's type (ElementType), held by the model.</summary>
        internal ElementId TypeId { get; set; }

        public ElementId GetTypeId()
        {
            return TypeId;
        }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId ?? ElementId.InvalidElementId;
            return Id;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);
        }

        public Parameter get_Parameter(Guid guid)
        {
            return parameters.FirstOrDefault(p => p.Definition is ExternalDefinition d && d.GUID == guid);
        }

        public Parameter get_Parameter(Definition definition)
        {
            if (definition == null)
            {
                return null;
            }
            return parameters.FirstOrDefault(p => ReferenceEquals(p.Definition, definition))
                ?? parameters.FirstOrDefault(p => p.Definition.Name == definition.Name && p.Definition.GetType() == definition.GetType());
        }

        public IList<Parameter> GetParameters(string name)
        {
            return parameters.Where(p => p.Definition.Name == name).ToList();
        }

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            return GetBoundingBox();
        }

        /// <summary>The element's extent in model coordinates, or null when it has none.</summary>
        internal virtual BoundingBoxXYZ GetBoundingBox()
        {
            if (Extent != null)
            {
                return new BoundingBoxXYZ { Min = Extent.Min, Max = Extent.Max };
            }
            return Shape?.GetBoundingBox();
        }

        /// <summary>The solid that the model gives an element of a shape of its own (slabs, ...), in model
        /// coordinates; moved with the element.</summary>
        internal Solid Shape { get; set; }

        /// <summary>The element's geometry: its solids (null when it has none), their faces referring to the
        /// element when references are asked for.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (options == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(options));
            }
            IList<Solid> solids = GetCutSolids();
            if (solids.Count == 0)
            {
                return null;
            }
            if (options.ComputeReferences)
            {
                foreach (Face face in solids.SelectMany(s => s.FaceList))
                {
                    face.Reference = new Reference(Id, ElementReferenceType.REFERENCE_TYPE_SURFACE, face);
                }
            }
            return new GeometryElement(solids);
        }

        /// <summary>The ids of the family instances whose voids cut this element.</summary>
        internal IList<ElementId> CuttingVoidIds { get; private set; } = new List<ElementId>();

        /// <summary>The element's solids less the solids of the instances that cut it.</summary>
        internal IList<Solid> GetCutSolids()
        {
            IList<Solid> solids = GetSolids();
            if (CuttingVoidIds.Count == 0 || Document == null)
            {
                return solids;
            }
            List<Solid> cutters = CuttingVoidIds.Select(id => Document.GetElement(id)).Where(e => e != null)
                .SelectMany(e => e.GetSolids()).ToList();
            return solids.Select(s => cutters.Aggregate(s, (acc, c) => BooleanOperationsUtils.ExecuteBooleanOperation(acc, c, BooleanOperationsType.Difference)))
                .ToList();
        }

        /// <summary>The element's solids in model coordinates: by default the box of its extent. Classes with a
        /// shape of their own (curves with a section, instances of a symbol) give theirs.</summary>
        internal virtual IList<Solid> GetSolids()
        {
            if (Shape != null)
            {
                return new List<Solid> { Shape };
            }
            BoundingBoxXYZ box = GetBoundingBox();
            Solid solid = box == null ? null : BoxSolid(box.Min, box.Max);
            return solid == null ? new List<Solid>() : new List<Solid> { solid };
        }

        /// <summary>The solid of an axis-aligned box; none when the box has no volume.</summary>
        internal static Solid BoxSolid(XYZ min, XYZ max)
        {
            if (max.X - min.X < 1e-9 || max.Y - min.Y < 1e-9 || max.Z - min.Z < 1e-9)
            {
                return null;
            }
            var p0 = new XYZ(min.X, min.Y, min.Z);
            var p1 = new XYZ(max.X, min.Y, min.Z);
            var p2 = new XYZ(max.X, max.Y, min.Z);
            var p3 = new XYZ(min.X, max.Y, min.Z);
            CurveLoop loop = CurveLoop.Create(new List<Curve> { Line.CreateBound(p0, p1), Line.CreateBound(p1, p2), Line.CreateBound(p2, p3), Line.CreateBound(p3, p0) });
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, max.Z - min.Z);
        }

        /// <summary>The extent that the model gives an element without geometry of its own (set on creation).</summary>
        internal BoundingBoxXYZ Extent { get; set; }

        /// <summary>The axis-aligned box around a box that a transform moves.</summary>
        internal static BoundingBoxXYZ BoxOf(BoundingBoxXYZ local, Transform transform)
        {
            double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
            double[] max = { double.MinValue, double.MinValue, double.MinValue };
            for (int i = 0; i < 8; i++)
            {
                var corner = new XYZ((i & 1) == 0 ? local.Min.X : local.Max.X, (i & 2) == 0 ? local.Min.Y : local.Max.Y,
                    (i & 4) == 0 ? local.Min.Z : local.Max.Z);
                XYZ p = transform.OfPoint(corner);
                for (int k = 0; k < 3; k++)
                {
                    min[k] = Math.Min(min[k], p[k]);
                    max[k] = Math.Max(max[k], p[k]);
                }
            }
            return new BoundingBoxXYZ { Min = new XYZ(min[0], min[1], min[2]), Max = new XYZ(max[0], max[1], max[2]) };
        }

        /// <summary>The geometry object that a reference to this element points at.</summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            if (reference == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(reference));
            }
            if (reference.ElementId != Id)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The reference does not point at this element.");
            }
            return reference.Target;
        }

        /// <summary>Structural framing and columns have an analytical model: their location line.</summary>
        public bool CanHaveAnalyticalModel()
        {
            int category = Category?.Id.IntegerValue ?? 0;
            return category == (int)BuiltInCategory.OST_StructuralFraming || category == (int)BuiltInCategory.OST_StructuralColumns;
        }

        public Autodesk.Revit.DB.Structure.AnalyticalModel GetAnalyticalModel()
        {
            Curve curve = (Location as LocationCurve)?.Curve;
            return CanHaveAnalyticalModel() && curve != null ? new Autodesk.Revit.DB.Structure.AnalyticalModel(this, curve) : null;
        }

        public bool IsHidden(View view)
        {
            return view != null && view.IsElementHidden(Id);
        }

        public virtual bool IsExternalFileReference()
        {
            return false;
        }

        public virtual ExternalFileReference GetExternalFileReference()
        {
            return null;
        }

        /// <summary>The parameters that the element holds.</summary>
        internal IList<Parameter> ParameterList
        {
            get { return parameters; }
        }

        /// <summary>Adds a parameter to the element, replacing one of the same definition.</summary>
        internal Parameter AddParameter(Parameter parameter)
        {
            parameters.RemoveAll(p => p.Definition.Equals(parameter.Definition));
            parameter.Element = this;
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Adds a built-in parameter that holds its own value.</summary>
        internal Parameter AddParameter(BuiltInParameter parameterId, StorageType storageType, object value, bool isReadOnly = false)
        {
            return AddParameter(new Parameter(new InternalDefinition(parameterId), storageType, value, isReadOnly));
        }

        /// <summary>Adds a built-in parameter whose value is read from and written to the element itself.</summary>
        internal Parameter AddParameter(BuiltInParameter parameterId, StorageType storageType, Func<object> getter, Action<object> setter)
        {
            return AddParameter(new Parameter(new InternalDefinition(parameterId), storageType, getter, setter));
        }

        /// <summary>The elements that go with this one when it is deleted (hosted or dependent elements).</summary>
        internal virtual IEnumerable<ElementId> GetDeletedWith()
        {
            return Enumerable.Empty<ElementId>();
        }

        /// <summary>Records in the open transaction that the element changed (for updaters).</summary>
        internal void NotifyModified()
        {
            if (Document != null && Document.Contains(this))
            {
                Document.OpenTransaction?.RecordModified(Id);
            }
        }

        public static ChangeType GetChangeTypeAny()
        {
            return new ChangeType(ChangeType.Kind.Any);
        }

        public static ChangeType GetChangeTypeElementDeletion()
        {
            return new ChangeType(ChangeType.Kind.ElementDeletion);
        }

        /// <summary>Moves or turns the element by a transform (its location and what it holds; classes that
        /// hold more geometry add theirs).</summary>
        internal virtual void ApplyTransform(Transform transform)
        {
            Location?.TransformBy(transform);
            if (Extent != null)
            {
                Extent = BoxOf(Extent, transform);
            }
            if (Shape != null)
            {
                Shape = SolidUtils.CreateTransformed(Shape, transform);
            }
            NotifyModified();
        }

        /// <summary>The extensible storage entities the element keeps, one copy per schema (by schema GUID).</summary>
        private readonly Dictionary<Guid, ExtensibleStorage.Entity> entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            if (schema == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
            }
            return entities.TryGetValue(schema.GUID, out ExtensibleStorage.Entity entity) ? entity.Copy() : new ExtensibleStorage.Entity();
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (entity == null || !entity.IsValid())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            }
            entities[entity.Schema.GUID] = entity.Copy();
            NotifyModified();
        }

        public bool DeleteEntity(ExtensibleStorage.Schema schema)
        {
            if (schema == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
            }
            var deleted = entities.Remove(schema.GUID);
            if (deleted)
            {
                NotifyModified();
            }
            return deleted;
        }

        public IList<Guid> GetEntitySchemaGuids()
        {
            return entities.Keys.ToList();
        }

        /// <summary>A copy of the element, not yet in a document: its state and the parameters that hold their
        /// own values. Classes whose parameters read the element, or that hold more state, add theirs in
        /// <see cref="OnDuplicated"/>.</summary>
        internal virtual Element Duplicate()
        {
            var copy = (Element)MemberwiseClone();
            // The copy gets collections of its own (lists, sets and maps that its class holds).
            for (Type type = GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value != null && value.GetType().IsGenericType && (value is IList || value is IDictionary
                        || value.GetType().GetGenericTypeDefinition() == typeof(HashSet<>)))
                    {
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
            copy.Id = ElementId.InvalidElementId;
            copy.UniqueId = string.Empty;
            copy.Document = null;
            copy.parameters = new List<Parameter>();
            copy.CuttingVoidIds = new List<ElementId>();
            foreach (Parameter parameter in parameters)
            {
                Parameter own = parameter.CopyStored();
                if (own != null)
                {
                    copy.AddParameter(own);
                }
            }
            copy.location = null;
            copy.Location = location?.Copy();
            return copy;
        }

        /// <summary>Called on a copy once it is in the document, with the element it was copied from.</summary>
        internal virtual void OnDuplicated(Element original)
        {
        }

        /// <summary>Called on each copy of a group copied together, with the copies by the originals' ids, so
        /// that the copies can keep the links between the originals.</summary>
        internal virtual void OnCopiedWith(Element original, IDictionary<ElementId, Element> copies)
        {
        }

        /// <summary>Called by the document when the element leaves the model.</summary>
        internal virtual void OnDeleted()
        {
        }

        public void Dispose()
        {
        }
    }
}
