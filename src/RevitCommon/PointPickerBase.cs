/*
 * Base for point pickers: it holds the snap modes offered while picking, which default to every
 * mode in ALL_SNAP_TYPES, and a list for picked points shared through one read-only reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SystemException=System.Exception;

namespace RevitCommon
{
    /// <summary>
    /// 拾取员基类
    /// </summary>
    public abstract class PointPickerBase : PickerBase
    {
        /// <summary>
        /// Bitwise OR of the ObjectSnapTypes flags, so one value enables all ten snap kinds at
        /// once.
        /// </summary>
        public const ObjectSnapTypes ALL_SNAP_TYPES =
            ObjectSnapTypes.Endpoints |//控制点
            ObjectSnapTypes.Intersections |//交点
            ObjectSnapTypes.Midpoints |//中点
            ObjectSnapTypes.Centers |//中心点
            ObjectSnapTypes.Nearest |//最近点
            ObjectSnapTypes.Points |//重合点
            ObjectSnapTypes.Perpendicular |//垂足
            ObjectSnapTypes.Tangents |//切点
            ObjectSnapTypes.WorkPlaneGrid |//工作平面
            ObjectSnapTypes.Quadrants;//象限点

        /// <summary>
        /// 允许捕捉的类型。默认全选。
        /// </summary>
        public ObjectSnapTypes SnapTypes { get; set; } = ALL_SNAP_TYPES;
        /// <summary>
        /// The property has no setter, but the list itself can still be added to or cleared.
        /// </summary>
        public List<XYZ> PickedPoints { get; } = new List<XYZ>();
        [Obsolete("不再需要这个属性，是否允许拾取锁定的图元由 Filter 或 Predicates 决定")]
        public bool AllowPinned { get; set; }


        public PointPickerBase(UIDocument uiDoc) : base(uiDoc)
        {
        }
    }
}
