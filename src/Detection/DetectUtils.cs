/*
 * Gathers and filters Revit elements for detection and prepares rule records.
 * FilterByKindIncludingStackedWall narrows a collector by the kind's categories and optional
 * element filter. It wraps each hit with its link instance, drops curtain walls, and replaces
 * stacked walls by their member walls. GetElementsByKindFromList repeats the kind test on a list
 * that is already wrapped. CreateGranuleRecords refills a caller-owned list from a rule, after
 * which CheckAndSetOverlaping marks every record that overlaps another. GetColliderType maps MEP
 * curves and insulation to a section shape without building any geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Collections;
using RevitCommon;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Detection
{
    static class DetectUtils
    {
        public static ICollection<ElemWrap> FilterByKindIncludingStackedWall(FilteredElementCollector collector,
            IKind kind, LinkInstanceWrap linkInstance)
        {
            ISet<ElemWrap> result;
            IList<Wall> stackedWallHosts = new List<Wall>();

            // A kind that is neither a CategoryKind nor a FilterKind leaves the collector
            // unnarrowed, so every element the collector already passes is wrapped.
            switch (kind)
            {

                case CategoryKind categoryKind:
                {
                    // ExtendCategory turns the one category into a set, which is then applied as a
                    // single category filter on the collector.
                    var categories = CategoryUtil.ExtendCategory(categoryKind.Category);
                    collector = collector.OfCategories(categories);
                    break;
                }

                case FilterKind filterKind:
                {
                    var categories = CategoryUtil.ExtendCategories(filterKind.FilterModel.BuiltInCategoryList);
                    collector = collector.OfCategories(categories);
                    
                    var filter = filterKind.FilterModel?.FilterModel?.ElementFilter;
                    if (filter != null)
                    {
                        // The element filter is applied after the category filter, so an element
                        // must pass both.
                        collector = collector.WherePasses(filter);
                    }

                    break;
                }
            }

            // The Where lambda fills stackedWallHosts as a side effect and only runs while
            // ToHashSet enumerates. The host list is therefore complete only after this statement,
            // which is why the member loop comes below it.
            result = collector.Select(elem => ElemWrap.Create(elem, linkInstance)).Where(elem =>
            {
                if (elem.Elem is Wall wall)
                {
                    // A stacked wall is kept out of the result and remembered, so that its member
                    // walls can stand in for it.
                    if (elem.BuiltInCategory == BuiltInCategory.OST_StackedWalls)
                    {
                        stackedWallHosts.Add(wall);
                        return false;
                    }

                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        return false;
                    }
                }

                return true;
            }).ToHashSet();

            // Members are wrapped with the same link instance as their hosts. Adding to the set
            // merges any member already present, as far as ElemWrap equality makes them equal.
            foreach (Wall stackedWall in stackedWallHosts)
            {
                IList<Wall> members = stackedWall.GetStackedWallMembers();
                foreach (Wall member in members)
                {
                    result.Add(ElemWrap.Create(member, linkInstance));
                }
            }

            return result;
        }

        public static void CheckAndSetOverlaping(IList<IRuleRecord> granuleRecords)
        {
            granuleRecords.AssertNotNull(nameof(granuleRecords));

            int length = granuleRecords.Count;

            // All flags are reset first, so a record that overlapped in an earlier call but does
            // not now ends as false.
            granuleRecords.ForEach(record => record.IsOverlapping = false);

            // Each unordered pair is tested once, with i < j, calling only
            // record1.Overlaps(record2). With three records where only the first and third
            // overlap, those two become true and the second stays false. With zero or one record
            // the loops do nothing.
            for (int i = 0; i < length - 1; i++)
            {
                IRuleRecord record1 = granuleRecords[i];

                for (int j = i + 1; j < length; j++)
                {
                    IRuleRecord record2 = granuleRecords[j];

                    bool overlaps = record1.Overlaps(record2);

                    if (overlaps)
                    {
                        record1.IsOverlapping = true;
                        record2.IsOverlapping = true;
                    }
                }
            }
        }

        public static void CreateGranuleRecords(IRule rule, IList<IRuleRecord> granuleRecords)
        {
            rule.AssertNotNull(nameof(rule));
            granuleRecords.AssertNotNull(nameof(granuleRecords));

            // The list is cleared before filling, so it ends holding exactly the rule's granule
            // records, in the order the rule returns them.
            granuleRecords.Clear();
            
            IList<IRuleRecord> records = rule.GetGranuleRecords();

            granuleRecords.AddRange(records);
        }

        public static IList<ElemWrap> GetElementsByKindFromList(IKind kind, ICollection<ElemWrap> elements)
        {
            kind.AssertNotNull(nameof(kind));
            elements.AssertNotNull(nameof(elements));

            IList<ElemWrap> result = new List<ElemWrap>();

            foreach (ElemWrap elemWrap in elements)
            {
                // The order of the input collection is kept in the result.
                if (kind.IsMatch(elemWrap))
                {
                    result.Add(elemWrap);
                }
            }

            return result;
        }

        public static void HandleOpeningData(IResultRecord resultRecord, IDetectOne detectOne)
        {
            // Both arguments are cast with as, and the detect-one object's opening data is
            // assigned onto the result record.
            var openingRecord = resultRecord as OpeningResultRecord;
            var oneOpening = detectOne as DetectOneOpening;

            openingRecord.OpeningData = oneOpening.OpeningData;
        }

        public static ColliderType GetColliderType(this Element elem)
        {
            switch (elem)
            {
                case Duct duct:
                {
                    DuctShape ductShape = duct.GetSectionShape();
                    Line line = duct.GetLine();
                    switch (ductShape)
                    {
                        case DuctShape.Rectangular:
                            return ColliderType.Rectangular;
                        case DuctShape.Round:
                            return ColliderType.Round;
                        case DuctShape.Oval:
                            return ColliderType.Oval;
                    }

                    break;
                }

                case Pipe _:
                    return ColliderType.Round;

                case CableTray _:
                    return ColliderType.Rectangular;

                case Conduit _:
                    return ColliderType.Round;

                // Duct insulation takes the shape of the duct it wraps, which is looked up through
                // its host id.
                case DuctInsulation ductInsulation:
                {
                    Element hostElem = ductInsulation.Document.GetElement(ductInsulation.HostElementId);
                    return GetColliderType(hostElem);
                }
                // Pipe insulation is reported as round without looking at its host.
                case PipeInsulation _:
                    return ColliderType.Round;
            }
            // Other elements, and a duct whose shape matches none of the three cases, fall through
            // to None.
            return ColliderType.None;
        }
    }
}
