/*
 * Shoots a ray perpendicular to the screen through a point the user picks, and collects the duct,
 * pipe, cable tray and conduit curves it crosses in the active view, ordered along the ray. Pick
 * checks the view against its sketch plane and takes the point. It then tests each curve of the
 * allowed types, skipping pinned ones unless AllowPinned is set and keeping only those that pass
 * every predicate. Finally it fills HitResults, HitElements and PickedPoints in ray order; these
 * collections are created once in the constructor and only ever appended to.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RevitCommon
{
    /// <summary>
    /// 射线拾取器
    /// </summary>
    public sealed class MepRayHitPicker : RayHitPicker
    {
        /// <summary>
        /// 拾取集合
        /// </summary>
        public List<MEPCurve> HitElements { get; }


        /// <summary>
        /// 射线命中结果
        /// </summary>
        public Dictionary<MEPCurve, IEnumerable<XYZ>> HitResults { get; }

        /// <summary>
        /// 射线筛选条件（全部满足才保留）
        /// </summary>
        public List<Predicate<MEPCurve>> Predicates { get; }

        #region ctor

        /// <summary>
        /// A new read-only list of the four MEP curve classes is built on each access.
        /// </summary>
        protected override ReadOnlyCollection<Type> ALL_TYPES
        {
            get
            {
                var list = new List<Type>
                {
                    typeof(Duct),
                    typeof(Pipe),
                    typeof(CableTray),
                    typeof(Conduit)
                };
                return list.AsReadOnly();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="types"></param>
        public MepRayHitPicker(UIDocument uiDoc,
            IEnumerable<Type> types = null) : base(uiDoc, types)
        {
            HitElements = new List<MEPCurve>();
            //核心属性：拾取结果
            HitResults = new Dictionary<MEPCurve, IEnumerable<XYZ>>();
            Predicates = new List<Predicate<MEPCurve>>();
        }
        #endregion

        protected override bool Pick()
        {
            #region 线/面/视图检查与射线、工作平面的定义
            // 在平面 视图/ 和 三维 并需要设置   
            var rayDirection = -UiDoc.ActiveGraphicalView.ViewDirection;
            var sketchPlaneNormal = UiDoc.ActiveGraphicalView.SketchPlane.GetPlane().Normal;
            // The ray must run along the sketch plane normal; the tolerance π/10/180 is 0.1 degree
            // in radians.
            if (!rayDirection.IsParallelTo(sketchPlaneNormal, Math.PI / 1e1 / 180))
            {
                throw new InvalidOperationException("当前视图观察方向与工作平面的法向量不平行，不能执行射线命中拾取操作。");
            }
            #endregion

            #region 第1步：在UIDocument里拾取锚点
            //拾取到的点，没有激活工作平面
            var pickPoint = UiDoc.Selection.PickPoint(SnapTypes, Prompt);
            // A null point ends the pick with success and no hits.
            if (pickPoint is null) return true;
            //文档中的射线
            var ray = Line.CreateUnbound(pickPoint, rayDirection);
            RawPoint = pickPoint;
            #endregion
            #region 第2步：收集
            var filter = new FilteredElementCollector(UiDoc.Document, UiDoc.ActiveGraphicalView.Id)
                .WherePasses(new ElementMulticlassFilter(AllowTypes));
            var mepCurves = filter.ToElements().Cast<MEPCurve>().ToArray();
            Dictionary<MEPCurve, IEnumerable<XYZ>> prepareForSorting = new Dictionary<MEPCurve, IEnumerable<XYZ>>();
            foreach (var mc in mepCurves)
            {
                if (!AllowPinned && mc.Pinned) continue;
                // A curve is kept only if every predicate returns true; an empty or null list
                // keeps them all.
                if (Predicates is not null && Predicates.Any() && Predicates.Any(e => !e(mc))) continue;
                var intersections = MEPCurveExt.MepCurveIntersectLine(mc, ray);
                if (intersections.Any())
                {
                    prepareForSorting.Add(mc, intersections.Select(x => x.Key));
                }
            }
            #endregion
            #region 第3步：排序、依次放入HitResults和HitedElements
            PointDirectionComparer pdc = new PointDirectionComparer(rayDirection);
            foreach (var kvp in
                prepareForSorting.OrderBy(item => item.Value.First(), pdc)) //命中的第一个点
            {
                HitResults.Add(kvp.Key, kvp.Value);
            }
            foreach (var hr in HitResults)
            {
                HitElements.Add(hr.Key);
                PickedPoints.AddRange(hr.Value);
            }
            // PickedPoints holds the points of all hit curves, so it is sorted again as a whole
            // rather than left grouped by curve.
            PickedPoints.Sort(pdc);
            #endregion
            return true;
        }
    }
}
