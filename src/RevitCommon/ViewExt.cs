using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    /// View类扩展方法
    /// <para>如果一个类已经定义了<see cref="object.Equals(object)"/>方法，然后您为原始类创建另一个称为 Equals 的方法（但使用的是不同的签名），该方法将不会被调用。然而，编译器将会导致一个warning。 </para>
    /// <para>更多疑难解答可以参考：http://msdn.microsoft.com/zh-cn/library/bb384936.aspx</para>
    /// </summary>
    public static class ViewExt
    {
        /// <summary>
        /// 判断Element是否是普通视图（非导向视图，明细表视图，内建体环境）
        /// </summary>
        /// <param name="e">Element</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsRegularView(this Element e)
        {
            // Every member of this class forwards to ViewUtil or UiViewUtil, so any behaviour
            // change belongs there.
            return ViewUtil.IsRegularView(e);
        }

        /// <summary>
        /// 根据视图获取UIView
        /// <para>https://thebuildingcoder.typepad.com/blog/2017/12/get-uidocument-uiview-for-view-or-document.html#7 </para>
        /// </summary>
        /// <param name="view"></param>
        /// <param name="allowActiveView">允许返回当前激活的UIView</param>
        /// <param name="allowActiveDoc">允许返回当前激活文档的UIView</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIView GetUiView(View view, Boolean allowActiveView, Boolean allowActiveDoc)
        {
            // The two flags decide whether the active view or the active document's view may be
            // returned.
            return ViewUtil.GetUiView(view, allowActiveView, allowActiveDoc);
        }

        /// <summary>
        /// 取消视图隔离
        /// </summary>
        /// <param name="view"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CancelIsolate(View view)
        {
            ViewUtil.CancelIsolate(view);
        }

        /// <summary>
        /// 判断指定视图是否为活动视图
        /// </summary>
        /// <param name="view">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsActive(this View view)
        {
            return ViewUtil.IsActive(view);
        }

        /// <summary>
        /// 关闭指定视图
        /// </summary>
        /// <param name="view">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean Close(this View view)
        {
            // The return value reports whether the view was closed.
            return ViewUtil.Close(view);
        }

        /// <summary>
        /// 判断指定视图是否被打开
        /// </summary>
        /// <param name="view">指定视图</param>
        /// <param name="allowSwitchDoc">允许切换文档的视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsOpened(this View view, Boolean allowSwitchDoc = false)
        {
            // allowSwitchDoc defaults to false, so by default only the active document is
            // searched.
            return ViewUtil.IsOpened(view, allowSwitchDoc);
        }

        /// <summary>
        /// 根据指定视图获取UiView，判断视图是否打开，并将 UIView 设置为活动对象
        /// </summary>
        /// <param name="view">指定视图</param>
        /// <param name="allowSwitchDoc">允许切换文档的视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean SetActive(this View view, Boolean allowSwitchDoc = false)
        {
            // allowSwitchDoc defaults to false, as in IsOpened.
            return ViewUtil.SetActive(view, allowSwitchDoc);
        }

        /// <summary>
        /// 判断 ElementId 是否在视图中可见，不允许启用 Revit API 冲突检查监控器。
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="id">ElementId</param>
        /// <returns>布尔类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsVisible(this View view,ElementId id)
        {
            // Must not be called while the Revit API conflict-check monitor is enabled.
            return ViewUtil.IsVisible(view, id);
        }
        /// <summary>
        /// 判断 Element 是否在视图中可见，不允许启用 Revit API 冲突检查监控器。
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="elem">Element</param>
        /// <returns>布尔类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsVisible(this View view, Element elem)
        {
            return ViewUtil.IsVisible(view,elem);
        }

        /// <summary>
        /// 判断数组中所有 ElementId 是否都在视图中可见，不允许启用 Revit API 冲突检查监控器。
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="ids">ElementId数组</param>
        /// <returns>布尔类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsAllVisible(this View view,params ElementId[] ids)
        {
            // Returns true only when every id passed is visible.
            return ViewUtil.IsAllVisible(view, ids);
        }

        /// <summary>
        /// 判断数组中所有Element是否都在视图中可见，不允许启用 Revit API 冲突检查监控器。
        /// </summary>
        /// <param name="view">当前视图</param>
        /// <param name="elems">Element数组</param>
        /// <returns>布尔类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsAllVisible(this View view,params Element[] elems)
        {
            return ViewUtil.IsAllVisible(view, elems);
        }

        /// <summary>
        /// 将视图中的屏幕坐标转换为模型空间中的XYZ
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="point">视图中的屏幕坐标</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ ScreenToWorld(View view,System.Drawing.Point point)
        {
            // The point is in the view's screen coordinates; the result is in model coordinates.
            return ViewUtil.ScreenToWorld(view, point);
        }

        /// <summary>
        /// 获取视图中可见元素
        /// <para>不包括链接文件和导入实例中的元素</para>
        /// </summary>
        /// <param name="v">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ElementId> GetVisibleIds(this View v)
        {
            // Elements in linked files and import instances are left out.
            return ViewUtil.GetElemIds(v);
        }

        /// <summary>
        /// 获取视图中可见元素
        /// <para>不包括链接文件和导入实例中的元素</para>
        /// </summary>
        /// <param name="v">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetVisibleElems(this View v)
        {
            // Elements in linked files and import instances are left out.
            return ViewUtil.GetElems(v);
        }

        /// <summary>
        /// 获取视图中可见LocationPoint/LocationCurve元素
        ///<para>不包括链接文件和导入实例中的元素</para>
        /// </summary>
        /// <param name="v">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetLocationElems(View v)
        {
            // Only elements whose location is a point or a curve are returned.
            return ViewUtil.GetLocationElems(v);
        }

        /// <summary>
        /// 获取视图框可见范围中心XYZ
        /// </summary>
        /// <param name="v">指定视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ VisibleCenter(this View v)
        {
            return ViewUtil.VisibleCenter(v);
        }

        /// <summary>
        /// 获取视图中可见状态下的正方形左下角XYZ和右上角XYZ
        /// </summary>
        /// <param name="v">真实的View视图</param>
        /// <param name="uiv">UIView视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> SquareCorners(this View v, UIView uiv)
        {
            // The argument order is reversed for UiViewUtil, which takes the UI view first.
            return UiViewUtil.SquareCorners(uiv, v);
        }

        /// <summary>
        /// 获取楼层平面视图/天花板平面视图中基于标高的可视范围。
        /// </summary>
        /// <param name="vPlan">指定一个平面视图</param>
        /// <param name="floorHeight">楼层高度(建议最大值为11，最小值为0.4)</param>
        /// <returns>基于标高的可视范围</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<Double, Double> GetPlanRange(this ViewPlan vPlan, Double floorHeight = 11)
        {
            // floorHeight defaults to 11 and is advised to stay between 0.4 and 11.
            return ViewUtil.GetPlanRange(vPlan, floorHeight);
        }

        /// <summary>
        /// 获取楼层平面视图中基于标高的可视范围。
        /// <para><see cref="GetPlanRange(ViewPlan, double)"/></para>
        /// </summary>
        /// <param name="vPlan">指定一个平面视图</param>
        /// <param name="floorHeight">楼层高度(建议最大值为11,最小值为0.4)</param>
        /// <returns>基于标高的可视范围</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<Double, Double> GetFloorPlanRange(this ViewPlan vPlan, Double floorHeight = 11)
        {
            // Same floorHeight rule as GetPlanRange, applied to floor plan views.
            return ViewUtil.GetFloorPlanRange(vPlan, floorHeight);
        }

        /// <summary>
        /// 获取天花板平面视图中基于标高的可视范围。
        /// <para><see cref="GetPlanRange(ViewPlan, double)"/></para>
        /// </summary>
        /// <param name="vPlan">指定一个平面视图</param>
        /// <param name="floorHeight">楼层高度(建议最大值为11,最小值为0.4)</param>
        /// <returns>基于标高的可视范围</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<Double, Double> GetCeilingPlanRange(this ViewPlan vPlan, Double floorHeight = 11)
        {
            // Same floorHeight rule as GetPlanRange, applied to ceiling plan views.
            return ViewUtil.GetCeilingPlanRange(vPlan, floorHeight);
        }

        /// <summary>
        /// 判断视图是否有有效的草图平面
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="viewDir">平面表达式</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean HasSketchPlane(this View view,XYZ viewDir=null)
        {
            // viewDir may be null; it is passed through unchanged.
            return ViewUtil.HasSketchPlane(view,viewDir);
        }

        /// <summary>
        /// 判断是否是楼层平面视图/天花板平面视图
        /// </summary>
        /// <param name="v">视图</param>
        /// <returns>布尔类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean IsPlanSection(View v)
        {
            // Not declared as an extension method, so it must be called as
            // ViewExt.IsPlanSection(v).
            return ViewUtil.IsPlanSection(v);
        }

        /// <summary>
        /// <para>取消三维视图的剖面框</para>
        /// <para>https://thebuildingcoder.typepad.com/blog/2014/10/floor-slab-boundary-walls-and-thickness.html#7</para>
        /// </summary>
        /// <param name="view3d"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CancelSection(View3D view3d)
        {
            // Turns off the section box of the 3D view.
            ViewUtil.CancelSection(view3d);
        }

        /// <summary>
        /// 获取三维视图中剖面框边界内的Element
        /// </summary>
        /// <param name="view3d">三维视图</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetSectionBoxElement(this View3D view3d)
        {
            // Returns the elements that lie within the section box bounds.
            return ViewUtil.GetSectionBoxElement(view3d);
        }
    }
}
