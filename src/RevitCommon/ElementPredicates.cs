/*
 * Extension predicates that classify a Revit Element by built-in category, CLR type, location
 * shape or connector layout. Most methods first call
 * ArgumentHelperExtensions.AssertNotNullAndValid on the element, and most category tests compare
 * the result of GetBuiltInCategory with a fixed list. Composite checks build on simpler ones:
 * GetNaiveDomain tries the four discipline tests in order, IsStraightWall starts from
 * IsCategoryWall, IsVerticalColumn from IsColumn, IsHorizontalStructuralFraming from
 * IsStructuralFraming, and HasDefiniteDirection from IsRegularMep and FamilyInstancePredicates.
 * The class has no fields, so the result depends only on the element passed in.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class ElementPredicates
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("不完整的枚举列表")]
        public static bool IsPhysical(this Element elem)
        {
            // The null-category check comes first so that the later elem.Category.IsPhysical()
            // call always has a category to work on. View-specific elements, type elements, views
            // and filter elements are then rejected one after another, and only what survives
            // every test counts as physical.
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.ViewSpecific)
            {
                return false;
            }
            if (!elem.Category.IsPhysical())
            {
                return false;
            }
            if (elem is ElementType)
            {
                return false;
            }
            if (elem is View)
            {
                return false;
            }
            if (elem is FilterElement)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断构件是否为指定类型
        /// </summary>
        /// <param name="elem">元素对象</param>
        /// <param name="type">指定类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsType(this Element elem, Type type)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Compares exact runtime types, so subclasses do not match: a Duct tested against
            // typeof(MEPCurve) returns false. A null type returns false rather than throwing.
            return type != null && (elem.GetType() == type);
        }

        /// <summary>
        /// 元素是否属于指定类型
        /// </summary>
        /// <param name="elem">元素对象</param>
        /// <param name="category">指定类别</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCategory(this Element elem, BuiltInCategory category)
        {
            // This method only asserts non-null, unlike the others here, which also require a
            // valid object; the built-in category is then compared directly.
            Common.ArgumentHelperExtensions.AssertNotNull(elem, nameof(elem));
            var cat = elem.GetBuiltInCategory();
            return (cat == category);
        }

        /// <summary>
        /// 判断是否属于指定类别
        /// </summary>
        /// <param name="elem">元素对象</param>
        /// <param name="categories">多个指定类别的枚举</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOneOfCategories(this Element elem, ICollection<BuiltInCategory> categories)
        {
            // An element without a category returns false before the category lookup. INVALID is
            // excluded explicitly, so an element whose category maps to INVALID never matches,
            // even if the collection contains INVALID.
            if (elem.Category == null)
            {
                return false;
            }
            var cat = elem.GetBuiltInCategory();
            return (cat != BuiltInCategory.INVALID && categories.Contains(cat));
        }

        /// <summary>
        /// 判断构件是否含有定位线
        /// </summary>
        /// <param name="elem">元素对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLocationLine(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // True only when the location is a LocationCurve whose curve is a straight Line; arcs,
            // point-located and unlocated elements all return false.
            return (elem.Location is LocationCurve lc) && (lc.Curve is Line);
        }

        /// <summary>
        /// 获取构件机电专业
        /// </summary>
        /// <param name="elem">元素实例</param>
        /// <returns>机电专业名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NorneRixDomain GetNaiveDomain(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));

            // The first matching test wins. The four category sets do not overlap, so each
            // category maps to exactly one domain. For example, OST_Sprinklers fails
            // IsOfMechanical and passes IsOfPlumbing, giving Plumbing. Anything outside all four
            // lists gives Undefined.
            if (elem.IsOfMechanical())
            {
                return NorneRixDomain.Mechanical;
            }
            else if (elem.IsOfPlumbing())
            {
                return NorneRixDomain.Plumbing;
            }
            else if (elem.IsOfCableTray())
            {
                return NorneRixDomain.CableTray;
            }
            else if (elem.IsOfConduit())
            {
                return NorneRixDomain.Conduit;
            }
            else
            {
                return NorneRixDomain.Undefined;
            }
        }

        /// <summary>
        /// 机电管线，不包含保温隔热层
        /// </summary>
        /// <param name="elem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepMainElem(this Element elem)
        {
            // 使用下面语句可以过滤掉机电管线的保温隔热层
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Relies on the MEPCurve base type, so flexible ducts and pipes count as main elements
            // here, while they fail IsRegularMep, which lists four concrete classes.
            return ((elem is MEPCurve) && !(elem is InsulationLiningBase));
        }

        /// <summary>
        /// 机电普通管线，不包含保温等
        /// </summary>
        /// <param name="elem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRegularMep(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Lists only the four straight MEP classes, so flexible ducts and pipes, and any other
            // MEPCurve subclass, return false.
            return elem is Duct || elem is Pipe || elem is CableTray || elem is Conduit;
        }

        /// <summary>
        /// 机电管件
        /// </summary>
        /// <param name="elem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepFitting(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Both conditions must hold: a fitting category on an element that is not a
            // FamilyInstance returns false.
            if (elem is FamilyInstance)
            {
                switch (elem.GetBuiltInCategory())
                {
                    case BuiltInCategory.OST_DuctFitting:
                    case BuiltInCategory.OST_PipeFitting:
                    case BuiltInCategory.OST_CableTrayFitting:
                    case BuiltInCategory.OST_ConduitFitting:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 机电设备附件类型的过滤器
        /// </summary>
        /// <param name="elem">图元实例</param>
        /// <returns>是否匹配</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepAccessory(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            if (elem is FamilyInstance)
            {
                // Besides pipe and duct accessories, this set also accepts mechanical equipment,
                // sprinklers and duct terminals, so it is wider than its name suggests.
                switch (elem.GetBuiltInCategory())
                {
                    case BuiltInCategory.OST_PipeAccessory:
                    case BuiltInCategory.OST_DuctAccessory:
                    case BuiltInCategory.OST_MechanicalEquipment:
                    case BuiltInCategory.OST_Sprinklers:
                    case BuiltInCategory.OST_DuctTerminal:
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 属于暖通专业，图元
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOfMechanical(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            switch (elem.GetBuiltInCategory())
            {
                // Flexible ducts and mechanical equipment are grouped with ducts under the
                // mechanical discipline.
                case BuiltInCategory.OST_DuctCurves:
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_DuctTerminal:
                case BuiltInCategory.OST_DuctAccessory:
                case BuiltInCategory.OST_FlexDuctCurves:
                case BuiltInCategory.OST_MechanicalEquipment:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 属于给排水专业，图元
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOfPlumbing(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            switch (elem.GetBuiltInCategory())
            {
                // Plumbing fixtures and sprinklers are grouped with pipes, so GetNaiveDomain
                // reports them as Plumbing.
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_PipeAccessory:
                case BuiltInCategory.OST_FlexPipeCurves:
                case BuiltInCategory.OST_PlumbingFixtures:
                case BuiltInCategory.OST_Sprinklers:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 属于电专业桥架
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOfCableTray(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            switch (elem.GetBuiltInCategory())
            {
                // Only trays and tray fittings are listed here; cable tray accessories are not.
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_CableTrayFitting:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 属于电专业电气管线
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOfConduit(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            switch (elem.GetBuiltInCategory())
            {
                // Conduits and conduit fittings only, mirroring the cable tray test above.
                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_ConduitFitting:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 构件是否具有明确方向
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasDefiniteDirection(this Element elem)
        {
            // 有预定义方向的构件，具有明确方向
            if (elem != null && elem.IsValidObject)
            {
                // Straight MEP curves carry a direction by definition. Null or invalid elements
                // return false instead of asserting, unlike most methods here.
                if (elem.IsRegularMep())
                {
                    return true;
                }
                if (elem is FamilyInstance fi)
                {
                    // Unions, transitions, flanges and caps are accepted by family predicate
                    // before any connector geometry is examined.
                    if (FamilyInstancePredicates.IsMepUnion(fi) || 
                        FamilyInstancePredicates.IsMepTransition(fi) || 
                        FamilyInstancePredicates.IsPlumbingFlange(fi) ||
                        FamilyInstancePredicates.IsMepCap(fi))
                    {
                        return true;
                    }
                    // 自带两个竖直相对的连接件的构件，认为具有明确方向，第一排除法兰
                    var cons = fi.GetConnectors(ConnectorType.End);
                    // Needs exactly two end connectors whose Z bases are parallel within
                    // Constants.AngleTolerance. A tee with three end connectors fails the count
                    // test, and an elbow whose two connectors point at right angles fails the
                    // parallel test; both return false.
                    if (cons.Count == 2 && XyzExtensions.IsParallelTo(cons[0].BasisZ(), cons[1].BasisZ(), Constants.AngleTolerance))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 属于墙的构件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCategoryWall(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            var cat = elem.GetBuiltInCategory();
            // The element needs a wall or stacked-wall category and a curve location; a
            // wall-category element located by a point returns false.
            return ((cat == BuiltInCategory.OST_Walls || cat == BuiltInCategory.OST_StackedWalls) && (elem.Location is LocationCurve));
        }

        /// <summary>
        /// 是普通墙构件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNotCurtainWall(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // The && short-circuit ensures the cast to Wall runs only after IsCLRWall has
            // confirmed the type, so WallType is never read from a null reference.
            return elem.IsCLRWall() && !((elem as Wall).WallType.Kind == WallKind.Curtain);
        }

        /// <summary>
        /// 是墙类别构件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCLRWall(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            return elem is Wall;
        }

        /// <summary>
        /// 直墙，墙定位线为直线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsStraightWall(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Four gates in turn: a wall category with a curve location, the Wall CLR type, a Line
            // as the location curve, and a line direction that is horizontal within
            // Constants.AngleTolerance. Arc walls stop at the Line cast and return false.
            if (elem.IsCategoryWall())
            {
                if (elem is Wall)
                {
                    var lc = elem.Location as LocationCurve;
                    if (lc != null)
                    {
                        var curve = lc.Curve as Line;
                        if (curve != null)
                        {
                            return curve.Direction.IsHorizontal(Constants.AngleTolerance);
                        }
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 属于楼板
        /// 为了与楼板边分离，不能使用
        /// elem is Floor。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFloor(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            var cat = elem.GetBuiltInCategory();
            return cat == BuiltInCategory.OST_Floors;
        }

        /// <summary>
        /// 属于楼板或楼板边
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFloorOrSlabEdge(this Element elem)
        {
            // IsFloor runs first and performs the validity assertion; the SlabEdge type test is
            // reached only when the element is not in the floor category.
            return elem.IsFloor() || elem is SlabEdge;
        }

        /// <summary>
        /// 属于天花板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCeiling(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            return elem is Ceiling;
        }

        /// <summary>
        /// 属于屋顶
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRoof(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Only footprint and extrusion roofs are matched by CLR type; other roof classes
            // return false.
            return elem is FootPrintRoof || elem is ExtrusionRoof;
        }

        /// <summary>
        /// 属于柱，包括构造柱
        /// 应先确认elem非空且有效
        /// </summary>
        /// <param name="elem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsColumn(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Accepts both structural and architectural column categories, but only on
            // FamilyInstance elements.
            return (elem is FamilyInstance fi) && 
                ((fi.GetBuiltInCategory() == BuiltInCategory.OST_StructuralColumns) || 
                (fi.GetBuiltInCategory() == BuiltInCategory.OST_Columns));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsVerticalColumn(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            if (elem.IsColumn())
            {
                if (elem.Location is LocationCurve lc)
                {
                    // Curve-based columns must lie on a Line that is vertical within a fixed
                    // 1e-05, not Constants.AngleTolerance, so slanted or curved columns return
                    // false.
                    return (lc.Curve is Line line) && line.Direction.IsVertical(1e-05);
                }
                else
                {
                    // 其它族实例没有定位曲线是个定位点
                    return elem.Location is LocationPoint;
                }
            }

            return false;
        }

        /// <summary>
        /// 属于结构梁
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsStructuralFraming(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            // Beams and braces share this category, so the test alone does not tell them apart;
            // IsHorizontalStructuralFraming narrows it by direction.
            return (elem is FamilyInstance fi) && (fi.GetBuiltInCategory() == BuiltInCategory.OST_StructuralFraming); 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHorizontalStructuralFraming(this Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
            if (elem.IsStructuralFraming())
            {
                var lc = elem.Location as LocationCurve;
                if (lc != null)
                {
                    var curve = lc.Curve as Line;
                    // Curved framing fails the Line cast and returns false; straight members pass
                    // only when their direction is horizontal within Constants.AngleTolerance.
                    return curve != null ? curve.Direction.IsHorizontal(Constants.AngleTolerance) : false;
                }
                return false;
            }
            return false;
        }
    }
}
