// Stand-in for the host's Autodesk.Revit.DB.View (RevitAPI): a view of the model: its directions, its
// filters and graphic overrides, and the elements it hides (kept as data; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly List<ElementId> filters = new List<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private readonly Dictionary<ElementId, bool> filterVisibility = new Dictionary<ElementId, bool>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        private HashSet<ElementId> isolated;

        internal View()
        {
            ViewTemplateId = ElementId.InvalidElementId;
            DetailLevel = ViewDetailLevel.Coarse;
            DisplayStyle = DisplayStyle.HLR;
            // The stand-in's default crop region (until one is set): 100 feet every way about the view's origin.
            cropBox = new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 100) };
        }

        /// <summary>A view's name is unique among the document's views.</summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (Document != null && value != base.Name && Document.Elements.OfType<View>().Any(v => v != this && v.Name == value))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already used by another view.");
                }
                base.Name = value;
            }
        }

        public ViewType ViewType { get; internal set; }

        public bool IsTemplate { get; internal set; }

        public ElementId ViewTemplateId { get; set; }

        public string Title
        {
            // Title is just the name in this stub, unlike RevitAPI, where the title also carries
            // the view's kind, as with a floor plan's.
            get { return Name; }
        }

        public virtual XYZ ViewDirection
        {
            get { return XYZ.BasisZ; }
        }

        public virtual XYZ UpDirection
        {
            get { return XYZ.BasisY; }
        }

        public virtual XYZ RightDirection
        {
            get { return UpDirection.CrossProduct(ViewDirection); }
        }

        public virtual XYZ Origin
        {
            get { return XYZ.Zero; }
        }

        public SketchPlane SketchPlane { get; set; }

        public Level GenLevel
        {
            get { return Document?.GetElement(LevelId) as Level; }
        }

        public ViewDetailLevel DetailLevel { get; set; }

        public DisplayStyle DisplayStyle { get; set; }

        public bool CropBoxActive { get; set; }

        private BoundingBoxXYZ cropBox;

        /// <summary>The crop region in the view's own coordinates: its transform is the view's frame (origin,
        /// right, up, toward the viewer).</summary>
        public BoundingBoxXYZ CropBox
        {
            get
            {
                Transform frame = Transform.Identity;
                frame.Origin = Origin;
                frame.BasisX = RightDirection;
                frame.BasisY = UpDirection;
                frame.BasisZ = ViewDirection;
                return new BoundingBoxXYZ { Min = cropBox.Min, Max = cropBox.Max, Transform = frame };
            }
            set
            {
                cropBox = new BoundingBoxXYZ { Min = value.Min, Max = value.Max };
                NotifyModified();
            }
        }

        public ICollection<ElementId> GetFilters()
        {
            return filters.ToList();
        }

        public void AddFilter(ElementId filterElementId)
        {
            if (!(Document?.GetElement(filterElementId) is FilterElement))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a filter of the document.");
            }
            if (!filters.Contains(filterElementId))
            {
                filters.Add(filterElementId);
                filterVisibility[filterElementId] = true;
                filterOverrides[filterElementId] = new OverrideGraphicSettings();
                NotifyModified();
            }
        }

        public void RemoveFilter(ElementId filterElementId)
        {
            CheckFilter(filterElementId);
            filters.Remove(filterElementId);
            filterVisibility.Remove(filterElementId);
            filterOverrides.Remove(filterElementId);
            NotifyModified();
        }

        public OverrideGraphicSettings GetFilterOverrides(ElementId filterElementId)
        {
            CheckFilter(filterElementId);
            return new OverrideGraphicSettings(filterOverrides[filterElementId]);
        }

        public void SetFilterOverrides(ElementId filterElementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (!filters.Contains(filterElementId))
            {
                AddFilter(filterElementId);
            }
            filterOverrides[filterElementId] = new OverrideGraphicSettings(overrideGraphicSettings);
            NotifyModified();
        }

        public bool GetFilterVisibility(ElementId filterElementId)
        {
            CheckFilter(filterElementId);
            return filterVisibility[filterElementId];
        }

        public void SetFilterVisibility(ElementId filterElementId, bool visibility)
        {
            if (!filters.Contains(filterElementId))
            {
                AddFilter(filterElementId);
            }
            filterVisibility[filterElementId] = visibility;
            NotifyModified();
        }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
        {
            return elementOverrides.TryGetValue(elementId, out OverrideGraphicSettings settings)
                ? new OverrideGraphicSettings(settings)
                : new OverrideGraphicSettings();
        }

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            elementOverrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);
            NotifyModified();
        }

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds)
        {
            isolated = new HashSet<ElementId>(elementIds ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(elementIds)));
        }

        public bool IsTemporaryHideIsolateActive()
        {
            return isolated != null;
        }

        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            // Only TemporaryHideIsolate is cleared here and any other mode is ignored, unlike
            // RevitAPI, which turns off whichever temporary mode it is given.
            if (mode == TemporaryViewMode.TemporaryHideIsolate)
            {
                isolated = null;
            }
        }

        /// <summary>Whether the element is shown in the view: a model element or one of the view's own, not a
        /// type or a view, and not hidden.</summary>
        internal bool Shows(Element element)
        {
            return element.Document == Document && !(element is ElementType) && !(element is View) && element.Category != null
                && (element.OwnerViewId == ElementId.InvalidElementId || element.OwnerViewId == Id) && !IsElementHidden(element.Id);
        }

        /// <summary>Whether the element is hidden in the view (left out of a temporary isolation).</summary>
        internal bool IsElementHidden(ElementId elementId)
        {
            return isolated != null && !isolated.Contains(elementId);
        }

        private void CheckFilter(ElementId filterElementId)
        {
            if (filterElementId == null || !filters.Contains(filterElementId))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The filter is not applied to the view.");
            }
        }
    }
}
