/*
 * Moves a view's filter overrides between Revit views and documents as models.
 * GetViewOverridesModel reads each parameter filter on a view together with its graphic overrides
 * and visibility. ApplyViewOverridesModel writes such a model back onto a view and imports any
 * filter the target document lacks, matching by name. ImportParameterFilters only copies missing
 * filters into a document. The Has methods look up filters by name, compared ordinally and
 * ignoring case.
 */
using Common;
using Common.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class ViewOverrideUtils
    {

        /// <summary>
        /// Builds one FilterOverrideModel per parameter filter on the view, in the order the filter
        /// elements come back, pairing the filter's model with its converted graphic overrides and
        /// its visibility flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<FilterOverrideModel> GetFilterOverridesModelList(Autodesk.Revit.DB.View view)
        {
            view.AssertNotNull(nameof(view));
            var filtersIds = view.GetFilters();

            // Only ParameterFilterElement filters are read; any other filter element type on the
            // view is skipped.
            var filters = view.Document.GetElements(filtersIds).OfType<Autodesk.Revit.DB.ParameterFilterElement>().ToList();
            if (filters.IsEmpty())
            {
                // Returns an empty list when the view has no filters.
                return new List<FilterOverrideModel>();
            }
            var newItems = new List<FilterOverrideModel>();
            foreach (var filter in filters)
            {
                var model = ParameterFilterElementModel.FromParameterFilterElement(filter);
                // Override settings and visibility belong to this view, so they are read from the
                // view by filter id; the settings are then converted using the view's document.
                var overrideSettings = view.GetFilterOverrides(filter.Id);
                var overrideGraphicSettingsModel = OverrideGraphicSettingsUtils.GetOverrideGraphicSettingsModel(view.Document, overrideSettings);
                var visible = view.GetFilterVisibility(filter.Id);
                var filterOverride = new FilterOverrideModel()
                {
                    ParameterFilterElement = model,
                    OverrideGraphicSettings = overrideGraphicSettingsModel,
                    Visible = visible
                };
                newItems.Add(filterOverride);
            }
            return newItems;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ViewOverridesModel GetViewOverridesModel(Autodesk.Revit.DB.View view)
        {
            view.AssertNotNull(nameof(view));
            var model = new ViewOverridesModel();
            model.FilterOverrides = GetFilterOverridesModelList(view);
            // The source view itself is kept in Tag, so the model carries a reference back to the
            // view it was read from.
            model.Tag = view;
            return model;
        }



        /// <summary>
        /// Searches every parameter filter in the whole document, not just those applied to a view,
        /// and returns true at the first name match. For example, names {"walls"} match a filter
        /// named "Walls". A null or empty name collection fails the assertion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DocumentHasAnyFilter(Autodesk.Revit.DB.Document doc, ICollection<string> filterNames)
        {
            doc.AssertNotNull(nameof(doc));
            filterNames.AssertNotNullOrEmpty(nameof(filterNames));


            var allFilters = FilterUtils.GetAllParameterFilters(doc);

            foreach (var filter in allFilters)
            {
                var foundInView = filterNames.Any(name => name.OrdinalEquals(filter.Name, ignoreCase: true));
                if (foundInView)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ViewHasAnyFilter(Autodesk.Revit.DB.View view, ICollection<string> filterNames)
        {
            view.AssertNotNull(nameof(view));
     
            var filtersIds = view.GetFilters();
            // Unlike GetFilterOverridesModelList, this compares every filter element on the view
            // by name, not only ParameterFilterElement ones.
            var filters = view.Document.GetElements(filtersIds);

            foreach (var filter in filters)
            {
                var foundInView = filterNames.Any(name => name.OrdinalEquals(filter.Name, ignoreCase: true));
                if (foundInView)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ViewHasFilter(Autodesk.Revit.DB.View view, string filterName)
        {
            view.AssertNotNull(nameof(view));

            var filtersIds = view.GetFilters();
            var filters = view.Document.GetElements(filtersIds);
            // Returns false when the view has no filters.
            return filters.Any(element => element.Name.OrdinalEquals(filterName, ignoreCase: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportParameterFilters(Autodesk.Revit.DB.Document doc, ViewOverridesModel model)
        {
            doc.AssertNotNull(nameof(doc));
            model.AssertNotNull(nameof(model));

            // Throws if FilterOverrides is null.
            foreach (var item in model.FilterOverrides)
            {
                // Filters are matched by name only, so an existing document filter of the same
                // name is kept as it is, even if its rules differ from the model.
                var filterName = item.ParameterFilterElement.Name;
                var viewFilter = FilterUtils.GetParameterFilter(doc, filterName);
                if (viewFilter != null)
                {
                    // Tag set to true marks items whose filter already existed; items that get
                    // imported leave Tag unchanged.
                    item.Tag = true;
                    continue;
                }
                else
                {
                    viewFilter = FilterUtils.ImportParameterFilter(doc, item.ParameterFilterElement);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyViewOverridesModel(Autodesk.Revit.DB.View view, ViewOverridesModel model, bool overwrite)
        {
            view.AssertNotNull(nameof(view));
            model.AssertNotNull(nameof(model));
            ApplyFilterOverrideModels(view, model.FilterOverrides, overwrite);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyFilterOverrideModels(Autodesk.Revit.DB.View view, ICollection<FilterOverrideModel> models, bool overwrite)
        {
            view.AssertNotNull(nameof(view));
            models.AssertNotNull(nameof(models));
            var doc = view.Document;
            foreach (var item in models)
            {
                var filterName = item.ParameterFilterElement.Name;
                var viewFilter = FilterUtils.GetParameterFilter(doc, filterName);
                // With overwrite false, a filter already on the view keeps its current overrides
                // and visibility. With overwrite true, it is removed first and then reapplied from
                // the model.
                if (ViewHasFilter(view, filterName))
                {
                    if (!overwrite)
                    {
                        continue;
                    }
                    view.RemoveFilter(viewFilter.Id);
                }
                // The filter is imported from the model only when the document has no filter with
                // that name.
                if (viewFilter == null)
                {
                    viewFilter = FilterUtils.ImportParameterFilter(doc, item.ParameterFilterElement);
                }

                // Overrides and visibility are written using the id of the document filter found
                // or imported above.
                var overrideGraphicSettings = item.OverrideGraphicSettings.ToOverrideGraphicSettings(doc);
                view.SetFilterOverrides(viewFilter.Id, overrideGraphicSettings);
                view.SetFilterVisibility(viewFilter.Id, item.Visible);
            }
        }
    }
}
