using Common;
using Common.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MoreEnumerable = Common.Collections.EnumerableExt;

namespace RevitCommon
{
    public static class ElemSolidUtils
    {
        // By default, we always use fine solids.
        private readonly static Options _defaultOptions;

        static ElemSolidUtils()
        {
            // This is shared by every call. Fine detail without invisible objects or references
            // keeps the solids consistent and cheaper to compute.
            _defaultOptions = new Options()
            {
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = false,
                ComputeReferences = false
            };
        }

        public static Options DefaultOptions
        {
            get { return _defaultOptions; }
        }

        /// <summary>
        /// Get GeometrySource from element.
        /// </summary>
        /// <param name="elem">Element.</param>
        /// <returns>
        /// Null if element is null or element has no geometry or element
        /// has mixed source. Otherwise geometry source of element.
        /// </returns>
        public static GeometrySource GetGeometrySource(Element elem)
        {
            // The element is checked before the try block, so a null element still throws instead
            // of returning None.
            elem.AssertNotNull("elem");
            try
            {
                // Retrieve one valid geometry element from element.
                var geoElem = elem.get_Geometry(DefaultOptions);
                if (geoElem != null)
                {
                    return geoElem.GetGeometrySource();
                }
                else
                {
                    return GeometrySource.None;
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtils.Diagnostic(ex);
                return GeometrySource.None;
            }
        }

        /// <summary>
        /// Get all solids from element.
        /// </summary>
        /// <param name="elem">
        /// Element that you want to retrieve solids from.
        /// Null is prohibited.
        /// </param>
        /// <returns>
        /// Null if element has no geometry or element has mixed source.
        /// Otherwise all solids from element.
        /// </returns>
        public static IList<Solid> GetSolids(Element elem,
            out GeometrySource geoSource)
        {
            // Check PRE CONDITIONS.
            elem.AssertNotNullAndValid("elem");

            // Init.
            geoSource = GeometrySource.None;
            IList<Solid> solids = null;

            IList<Wall> memberWalls;
            GeometryElement geoElem;
            // A stacked wall has no solids of its own to read here, so its member walls are
            // gathered recursively instead.
            if (elem is Wall wall &&
                wall.GetBuiltInCategory() ==
                BuiltInCategory.OST_StackedWalls)
            {
                // Retrieve member walls iff it is a stacked wall.
                memberWalls = wall.GetStackedWallMembers();
                foreach (var memberWall in memberWalls)
                {
                    IList<Solid> _solids =
                        GetSolids(memberWall, out GeometrySource _geoSource);
                    if (_geoSource != GeometrySource.None)
                    {
                        // The last member that reports a source wins. With mixed member sources,
                        // only the final non-None one is kept.
                        geoSource = _geoSource;
                    }
                    if (_solids != null)
                    {
                        // The list is created lazily, so it stays null when no member yields
                        // solids.
                        solids = solids ??
                            new List<Solid>();
                        solids.AddRange(_solids);
                    }
                }
            }
            else
            {
                geoElem = elem.get_Geometry(DefaultOptions);
                // This assumes get_Geometry returned a non-null element. GetGeometrySource handles
                // that case, but this path does not.
                solids = geoElem.GetSolids(out geoSource);
            }

            // Trick: Return null if empty.
            if (solids != null)
            {
                // An empty result is reported as null, the same as no geometry, so callers only
                // need a null check.
                if (solids.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return solids;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get union solid of element.
        /// </summary>
        /// <param name="elem">Element.</param>
        /// <returns>
        /// Null if there is no valid solid. Otherwise, union solid of element.
        /// </returns>
        public static Solid GetUnionSolid(Element elem)
        {
            // Init.
            IList<Solid> solids = GetSolids(elem, out _);
            if (solids != null)
            {
                // The union may combine solids from several stacked-wall members into one.
                return solids.UnionSolids();
            }

            return null;
        }

        /// <summary>
        /// Get all solids for element.
        /// Note that element may be cut by its <b>cutting voids</b>,
        /// but we clone all solids that are NOT cut by others.
        /// </summary>
        /// <param name="elem">
        /// Element that you want to retrieve solids from.
        /// Null is prohibited.
        /// </param>
        /// <returns>
        /// Null if element has no solid. Otherwise all solids got.
        /// </returns>
        public static IList<Solid> GetOriginalSolids(
            Element elem)
        {
            List<Solid> copiedSolids;
            IList<Solid> solids;
            // An element that cannot be cut by voids has nothing to undo, so its current solids
            // are already the original ones.
            if (!InstanceVoidCutUtils.CanBeCutWithVoid(elem))
            {
                return GetSolids(elem, out _);
            }
            else
            {
                // Init.
                ICollection<ElementId> cuttingVoidInstances =
                    InstanceVoidCutUtils.GetCuttingVoidInstances(elem);
                // When no void instances cut the element, no transaction is needed.
                if (MoreEnumerable.IsEmpty(cuttingVoidInstances))
                {
                    // Return if there is no cutting void instances.
                    return GetSolids(elem, out _);
                }
                else
                {
                    // Prepare.
                    copiedSolids = new List<Solid>();

                    // Prepare SubTransaction.
                    using (SubTransaction subTransaction = new SubTransaction(
                        elem.Document))
                    {
                        // The sub-transaction can only start when an outer transaction is open on
                        // the document. If it does not start, no cuts are removed and the solids
                        // read below still carry the void cuts.
                        TransactionStatus status = subTransaction.Start();
                        if (status == TransactionStatus.Started)
                        {
                            // Remove all void instance cuts.
                            foreach (var instanceId in cuttingVoidInstances)
                            {
                                Element instance =
                                    elem.Document.GetElement(instanceId);
                                // A listed void instance may no longer resolve to an element. It
                                // is skipped, and its cut stays in place.
                                if (instance != null)
                                {
                                    InstanceVoidCutUtils.
                                        RemoveInstanceVoidCut(
                                        elem.Document, elem, instance);
                                }
                            }

                            // Regenerate at last.
                            elem.Document.Regenerate();
                        }

                        // Retrieve all solid copies.
                        solids = GetSolids(elem, out _);
                        if (solids != null)
                        {
                            foreach (var solid in solids)
                            {
                                // Clone each solid before the rollback. The rollback restores the
                                // cut geometry, so the clones are what keep the uncut shapes.
                                Solid solidClone = SolidUtils.Clone(solid);
                                copiedSolids.Add(solidClone);
                            }
                        }

                        // RollBack whatever.
                        if (status == TransactionStatus.Started)
                        {
                            // Rolling back undoes the removed cuts and the regeneration, so the
                            // model is left exactly as it was found.
                            subTransaction.RollBack();
                        }
                    }

                    // Trick: Return null if empty.
                    if (!MoreEnumerable.IsEmpty(copiedSolids))
                    {
                        return copiedSolids;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
    }
}
