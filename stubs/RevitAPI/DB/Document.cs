// Stand-in for the host's Autodesk.Revit.DB.Document (RevitAPI): an in-memory model that holds its
// elements by id, adds and deletes them, and keeps its transactions' state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();
        private int nextId = 1;
        private string title;
        private bool closed;

        internal Document()
            : this(string.Empty)
        {
        }

        internal Document(string pathName)
        {
            PathName = pathName ?? string.Empty;
            // What every project holds from the start: its information and the default view types.
            var information = new ProjectInfo { Name = "Project Name" };
            AddElement(information);
            information.Category = GetCategory(BuiltInCategory.OST_ProjectInformation);
            AddElement(new ViewFamilyType(ViewFamily.ThreeDimensional) { Name = "3D View" });
            AddElement(new ViewFamilyType(ViewFamily.FloorPlan) { Name = "Floor Plan" });
            AddElement(new ViewFamilyType(ViewFamily.Section) { Name = "Building Section" });
        }

        public string PathName { get; internal set; }

        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(title))
                {
                    return title;
                }
                return string.IsNullOrEmpty(PathName) ? "Project1" : Path.GetFileNameWithoutExtension(PathName);
            }
            internal set { title = value; }
        }

        public bool IsFamilyDocument { get; internal set; }

        public bool IsLinked { get; internal set; }

        public bool IsReadOnly { get; internal set; }

        public bool IsValidObject
        {
            get { return !closed; }
        }

        /// <summary>True while a transaction or sub-transaction of the document is open.</summary>
        public bool IsModifiable
        {
            get { return OpenTransaction != null; }
        }

        public View ActiveView { get; internal set; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; internal set; }

        private Autodesk.Revit.Creation.Document create;
        private Autodesk.Revit.Creation.FamilyItemFactory familyCreate;

        /// <summary>Creates elements in the document.</summary>
        public Autodesk.Revit.Creation.Document Create
        {
            get { return create ?? (create = new Autodesk.Revit.Creation.Document(this)); }
        }

        /// <summary>Creates elements in a family document; null for a project.</summary>
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate
        {
            get { return IsFamilyDocument ? familyCreate ?? (familyCreate = new Autodesk.Revit.Creation.FamilyItemFactory(this)) : null; }
        }

        public ProjectInfo ProjectInformation
        {
            get { return elements.Values.OfType<ProjectInfo>().FirstOrDefault(); }
        }

        /// <summary>The innermost open transaction or sub-transaction.</summary>
        internal TransactionLog OpenTransaction { get; set; }

        /// <summary>The innermost open transaction group.</summary>
        internal TransactionLog OpenGroup { get; set; }

        /// <summary>The open transaction (not sub-transaction) of the document.</summary>
        internal Transaction ActiveTransaction { get; set; }

        /// <summary>The elements of the model, in id order.</summary>
        internal IEnumerable<Element> Elements
        {
            get { return elements.Values; }
        }

        /// <summary>Adds an element to the model, gives it its id and unique id, and returns the id.</summary>
        internal ElementId AddElement(Element element)
        {
            if (element == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(element));
            }
            var id = new ElementId(nextId++);
            element.Id = id;
            element.Document = this;
            if (string.IsNullOrEmpty(element.UniqueId))
            {
                element.UniqueId = Guid.NewGuid().ToString() + "-" + id.IntegerValue.ToString("x8");
            }
            elements[id.IntegerValue] = element;
            OpenTransaction?.RecordAdded(element);
            return id;
        }

        internal bool Contains(Element element)
        {
            return element != null && element.Id != null && elements.TryGetValue(element.Id.IntegerValue, out Element e) && ReferenceEquals(e, element);
        }

        /// <summary>The category of the document for a built-in category; made on first use.</summary>
        internal Category GetCategory(BuiltInCategory builtInCategory)
        {
            if (builtInCategory == BuiltInCategory.INVALID)
            {
                return null;
            }
            if (!categories.TryGetValue(builtInCategory, out Category category))
            {
                string name = builtInCategory.ToString();
                if (name.StartsWith("OST_", StringComparison.Ordinal))
                {
                    name = name.Substring(4);
                }
                category = new Category(new ElementId(builtInCategory), name, builtInCategory == BuiltInCategory.OST_Views
                    || builtInCategory == BuiltInCategory.OST_Viewports || builtInCategory == BuiltInCategory.OST_SectionBox
                    || builtInCategory == BuiltInCategory.OST_Cameras ? CategoryType.Annotation : CategoryType.Model);
                categories[builtInCategory] = category;
            }
            return category;
        }

        /// <summary>The category of the document with the given id, or null.</summary>
        internal Category GetCategory(ElementId categoryId)
        {
            if (categoryId == null || !Enum.IsDefined(typeof(BuiltInCategory), categoryId.IntegerValue))
            {
                return null;
            }
            return GetCategory((BuiltInCategory)categoryId.IntegerValue);
        }

        public Element GetElement(ElementId id)
        {
            if (id == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(id));
            }
            return elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;
        }

        public Element GetElement(string uniqueId)
        {
            if (uniqueId == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(uniqueId));
            }
            return elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        }

        public Element GetElement(Reference reference)
        {
            if (reference == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(reference));
            }
            return GetElement(reference.ElementId);
        }

        /// <summary>Loads a family file (see <see cref="FamilyFile"/>): a family named after the file with all
        /// its types. False when the file is missing or a family of that name is already loaded.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            string name = Path.GetFileNameWithoutExtension(filename ?? string.Empty);
            if (!File.Exists(filename) || FindFamily(name) != null)
            {
                return false;
            }
            FamilyFile file = FamilyFile.Read(filename);
            family = AddFamily(name, file.Category);
            foreach (var type in file.Types)
            {
                AddSymbol(family, type.Key, type.Value);
            }
            return true;
        }

        /// <summary>Loads one type of a family file (the family too when it is not loaded yet). False when
        /// the file is missing, has no such type, or the family already has it.</summary>
        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            symbol = null;
            string familyName = Path.GetFileNameWithoutExtension(filename ?? string.Empty);
            if (!File.Exists(filename) || string.IsNullOrEmpty(name))
            {
                return false;
            }
            FamilyFile file = FamilyFile.Read(filename);
            var type = file.Types.FirstOrDefault(t => t.Key == name);
            if (type.Key == null)
            {
                return false;
            }
            Family family = FindFamily(familyName);
            if (family != null && elements.Values.OfType<FamilySymbol>().Any(s => s.FamilyId == family.Id && s.Name == name))
            {
                return false;
            }
            symbol = AddSymbol(family ?? AddFamily(familyName, file.Category), name, type.Value);
            return true;
        }

        private Family FindFamily(string name)
        {
            return elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == name);
        }

        private Family AddFamily(string name, BuiltInCategory category)
        {
            var family = new Family { Name = name };
            AddElement(family);
            family.Category = GetCategory(category);
            // A family file gives no MEP part type here: the family is a normal one.
            family.AddParameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE, StorageType.Integer, (int)PartType.Normal, true);
            family.AddParameter(BuiltInParameter.PART_TYPE, StorageType.Integer, (int)PartType.Normal, true);
            return family;
        }

        private FamilySymbol AddSymbol(Family family, string name, IEnumerable<Tuple<string, StorageType, object>> parameters)
        {
            var symbol = new FamilySymbol { Name = name, FamilyId = family.Id };
            AddElement(symbol);
            symbol.Category = family.Category;
            foreach (var parameter in parameters)
            {
                symbol.AddParameter(new Parameter(new InternalDefinition(parameter.Item1, ParameterType.Invalid), parameter.Item2, parameter.Item3));
            }
            return symbol;
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (elementId == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementId));
            }
            if (!elements.ContainsKey(elementId.IntegerValue))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            }
            var deleted = new List<ElementId>();
            DeleteWithDependents(elementId, deleted);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds));
            }
            if (elementIds.Any(id => id == null || !elements.ContainsKey(id.IntegerValue)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("One or more of the elements do not exist in the document.");
            }
            var deleted = new List<ElementId>();
            foreach (ElementId id in elementIds.ToList())
            {
                DeleteWithDependents(id, deleted);
            }
            return deleted;
        }

        private void DeleteWithDependents(ElementId id, List<ElementId> deleted)
        {
            if (id == null || !elements.TryGetValue(id.IntegerValue, out Element element))
            {
                return;
            }
            elements.Remove(id.IntegerValue);
            deleted.Add(id);
            OpenTransaction?.RecordDeleted(element);
            foreach (ElementId dependent in element.GetDeletedWith().ToList())
            {
                DeleteWithDependents(dependent, deleted);
            }
            // What the element owns goes with it: a view's own elements, a host's hosted instances, a level's
            // elements and a stacked wall's members.
            foreach (Element other in elements.Values.Where(e => e.OwnerViewId == id || e.LevelId == id
                || (e is FamilyInstance instance && instance.HostId == id) || (e is Wall wall && wall.StackedWallOwnerId == id)).ToList())
            {
                DeleteWithDependents(other.Id, deleted);
            }
            element.OnDeleted();
        }

        /// <summary>Puts an element deleted in a rolled-back transaction back into the model.</summary>
        internal void Restore(Element element)
        {
            elements[element.Id.IntegerValue] = element;
        }

        /// <summary>Takes an element added in a rolled-back transaction out of the model.</summary>
        internal void Remove(ElementId id)
        {
            if (elements.TryGetValue(id.IntegerValue, out Element element))
            {
                elements.Remove(id.IntegerValue);
                element.OnDeleted();
            }
        }

        /// <summary>The first type of the group in the model (the model's default type of a group).</summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId)
        {
            ViewFamily family = defaultTypeId == ElementTypeGroup.ViewType3D ? ViewFamily.ThreeDimensional
                : defaultTypeId == ElementTypeGroup.ViewTypeFloorPlan ? ViewFamily.FloorPlan : ViewFamily.Section;
            return elements.Values.OfType<ViewFamilyType>().FirstOrDefault(t => t.ViewFamily == family)?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>The image exports the document was asked for, in order.</summary>
        internal IList<ImageExportOptions> ImageExports { get; } = new List<ImageExportOptions>();

        /// <summary>Records the request; the stand-in host draws nothing, so no image is written and the
        /// export fails as the host's does when it cannot draw the view.</summary>
        public void ExportImage(ImageExportOptions options)
        {
            if (options == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(options));
            }
            ImageExports.Add(options);
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The host draws no views here; no image was exported.");
        }

        /// <summary>The model has no derived data to bring up to date: every change applies at once.</summary>
        public void Regenerate()
        {
        }

        public void AutoJoinElements()
        {
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has never been saved.");
            }
            if (IsReadOnly || IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document cannot be saved now.");
            }
        }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(filepath));
            }
            if (File.Exists(filepath) && (options == null || !options.OverwriteExistingFile))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file already exists.");
            }
            if (IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has an open transaction.");
            }
            File.WriteAllLines(filepath, new[] { BasicFileInfo.Header + BasicFileInfo.CurrentFormat }
                .Concat(elements.Values.Select(e => e.Id.IntegerValue + "\t" + e.GetType().Name + "\t" + e.Name)));
            PathName = filepath;
            title = null;
        }

        public bool Close(bool saveModified)
        {
            if (IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has an open transaction.");
            }
            if (saveModified && !string.IsNullOrEmpty(PathName))
            {
                Save();
            }
            closed = true;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
