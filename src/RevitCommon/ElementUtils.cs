using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Autodesk.Revit.DB element extensions.
    /// </summary>
    public static class ElementUtils
    {
        /// <summary>
        /// These categories and parameters are given by raw enum values and used by GetLevelId and
        /// GetReferLevels.
        /// </summary>
        private const BuiltInParameter LevelParam = (BuiltInParameter)(-1001352);
        private const BuiltInParameter ScheduleLevelParam = (BuiltInParameter)(-1002062);
        private const BuiltInParameter ReferenceLevelParam = (BuiltInParameter)(-1001383);
        private const BuiltInParameter BaseLevelParam = (BuiltInParameter)(-1002063);
        private const BuiltInParameter TopLevelParam = (BuiltInParameter)(-1002064);
        private const BuiltInCategory UnhandledCategory = (BuiltInCategory)(-2003500);

        /// <summary>
        /// Check whether a reference Element is valid fo use, not modified.
        /// elem != null and elem.IsValidObject
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValid(this Element elem)
        {
            return elem != null && elem.IsValidObject;
        }
        
        /// <summary>
        /// Remove pinned elements from a collection.
        /// </summary>
        /// <param name="elems"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> RemovePinned<T>(IEnumerable<T> elems) where T : Element
        {
            elems.AssertNotNull(nameof(elems));
            
            var valids = new List<T>();
            foreach (var elem in elems)
            {
                // Elements that are no longer valid are dropped before Pinned is read, so the
                // result holds only valid, unpinned elements; a null item in elems would throw
                // here.
                if (elem.IsValidObject)
                {
                    if (elem.Pinned == false)
                    {
                        valids.Add(elem);
                    }
                }
            }

            return valids;
        }
        
        #region Description
        
        /// <summary>
        /// Element descriptor.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ElementDescription(Element e)
        {
            if (e == null)
            {
                return "<null>";
            }

            var fi = e as FamilyInstance;
            var typeName = e.GetType().Name;
            // Each optional part carries its own trailing space, so a missing category, family or
            // type leaves no double space.
            var catName = e.Category == null
                ? string.Empty
                : e.Category.Name + " ";
            var famName = fi == null
                ? string.Empty
                : fi.Symbol.Family.Name + " ";
            // The type name is shown only for family instances and only when it differs from the
            // element's name, to avoid printing it twice.
            var typeName1 = fi == null || e.Name.Equals(fi.Symbol.Name)
                ? string.Empty
                : fi.Symbol.Name + " ";

            return $"{typeName} {catName}{famName}{typeName1}<{e.Id.IntegerValue} {e.Name}>";
        }
        
        #endregion Description
        
        #region Geometry
        
        /// <summary>
        /// Get the analytical model curve of certain type(enum).
        /// Only insert model is acceptable, which represents a single line segment.
        /// 从<see cref="AnalyticalModel"/>获取分析线(<see cref="Curve"/>).
        /// 只处理独立杆件类型的仅有单条曲线的分析线, <see cref="AnalyticalModel.IsSingleCurve()"/>
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Curve GetAnalyCurve(Element elem)
        {
            elem.AssertNotNull(nameof(elem));

            // Any exception from the analytical model calls is reported through DiagnosticUtils
            // and swallowed, so the caller gets null in place of an error.
            try
            {
                if (elem.CanHaveAnalyticalModel())
                {
                    var analyticalModel = elem.GetAnalyticalModel();
                    if (analyticalModel != null && analyticalModel.IsValidObject)
                    {
                        if (analyticalModel.IsSingleCurve())
                        {
                            return analyticalModel.GetCurve();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtils.Diagnostic(ex);
            }

            return null;
        }
        
        /// <summary>
        /// Get the analytical model curves of the element.
        /// Only models that are not a single curve are handled.
        /// 从<see cref="AnalyticalModel"/>获取分析线(<see cref="Curve"/>).
        /// 只处理非单条曲线的分析模型.
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="curveType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Curve> GetAnalyCurves(Element elem, AnalyticalCurveType curveType)
        {
            elem.AssertNotNull(nameof(elem));

            var curves = new List<Curve>();
            try
            {
                if (elem.CanHaveAnalyticalModel())
                {
                    var analyticalModel = elem.GetAnalyticalModel();
                    // Only multi-curve models are read here; single-curve models yield an empty
                    // list and are handled by GetAnalyCurve.
                    if (analyticalModel.IsSingleCurve() == false)
                    {
                        curves.AddRange(analyticalModel.GetCurves(curveType));
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtils.Diagnostic(ex);
            }

            return curves;
        }

        /// <summary>
        /// Get the location as the center. 
        /// Support only LocationCurve and LocationPoint. 
        /// 根据定位类型获取中心点. LocationCenter
        /// 只支持LocationCurve, LocationPoint; 
        /// 如果为LocationCurve, 则取中点; 如果为LocationPoint, 则取基点.
        /// 快速.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ LocationCenterFast(Element e)
        {
            var loc = e.Location;
            if (loc != null)
            {
                if (loc is LocationCurve)
                {
                    var start = (loc as LocationCurve).Curve.GetEndPoint(0);
                    var end = (loc as LocationCurve).Curve.GetEndPoint(1);
                    // This is the midpoint of the two endpoints, not of the arc length; for an arc
                    // from (0,0,0) to (2,0,0) it returns (1,0,0) even though that point is off the
                    // curve.
                    return (start + end) / 2;
                }

                if (loc is LocationPoint)
                {
                    return (loc as LocationPoint).Point;
                }

                // Unknown location type!
                return null;
            }

            return null;
        }

        /// <summary>
        /// Collects the point of location for creating triangulation mesh model.
        /// 收集用于创建三角网剖分地形模型的定位点坐标.
        /// LocationPoint取基点; LocationCurve取起终点以及中点.
        /// 快速.
        /// </summary>
        /// <param name="e">@param - Element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<XYZ> GetPointsByLocationFast(Element e)
        {
            e.AssertNotNullAndValid(nameof(e));
            XYZ p1;
            XYZ p2;
            XYZ p0;
            if (e.Location != null)
            {
                var pLocPoint = e.Location as LocationPoint;
                if (pLocPoint != null)
                {
                    return new List<XYZ>
                    {
                        pLocPoint.Point,
                    };
                }

                var pLocCurve = e.Location as LocationCurve;
                if (pLocCurve != null)
                {
                    var c = pLocCurve.Curve;
                    p1 = c.GetEndPoint(0);
                    p2 = c.GetEndPoint(1);
                    // The chord midpoint comes last, so the list is always start, end, midpoint.
                    p0 = (p1 + p2) / 2;
                    return new List<XYZ>
                    {
                        p1, p2, p0,
                    };
                }
                
                // Any other location type gives an empty list, not null.
                return new List<XYZ>();
            }

            return new List<XYZ>();
        }
        #endregion Geometry

        #region HitElement方法
        
        /// <summary>
        /// 拾取元素hit(后被选择, LastHit), 是否在集合elems中, 并返回拾取结果.
        /// </summary>
        /// <param name="hit"></param>
        /// <param name="elems"></param>
        /// <param name="getDefault">如果集合中没有出现hit元素, 委托方法函数用于指定返回的元素.</param>
        /// <returns>拾取结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T HitElement<T>(T hit, IEnumerable<T> elems, Func<IEnumerable<T>, T> getDefault) where T : Element
        {
            // 如果拾取点附近没有构件, result为空集.

            if (elems == null || elems.Any() == false)
            {
                return null;
            }

            // 集合中的有效构件都是可选的
            var result = elems.Where(x => x != null && x.IsValidObject)
                .ToArray();
            // The array can only be empty here, never null, so returning null means no valid
            // candidate was found.
            if (result == null || result.Any() == false)
            {
                return null;
            }

            // With no delegate given, the first valid candidate becomes the fallback.
            getDefault = getDefault ?? (x => x.First());

            // 如果hit无效, 返回null
            if (hit == null || hit.IsValidObject == false)
            {
                // An invalid hit returns null at once; the fallback is used only when a valid hit
                // is missing from the candidates.
                return null;
            }

            // Candidates are matched by id, so a different instance of the same element still
            // counts as the pick.
            var pick = result.FirstOrDefault(x => x.Id == hit.Id);
            if (pick == null || pick.IsValidObject == false)
            {
                return getDefault(result);
            }

            return pick;
        }
        
        #endregion HitElement方法
        
        #region Misc

        /// <summary>
        /// Delete the element, returning the deleted element ID in ICollection format.
        /// It may contain the ID of any "child" element that has been deleted with the element.
        /// 删除构件, 并返回已删除过的构件ID
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollection<ElementId> Delete(Element elem)
        {
            elem.AssertNotNull(nameof(elem));
            // This needs an open transaction on the element's document, and the returned ids can
            // include dependent elements removed along with it.
            var deleted = elem.Document.Delete(elem.Id);
            return deleted;
        }

        /// <summary>
        /// Get the level id an element belongs to.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId GetLevelId(Element elem)
        {
            elem.AssertNotNull(nameof(elem));
            var lvlId = elem.LevelId;
            if (ElementIdUtils.IsValid(lvlId))
            {
                return lvlId;
            }
            // For MEP curves the reference level ends the search, and it may be null when there is
            // no reference level.
            if (elem is MEPCurve mepCurve)
            {
                return mepCurve.ReferenceLevel?.Id;
            }

            // Fallback parameters are tried in a fixed order and the first valid id wins; null is
            // returned when none is set.
            lvlId = elem.get_Parameter(LevelParam)?.AsElementId();
            if (ElementIdUtils.IsValid(lvlId))
            {
                return lvlId;
            }
            lvlId = elem.get_Parameter(ScheduleLevelParam)?.AsElementId();
            if (ElementIdUtils.IsValid(lvlId))
            {
                return lvlId;
            }
            // 参照标高
            lvlId = elem.get_Parameter(ReferenceLevelParam)?.AsElementId();
            if (ElementIdUtils.IsValid(lvlId))
            {
                return lvlId;
            }

            return null;
        }

        /// <summary>
        /// Get the levels which are referred by an element.
        /// Sorted by low-to-high level.
        /// Wall: base and top, Pipe: reference level, etc.
        /// No need to distict between Element and FamilyInstance before start.
        /// 确定构件所参照的楼层, 返回由低到高的Level类型列表.
        /// 墙体: 底部约束和顶部约束, 管道: 参照标高, 等等.
        /// 不需要区分Element或FamilyInstance, 方法内会区分对待.
        /// 使用GetBuiltInCategory确定构件的范畴.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Level> GetReferLevels(Element elem)
        {
            elem.AssertNotNullAndValid(nameof(elem));
            var doc = elem.Document;
            var bic = elem.GetBuiltInCategory();
            var levels = new List<Level>();

            if (elem is MEPCurve mepCurve)
            {
                // MEC
                if (mepCurve.ReferenceLevel != null)
                {
                    levels.Add(mepCurve.ReferenceLevel);
                }
            }
            else if (elem is Floor floor)
            {
                // Floor
                levels.Add((Level)doc.GetElement(floor.LevelId));
            }
            else if (elem is Wall)
            {
                // Wall
                // 墙底部约束.
                var baseId = elem.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                // Ids that do not resolve to a Level are skipped, so a wall with an unset top
                // constraint contributes only its base level.
                if (doc.GetElement(baseId) is Level baseLvl)
                {
                    levels.Add(baseLvl);
                }

                // 墙体顶部约束
                var topId = elem.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId();
                if (topId != null)
                {
                    if (doc.GetElement(topId) is Level topLvl)
                    {
                        levels.Add(topLvl);
                    }
                }
            }
            else if (elem is Ceiling)
            {
                if (elem.LevelId != null && elem.LevelId != ElementId.InvalidElementId)
                {
                    levels.Add(elem.Document.GetElement(elem.LevelId) as Level);
                }
            }
            else if (bic == BuiltInCategory.OST_Walls || bic == UnhandledCategory)
            {
                // 暂不支持的构件.
                throw new NotImplementedException();
            }
            else if (bic == BuiltInCategory.OST_StructuralFraming)
            {
                // 结构框架参照标高
                var baseLvlId = elem.get_Parameter(ReferenceLevelParam).AsElementId();
                if (baseLvlId != ElementId.InvalidElementId)
                {
                    levels.Add((Level)doc.GetElement(baseLvlId));
                }
            }
            else if (bic == BuiltInCategory.OST_Columns || bic == BuiltInCategory.OST_StructuralColumns)
            {
                // 柱: 底部标高与顶部标高.
                var baseLvl = elem.get_Parameter(BaseLevelParam).AsElementId();
                var baseLvlId = doc.GetElement(baseLvl) as Level;
                if (baseLvlId != null)
                {
                    levels.Add(baseLvlId);
                }

                var topLvl = elem.get_Parameter(TopLevelParam).AsElementId();
                var topLvlId = doc.GetElement(topLvl) as Level;
                if (topLvlId != null)
                {
                    levels.Add(topLvlId);
                }
            }

            // Levels are sorted by elevation, with the integer id breaking ties, so the order is
            // stable for levels at the same height.
            return levels.OrderBy(a => a.Elevation)
                .ThenBy(a => a.Id.IntegerValue)
                .ToList();
        }

        /// <summary>
        /// Get the family of an element, could be null.
        /// Support Family and FamilySymbol.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Family GetFamily(Element elem)
        {
            elem.AssertNotNull(nameof(elem));

            // Family elem is Family itself.
            if (elem is Family f)
            {
                return f;
            }

            // FaimilySymbol elem is a Type.
            if (elem is FamilySymbol x)
            {
                return x.Family;
            }

            // Any other element resolves its family through its type, so system types that are not
            // FamilySymbol give null.
            var typeId = elem?.GetTypeId();
            if (!ElementIdUtils.IsValid(typeId))
            {
                return null;
            }

            var type = elem.Document?.GetElement(typeId) as FamilySymbol;
            return type?.Family;
        }
        #endregion Misc

        #region Apply Transform
        
        /// <summary>
        /// Apply the given transform to the element, both in location and rotation.
        /// The element may be rotated -PI ~ PI (dafult to 0) with reference to its location by transform. 
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="transform"></param>
        /// <param name="location">The rotation point. If null, the element's location point or curve start point is used.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyTransform(Element elem, Transform transform, XYZ location = null)
        {
            elem.AssertNotNull(nameof(elem));
            transform.AssertNotNull(nameof(transform));

            // Without an explicit point, a point-based location or the start of the location curve
            // is used, and an element with neither throws.
            if (location == null)
            {
                var loc = elem.Location;
                if (loc is LocationPoint lp)
                {
                    location = lp.Point;
                }
                else if (loc is LocationCurve lc)
                {
                    location = lc.Curve.GetEndPoint(0);
                }
                else
                {
                    throw new ArgumentNullException(nameof(location));
                }
            }

            // 1. Straighten vertical c with rotation tAngle.
            double tAngle = XYZ.BasisZ.AngleTo(transform.BasisZ);
            XYZ axisX;
            if (tAngle.IsAlmostZero())
            {
                // Do nothing, in case of face-to-face and back-to-back.
                axisX = XYZ.BasisX;
            }
            else if (tAngle.AlmostEquals(Math.PI))
            {
                // R -> v(-z) -> r

                // Rotate c axisX 180`.
                ElementTransformUtils.RotateElement(
                    elem.Document,
                    elem.Id,
                    Line.CreateUnbound(location, XYZ.BasisX),
                    tAngle);

                // The X axis is left as BasisX, so the second rotation measures its angle from
                // BasisX.
                axisX = XYZ.BasisX;
            }
            else
            {
                // R -> c1 -> r
                var axisZ = XYZ.BasisZ.CrossProduct(transform.BasisZ)
                    .Normalize();
                // The tilt angle is measured on the plane normal to the cross axis, so its sign
                // matches the rotation about axisZ.
                double angle = XYZ.BasisZ.AngleOnPlaneTo(transform.BasisZ, axisZ);

                ElementTransformUtils.RotateElement(
                    elem.Document,
                    elem.Id,
                    Line.CreateUnbound(location, axisZ),
                    angle);

                // World X is carried through the same tilt, so the spin in the second step is
                // measured from where the element's X axis now lies.
                var crossTransform = Transform.CreateRotation(axisZ, angle);
                axisX = crossTransform.OfVector(XYZ.BasisX);
            }

            // 2. Rotate c with angle.
            double angle1 = axisX.AngleOnPlaneTo(transform.BasisX, transform.BasisZ);
            // The spin axis runs through the location point along the target Z, which after the
            // first step is the element's own vertical.
            ElementTransformUtils.RotateElement(
                elem.Document, elem.Id,
                Line.CreateUnbound(location, transform.BasisZ),
                angle1);

            // 3. Move by transform origin.
            ElementTransformUtils.MoveElement(elem.Document, elem.Id, transform.Origin);
        }
        
        #endregion Apply Transform
    }

}
