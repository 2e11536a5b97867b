/*
 * Exposes view helpers as extension methods on View, ViewPlan and View3D. Each member is a
 * one-line forward to ViewUtils, or to AvfUtils for the spatial field manager, and passes its
 * arguments through unchanged. Any validation, null handling and result therefore comes from those
 * classes. The members share no state and need no particular call order. When the caller gives no
 * floorHeight, the plan-range helpers pass 11 to ViewUtils.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Wintellect.PowerCollections;
using Common;
using ARDB = Autodesk.Revit.DB;
using ARUI = Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace RevitCommon
{
  /// <summary>
  /// Each member is marked NoInlining, so the JIT keeps every wrapper as its own call rather than
  /// folding it into the caller.
  /// </summary>
  public static class ViewExtensions
  {
    /// <summary>
    /// 获取视图所属的族。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static ViewFamily GetViewFamily( this View view )
    {
      return ViewUtils.GetViewFamily( view );
    }

    /// <summary>
    /// 获取视图所属的族名称。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetViewFamilyName( this View view )
    {
      return ViewUtils.GetViewFamilyName( view );
    }

    /// <summary>
    /// 获取视图对应的用户界面视图。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static UIView GetUiView( this View view,
      bool allowActiveView, bool allowActiveDoc )
    {
      // Both flags go unchanged to ViewUtils.GetUiView, and this wrapper does nothing with them
      // itself.
      return ViewUtils.GetUiView( view, allowActiveView, allowActiveDoc );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void CancelIsolate( this View view )
    {
      ViewUtils.CancelIsolate( view );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsActive( this View view )
    {
      return ViewUtils.IsActive( view );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool Close( this View view )
    {
      return ViewUtils.Close( view );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsOpened( this View view )
    {
      return ViewUtils.IsOpened( view );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool SetActive( this View view )
    {
      return ViewUtils.SetActive( view );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsHostElemVisible( this View view, ElementId id )
    {
      return ViewUtils.IsHostElemVisible( view, id );
    }

    /// <summary>
    /// This overload takes the element itself instead of its id, and each overload forwards to the
    /// matching ViewUtils overload.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsHostElemVisible(
      this View view, Element elem )
    {
      return ViewUtils.IsHostElemVisible( view, elem );
    }

    /// <summary>
    /// 指定的所有元素的 ID 是否全部可见。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsAllVisible(
      this View view, ICollection<ElementId> ids )
    {
      // The check covers the whole collection at once. This overload takes ids, and the next one
      // takes ElemWrap values.
      return ViewUtils.IsAllVisible( view, ids );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsAllVisible( this View view,
      IEnumerable<ElemWrap> elems )
    {
      return ViewUtils.IsAllVisible( view, elems );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static XYZ ScreenToWorld(
      this View view, Point point )
    {
      // Point here is System.Drawing.Point through the alias at the top of the file, so callers
      // pass integer screen coordinates rather than a Revit XYZ.
      return ViewUtils.ScreenToWorld( view, point );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IEnumerable<ElementId> GetVisibleIds( this View v )
    {
      // The ids come from ViewUtils.GetElemIds, while GetVisibleElems uses ViewUtils.GetElems, so
      // ids and elements come from separate calls.
      return ViewUtils.GetElemIds( v );
    }

    /// <summary>
    /// 获取当前视图中可见的元素。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IEnumerable<Element> GetVisibleElems( this View v )
    {
      return ViewUtils.GetElems( v );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IEnumerable<Element> GetLocationElems( this View v )
    {
      return ViewUtils.GetLocationElems( v );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static XYZ VisibleCenter( this View v )
    {
      return ViewUtils.VisibleCenter( v );
    }


    #region ====  平面和立面相关的方法 ====

    /// <summary>
    /// 获取楼层平面视图和天花板平面视图的剖切范围。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pair<double, double> GetPlanRange(
      this ViewPlan vPlan, double floorHeight = 11 )
    { return ViewUtils.GetPlanRange( vPlan, floorHeight ); }

    /// <summary>
    /// 获取楼层平面视图的标高的底部和顶部的偏移距离。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pair<double, double> GetFloorPlanRange(
      this ViewPlan vPlan, double floorHeight = 11.0 )
    { return ViewUtils.GetFloorPlanRange( vPlan, floorHeight ); }

    /// <summary>
    /// 获取天花板平面的标高的底部和顶部的偏移距离。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pair<double, double> GetCeilingPlanRange(
      this ViewPlan vPlan, double floorHeight = 11.0 )
    { return ViewUtils.GetCeilingPlanRange( vPlan, floorHeight ); }

    #endregion // ==== 平面和立面相关的方法 ====


    #region ====  视图方向相关的方法 ====

    /// <summary>
    /// 视图是否存在绘制基准平面。
    /// </summary>
    /// <param name="view">视图实体。</param>
    /// <param name="viewDir">提供该视图的视图方向。</param>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool HasSketchPlane( this View view,
      XYZ viewDir = null )
    { return ViewUtils.HasSketchPlane( view, viewDir ); }

    /// <summary>
    /// The view is a plain parameter without this, so the method is called as
    /// ViewExtensions.IsPlanSection(v) rather than on a view instance.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsPlanSection( View v )
    { return ViewUtils.IsPlanSection( v ); }

    #endregion // ==== 视图方向相关的方法 ====


    #region ====  三维视图相关的方法 ====

    /// <summary>
    /// 取消三维视图的截面。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static void CancelSection( this View3D view3d )
    { ViewUtils.CancelSection( view3d ); }

    /// <summary>
    /// 获取当前三维视图被启用截面框的几何图形。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IList<Element> GetSectionBoxElements(
      this View3D view3d )
    { return ViewUtils.GetSectionBoxElements( view3d ); }

    /// <summary>
    /// 是否为该文档下特有的 3D 视图（文档默认创建）。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsDefaultView3d( this View3D view3d )
    {
      return ViewUtils.IsDefaultView3d( view3d );
    }

    #endregion // ==== 三维视图相关的方法 ====


    #region ====  视图中的链接模型 ====

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IList<RevitLinkInstance> GetLinkInstances(
      this View view )
    {
      return ViewUtils.GetLinkInstances( view );
    }

    #endregion // ==== 视图中的链接模型 ====


    #region ====  视图光线投射 (RayCast) ====

    /// <summary>
    /// 在当前视图中的 2D 屏幕点进行光线投射。
    /// </summary>
    /// <param name="view">视图实体。</param>
    /// <param name="screenPoint">当前视图平面的一个坐标点，单位是像素坐标（Screen）。</param>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static ReferenceWithContext GetRaycastContext(
      this View view, Point screenPoint )
    {
      // This is the single-result form and forwards to ViewUtils.GetRayCastContext.
      // GetRayCastContexts below returns a list for the same screen point.
      return ViewUtils.GetRayCastContext( view, screenPoint );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IList<ReferenceWithContext> GetRayCastContexts(
      this View view, Point screenPoint )
    {
      return ViewUtils.GetRayCastContexts( view, screenPoint );
    }

    #endregion // ==== 视图光线投射 ====


    #region ====  视图辅助对象 (ViewExportContext) ====


    [MethodImpl( MethodImplOptions.NoInlining )]
    public static ViewExportContext GetExportContext(
      this View view )
    {
      return ViewUtils.GetExportContext( view );
    }

    #endregion // ==== 视图辅助对象 ====


    /// <summary>
    /// 获取视图的分析模型空间字段管理器，不存在时则创建。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static ARDB.Analysis.SpatialFieldManager GetOrCreateSpatialFieldManager(
      this View view )
    {
      // This is the only member that forwards to AvfUtils rather than ViewUtils.
      return AvfUtils.GetOrCreateSpatialFieldManager( view );
    }

    /// <summary>
    /// 是否能放置标记。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsTagable( this View view, bool createSketchPlane = true )
    {
      // createSketchPlane defaults to true when omitted and goes unchanged to ViewUtils.IsTagable.
      return ViewUtils.IsTagable( view, createSketchPlane );
    }

    /// <summary>
    /// 是否为平面视图。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsPlaneView( this View view )
    {
      return ViewUtils.IsPlaneView( view );
    }

    /// <summary>
    /// 是否为剖面视图。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool IsSectionView( this View view )
    {
      return ViewUtils.IsSectionView( view );
    }

    /// <summary>
    /// 获取视图样板。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static View GetTemplateView( this View view )
    {
      return ViewUtils.GetTemplateView( view );
    }
  }
}
