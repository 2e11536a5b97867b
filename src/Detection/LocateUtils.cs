/*
 * Finds detection results in Revit views. It checks whether result elements are visible,
 * highlights them with analysis-display solids, selects or isolates them, and frames them with a
 * section box or zoom rectangle. Most actions come in a record version, covering all elements of a
 * result, and an item version, covering one element. The selection, isolation and sectioning entry
 * points first require that the view belongs to the result's document, is the active view, and
 * that a UI document exists; isolation and sectioning then start and commit their own transaction.
 * Section and zoom boxes come from result bounding boxes, grown per axis by the private Scale
 * helper.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.Messaging;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Detection
{
    /// <summary>
    /// Stateless static helpers; every method works only on its arguments and the shared
    /// Workspace.UiDoc, which receives selection changes and view refreshes.
    /// </summary>
    public class LocateUtils
    {
        #region 隐藏或覆盖视图图元

        // ------------------------
        // IsAllVisible
        // ------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsAllVisible(View view, bool allowCancelIsolating, ICollection<ElemWrap> elems)
        {
            view.AssertNotNull(nameof(view));
            elems.AssertNotNullOrEmpty(nameof(elems));

            // The first check leaves the view unchanged; only a failed check leads to the view
            // being altered below.
            if (view.IsAllVisible(elems))
            {
                return true;
            }

            if (allowCancelIsolating && view.IsTemporaryHideIsolateActive())
            {
                // Cancelling the temporary isolation changes the view and is not undone, even when
                // the second check still fails and false is returned.
                view.CancelIsolate();
                if (view.IsAllVisible(elems))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as the overload above, with a third fallback for 3D views: isolation is cancelled
        /// first, then sectioning, and the visibility check is repeated after each step that ran.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsAllVisible(View3D view3d, bool allowCancelIsolating, bool allowCancelSectioning, ICollection<ElemWrap> elems)
        {
            view3d.AssertNotNull(nameof(view3d));
            elems.AssertNotNullOrEmpty(nameof(elems));

            if (view3d.IsAllVisible(elems))
            {
                return true;
            }

            if (allowCancelIsolating && view3d.IsTemporaryHideIsolateActive())
            {
                view3d.CancelIsolate();
                if (view3d.IsAllVisible(elems))
                {
                    return true;
                }
            }

            if (allowCancelSectioning && view3d.IsSectionBoxActive)
            {
                // Reached even if the isolation step already ran and failed, so both changes can
                // remain applied when the method returns false.
                view3d.CancelSection();
                if (view3d.IsAllVisible(elems))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region 构件高亮

        // ----------------------
        // 构件高亮（分类版本）
        // ----------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<int> AvfHighlight(IResultRecord record, Autodesk.Revit.DB.View view, out Solid solid)
        {
            // Picks the highlight shape by the record's runtime type: distance records show whole
            // element solids, and everything else shows an intersection or opening solid.
            record.AssertNotNull(nameof(record));
            view.AssertNotNull(nameof(view));

            // The out solid stays null for distance records and when nothing is found; it is set
            // only on the opening and intersection paths.
            solid = null;

            // Each valid element contributes its own highlight ids; if neither element is valid,
            // an empty list (not null) is returned.
            if (record is DistanceResultRecordBase distanceResultRecord)
            {
                var ids = new List<int>();

                if (record.ElemWrap1.IsValid)
                {
                    var solids = record.ElemWrap1.GetSolids(true);
                    ids.AddRange(AvfUtils.ShowHighlightSolids(view, solids));
                }

                if (record.ElemWrap2.IsValid)
                {
                    var solids = record.ElemWrap2.GetSolids(true);
                    ids.AddRange(AvfUtils.ShowHighlightSolids(view, solids));
                }

                return ids;
            }

            // When an actual opening exists, its union solid is the only shape tried; a null union
            // returns null without falling back to the intersection solid.
            if (record is OpeningResultRecord openingResultRecord)
            {
                var opening = openingResultRecord.GetActualOpening();
                if (opening is not null)
                {
                    solid = opening.GetUnionSolid();
                    if (solid is null)
                    {
                        return null;
                    }

                    var ids = AvfUtils.ShowIntersectionSolid(view, solid);
                    return ids;
                }
            }

            // Reached for opening records without an actual opening and for all other record
            // types.
            solid = ResultRecordUtils.GetIntersectionSolid(record);
            if (solid is not null)
            {
                return AvfUtils.ShowIntersectionSolid(view, solid);
            }

            // Null means nothing was drawn; AvfDetectHighlight uses this to skip caching.
            return null;
        }

        // ----------------------
        // 构件高亮（条目版本）
        // ----------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<int> AvfHighlight(IResultItem resultItem, Autodesk.Revit.DB.View view, out Solid solid)
        {
            // Per-item variant: an item type other than Host, Pipe or Opening throws
            // NotSupportedException instead of returning null.
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            solid = null;

            var record = resultItem.Record;

            switch (resultItem.ItemType)
            {
                case ItemType.Host:
                case ItemType.Pipe:
                {
                    // Host and Pipe items are highlighted only when the element is linked; elements
                    // of the open model return null here. This presumably leaves them to selection
                    // and isolation, which skip linked ones.
                    if (resultItem.ElemWrap.IsLinked)
                    {
                        var solids = resultItem.ElemWrap.GetSolids(true);
                        return AvfUtils.ShowHighlightSolids(view, solids);
                    }

                    break;
                }
                case ItemType.Opening:
                {
                    // Opening items are expected to carry an OpeningResultRecord, since the cast
                    // result is used without a null check.
                    var openingResultRecord = record as OpeningResultRecord;
                    var opening = openingResultRecord.GetActualOpening();
                    if (opening is not null)
                    {
                        solid = opening.GetUnionSolid();
                        if (solid is null)
                        {
                            return null;
                        }

                        return AvfUtils.ShowIntersectionSolid(view, solid);
                    }

                    // Same fallback as the record version when the record has no actual opening.
                    solid = ResultRecordUtils.GetIntersectionSolid(record);
                    if (solid is not null)
                    {
                        return AvfUtils.ShowIntersectionSolid(view, solid);
                    }

                    break;
                }
                default:
                {
                    throw new NotSupportedException("不支持的类型 " + nameof(ItemType) + "。");
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces the current selection with the record's valid, non-linked elements after the
        /// same three document/view guards used by the isolation and sectioning methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectHostElems(IResultRecord resultRecord, View view)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));
            view.AssertNotNull(nameof(view));

            // A null Result yields a null document here, which then goes to IsSame.
            var doc = resultRecord.Result?.GetDocument();
            if (!doc.IsSame(view.Document))
            {
                throw new ArgumentException("view 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view.Document.ActiveView.Id != view.Id)
            {
                throw new ArgumentException("view 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // Invalid elements are dropped before the linked filter below, so only valid elements
            // of this document are selected.
            var elemWraps = resultRecord.GetElemWraps()
                .Where(elem => elem.IsValid);

            var ids = elemWraps
                .Where(elem => elem.IsLinked == false)
                .Select(elem => elem.Id)
                .ToList();

            // With nothing to select, the existing selection is left as it was.
            if (ids.IsEmpty())
            {
                return;
            }

            // SetElementIds replaces the whole selection rather than adding to it.
            Workspace.UiDoc.Selection.SetElementIds(ids);
            Workspace.UiDoc.UpdateAllOpenViews();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SelectHostElems(IResultItem resultItem, View view)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            if (resultItem.ElemWrap.IsLinked) // 暂不支持链接模型
            {
                return;
            }

            // The linked check above runs before these guards, so a linked item returns quietly
            // even with a mismatched or inactive view.
            var doc = resultItem.Record.Result?.GetDocument();
            if (!doc.IsSame(view.Document))
            {
                throw new ArgumentException("view 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view.Document.ActiveView.Id != view.Id)
            {
                throw new ArgumentException("view 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // Selects exactly one element, replacing whatever was selected.
            Workspace.UiDoc.Selection.SetElementIds(new List<ElementId> { resultItem.ElemWrap.Id });
            Workspace.UiDoc.UpdateAllOpenViews();
        }
        #endregion

        #region 图元显示

        /// <summary>
        /// Zooms the open view of the given view onto the outline's two corners; no transaction is
        /// needed because only the UI view changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowZoomFit(Autodesk.Revit.DB.Outline zoomBox, Autodesk.Revit.DB.View view)
        {
            zoomBox.AssertNotNull(nameof(zoomBox));
            view.AssertNotNull(nameof(view));

            // When no UI view is obtained, the call does nothing and does not refresh views.
            var uiView = view.GetUiView(true, true);
            if (uiView is null)
            {
                return;
            }

            uiView.ZoomAndCenterRectangle(zoomBox.MinimumPoint, zoomBox.MaximumPoint);
            Workspace.UiDoc.UpdateAllOpenViews();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowIsolating(IResultRecord resultRecord, View view)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));
            view.AssertNotNull(nameof(view));

            var doc = resultRecord.Result?.GetDocument();
            if (!doc.IsSame(view.Document))
            {
                throw new ArgumentException("view 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view.Document.ActiveView.Id != view.Id)
            {
                throw new ArgumentException("view 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // Linked elements are removed below; the resulting list may be empty and is still
            // passed on.
            var elemWraps = ResultRecordUtils.GetElemWraps(resultRecord);

            var ids = elemWraps.Where(elem => elem.IsLinked == false)
                .Select(element => element.Id)
                .ToList();

            ShowIsolating(ids, view);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowIsolating(IResultItem resultItem, View view)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view.AssertNotNull(nameof(view));

            if (resultItem.ElemWrap.IsLinked) // 暂不支持链接模型
            {
                return;
            }

            var doc = resultItem.Record.Result?.GetDocument();
            if (!doc.IsSame(view.Document))
            {
                throw new ArgumentException("view 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view.Document.ActiveView.Id != view.Id)
            {
                throw new ArgumentException("view 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // The single item id goes through the shared isolation path, so stacked-wall owners
            // and section-box elements are added for it too.
            ShowIsolating(new List<ElementId> { resultItem.ElemWrap.Id }, view);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowIsolating(ICollection<ElementId> ids, View view)
        {
            ids.AssertNotNull(nameof(ids));
            view.AssertNotNull(nameof(view));

            // Only 3D views contribute section-box elements; for other views the isolation set is
            // just the given ids plus stacked-wall owners.
            IList<Autodesk.Revit.DB.Element> sectionBoxElements = null;
            if (view is View3D view3d)
            {
                sectionBoxElements = view3d.GetSectionBoxElements();
            }

            var toShowIds = new List<ElementId>();
            foreach (var elemId in ids)
            {
                toShowIds.Add(elemId);
                // Both a null id and InvalidElementId are treated as "not part of a stacked wall".
                // Several sub-walls of one stack add the same owner id more than once.
                if (view.Document.GetElement(elemId) is Autodesk.Revit.DB.Wall wall &&
                    wall.StackedWallOwnerId != null && wall.StackedWallOwnerId != ElementId.InvalidElementId) // 层叠墙的子墙同时显示其所属层叠墙
                {
                    toShowIds.Add(wall.StackedWallOwnerId);
                }
            }

            // Elements returned by GetSectionBoxElements are added so that isolation, which hides
            // everything outside the set, does not hide them.
            if (sectionBoxElements is not null)
            {
                sectionBoxElements.ForEach(elem => toShowIds.Add(elem.Id));
            }

            using var tran = new Transaction(view.Document);
            // Any active temporary hide or isolate is cancelled before the transaction starts, so
            // the new isolation does not stack on an earlier one.
            if (view.IsTemporaryHideIsolateActive())
            {
                view.CancelIsolate();
            }

            tran.Start("隔离显示");
            // The isolation set is the given ids, plus stacked-wall owners, plus section-box
            // elements, in that order.
            view.IsolateElementsTemporary(toShowIds);
            tran.Commit();

            Workspace.UiDoc.UpdateAllOpenViews();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ ShowSectioning(IResultItem resultItem, View3D view3d)
        {
            resultItem.AssertNotNull(nameof(resultItem));
            view3d.AssertNotNull(nameof(view3d));

            var doc = resultItem.Record.Result?.GetDocument();
            if (!doc.IsSame(view3d.Document))
            {
                throw new ArgumentException("view3d 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view3d.Document.ActiveView.Id != view3d.Id)
            {
                throw new ArgumentException("view3d 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // The box is computed without a view and already grown by Scale; it is returned so
            // callers can reuse the same box.
            var box = LocateUtils.GetSectionBox(resultItem);

            ShowSectioning(box, view3d);

            return box;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ ShowSectioning(IResultRecord resultRecord, View3D view3d)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));
            view3d.AssertNotNull(nameof(view3d));

            var doc = resultRecord.Result?.GetDocument();
            if (!doc.IsSame(view3d.Document))
            {
                throw new ArgumentException("view 与 resultRecord 不属于同一个文档。");
            }

            // 视图和活动视图一致才执行显示
            if (view3d.Document.ActiveView.Id != view3d.Id)
            {
                throw new ArgumentException("view 不是当前视图。");
            }

            var uiDoc = doc.GetUiDocument();
            if (uiDoc is null) // 存储结果的文档和当前 UI 文档一致才执行显示
            {
                throw new ArgumentException("结果条目不是当前文档。");
            }

            // For records the box depends on the detect type; see GetSectionBox.
            var box = LocateUtils.GetSectionBox(resultRecord);

            ShowSectioning(box, view3d);

            return box;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowSectioning(BoundingBoxXYZ box, View3D view3d)
        {
            box.AssertNotNull(nameof(box));
            view3d.AssertNotNull(nameof(view3d));

            // The section box is switched off before the new box is set, and both steps run in one
            // transaction that is committed before the views refresh.
            using var tran = new Transaction(view3d.Document);
            tran.Start("剖切框显示");
            if (view3d.IsSectionBoxActive)
            {
                view3d.IsSectionBoxActive = false;
            }

            view3d.SetSectionBox(box);

            tran.Commit();

            Workspace.UiDoc.UpdateAllOpenViews();
        }

        #endregion

        #region 计算避让范围

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetSectionBox(IResultRecord resultRecord, Autodesk.Revit.DB.View view = null)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            BoundingBoxXYZ box = null;
            // Collision and opening results prefer the intersection bounding box and fall back to
            // the union box of the elements; parallel and cross results always use the union box.
            switch (resultRecord.GetDetectType())
            {
                case DetectType.Collision:
                case DetectType.Opening:
                {
                    box = ResultRecordUtils.GetIntersectionBoundingBox(resultRecord) ?? ResultRecordUtils.GetUnionBoundingBox(resultRecord, view);
                    break;
                }
                case DetectType.Parallel:
                case DetectType.Cross:
                {
                    box = ResultRecordUtils.GetUnionBoundingBox(resultRecord, view);
                    break;
                }
                default:
                {
                    throw new NotSupportedException("不支持的类型。");
                }
            }

            // Scaling by 11 only decides how much each axis grows; that growth is then clamped to
            // 2000–6000 mm, converted to feet. Example: an axis that would grow by 500 mm grows by
            // 2000 mm, and one that would grow by 9000 mm grows by 6000 mm.
            Scale(box, 11, 2000d.UnitMmToFt(), 6000d.UnitMmToFt());
            return box;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ GetSectionBox(IResultItem resultItem, Autodesk.Revit.DB.View view = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            // Item boxes come from the single element's bounding box regardless of detect type,
            // then get the same 2–6 m growth per axis.
            var box = resultItem.ElemWrap.GetBoundingBox(true, view);

            Scale(box, 11, 2000d.UnitMmToFt(), 6000d.UnitMmToFt());
            return box;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Outline GetZoomBox(IResultRecord resultRecord, Autodesk.Revit.DB.View view = null)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));

            // The record zoom box starts from the already grown section box and is then scaled by
            // 1.5, so it frames the section box with extra margin.
            var box = GetSectionBox(resultRecord);
            box?.Scale(1.5);

            return box?.ToOutline();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Outline GetZoomBox(IResultItem resultItem, Autodesk.Revit.DB.View view = null)
        {
            resultItem.AssertNotNull(nameof(resultItem));

            // The item zoom box skips the section-box growth: the raw element box is scaled by
            // 1.5, so it is tighter than the record version.
            var box = resultItem.ElemWrap.GetBoundingBox(true, view);
            box?.Scale(1.5);

            return box?.ToOutline();
        }

        /// <summary>调整剖切框。最小最大按各个方向限制。</summary>
        /// <param name="min">各个方向最小值</param>
        /// <param name="max">各个方向最大值</param>
        /// <exception cref="ArgumentException">最大值比最小值还小。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Scale(BoundingBoxXYZ box, double min, double max)
        {
            // Clamps each axis length independently to [min, max]. Example: min 1, max 5 and size
            // (0.5, 3, 8) become (1, 3, 5).
            box.AssertNotNull(nameof(box));

            if (!min.IsPositive())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(min), min);
            }

            if (!max.IsPositive())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(max), max);
            }

            if (max < min)
            {
                throw new ArgumentException("最大值比最小值还小。");
            }

            // The min clamp is applied before the max clamp; this order is consistent only because
            // max is at least min, as checked above.
            var size = box.GetSize();
            var newX = size.X < min ? min : size.X;
            var newY = size.Y < min ? min : size.Y;
            var newZ = size.Z < min ? min : size.Z;

            newX = newX > max ? max : newX;
            newY = newY > max ? max : newY;
            newZ = newZ > max ? max : newZ;
            var newIncrement = new XYZ(newX, newY, newZ);

            box.SetSize(newIncrement);
        }

        /// <summary>调整剖切框。按既定比例增加各个方向的长度。</summary>
        /// <param name="scale">各个方向比例</param>
        /// <param name="min">各个方向比例引起的增量需要满足的最小值</param>
        /// <param name="max">各个方向比例引起的增量需要满足的最大值</param>
        /// <exception cref="ArgumentException">最大值比最小值还小。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Scale(BoundingBoxXYZ box, double scale, double min, double max)
        {
            box.AssertNotNull(nameof(box));

            // Scale must exceed 1 so that the box grows and the measured increment is positive
            // before clamping.
            if (scale <= 1)
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(scale), scale);
            }

            if (!min.IsPositive())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(min), min);
            }

            if (!max.IsPositive())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(max), max);
            }

            if (max < min)
            {
                throw new ArgumentException("最大值比最小值还小。");
            }

            // The original size is taken before scaling, because the increment is measured against
            // it.
            var originSize = box.GetSize();

            box.Scale(scale);

            // The increment is clamped per axis to [min, max]. Example: original X 1 ft, scaled X
            // 11 ft gives an increment of 10 ft, kept only if it lies within the limits.
            var increment = box.GetSize() - originSize;
            var newX = increment.X < min ? min : increment.X;
            var newY = increment.Y < min ? min : increment.Y;
            var newZ = increment.Z < min ? min : increment.Z;

            newX = newX > max ? max : newX;
            newY = newY > max ? max : newY;
            newZ = newZ > max ? max : newZ;
            var newIncrement = new XYZ(newX, newY, newZ);
            // The final size is original plus clamped increment, so the scaled size itself is
            // discarded and replaced by SetSize.
            var size = originSize + newIncrement;

            box.SetSize(size);
        }
        #endregion

        #region 构件高亮缓存更新

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AvfDetectHighlight(ICollection<IResultRecord> records, AvfDetectCache cache)
        {
            records.AssertNotNull(nameof(records));
            cache.AssertNotNull(nameof(cache));

            // Fills the cache with highlight ids for each record, keyed by the record's UniqueId;
            // records whose elements are not all shown are skipped.
            foreach (var record in records)
            {
                var elemWraps = record.GetElemWraps()
                    .Where(elemWrap => elemWrap.IsValid)
                    .ToList();

                // Visibility is only tested here, using the view's own IsAllVisible; unlike the
                // LocateUtils overloads, isolation and sectioning are never cancelled.
                if (elemWraps.IsEmpty() || cache.View.IsAllVisible(elemWraps) == false) // 所有图元都可视时才高亮
                {
                    continue;
                }

                // Only the ids are cached; the out solid is discarded.
                var avfIds = AvfHighlight(record, cache.View, out var solid);
                if (avfIds is not null)
                {
                    // Records for which AvfHighlight drew nothing (null) never enter the cache.
                    cache.Add(record.UniqueId, avfIds);
                }
            }
        }

        #endregion
    }
}
