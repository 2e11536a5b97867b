/*
 * Exposes result record helpers as extension methods on IResultRecord, most of them forwarding
 * directly to ResultRecordUtils or LocateUtils. The obsolete ShowPositioning still does its own
 * work. It takes the union bounding box of the record's elements in a view and enlarges it by a
 * factor chosen by view type and purpose. It then zooms the open UI view to that box and refreshes
 * all open views.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// <see cref="IResultRecord" /> 的扩展类。
    /// </summary>
    public static class ResultRecordExtensions
    {
        /// <summary>
        /// 获取包装的图元集合。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <returns>图元集合。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static IList<ElemWrap> GetElemWraps(this IResultRecord resultRecord)
        {
            // Forwards to ResultRecordUtils; the other one-line methods in this class likewise
            // hand off to their matching helper.
            return ResultRecordUtils.GetElemWraps(resultRecord);
        }


        /// <summary>
        /// 获取图元的组合包围盒。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <param name="view">视图，为 null 则获取模型包围盒。</param>
        /// <returns>包围盒。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static BoundingBoxXYZ GetUnionBoundingBox(
            this IResultRecord resultRecord,
            View view = null)
        {
            return ResultRecordUtils.GetUnionBoundingBox(resultRecord, view);
        }


        /// <summary>
        /// 获取图元的交集包围盒。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <returns>包围盒。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static BoundingBoxXYZ GetIntersectionBoundingBox(
            this IResultRecord resultRecord)
        {
            return ResultRecordUtils.GetIntersectionBoundingBox(resultRecord);
        }


        /// <summary>
        /// 选中图元。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <param name="view"><see cref="View" /> 实例。</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static void SelectHostElems(this IResultRecord resultRecord, View view)
        {
            LocateUtils.SelectHostElems(resultRecord, view);
        }


        /// <summary>
        /// 显示定位。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <param name="view"><see cref="View" /> 实例。</param>
        /// <param name="isExporting">用于导出。
        /// 若为 true，则留白较少，避免图框过窄而放不下图片。若为 false，则留白较多，便于观察。</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
[System.Obsolete("使用 LocateUtils.ShowZoomFit")]
public static void ShowPositioning(
            this IResultRecord resultRecord,
            View view,
            bool isExporting)
        {
            // Both arguments are asserted non-null. If the record has no box in this view, or the
            // view yields no UIView, the method returns silently without zooming.
            resultRecord.AssertNotNull(nameof (resultRecord));
            
            view.AssertNotNull(nameof (view));
            
            BoundingBoxXYZ bd = resultRecord.GetUnionBoundingBox(view);
            
            if (bd == null)
            {
                return;
            }
            
            UIView uiView = view.GetUiView(true, true);
            
            if (uiView == null)
            {
                return;
            }
            
            // The factor sets how much margin surrounds the elements: 3D views use 0.9 when
            // exporting and 3 otherwise, other views 1.2 and 4. The smaller export values keep the
            // framed region tight enough for the picture frame.
            if (view is View3D)
            {
                // 轴测图
                bd.Scale(isExporting ? 0.9 : 3);
            }
            else
            {
                // 立面、剖面、平面
                bd.Scale(isExporting ? 1.2 : 4);
            }
            
            // The scaled box's corners define the rectangle the view zooms to and centres on.
            uiView.ZoomAndCenterRectangle(bd.Min, bd.Max);
            
            // Refreshes every open view so the new zoom shows at once.
            Workspace.UiDoc.UpdateAllOpenViews();
        }


        /// <summary>
        /// 获取图片。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <returns>图片。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static IList<string> GetImages(this IResultRecord resultRecord)
        {
            return ResultRecordUtils.GetImages(resultRecord);
        }


        /// <summary>
        /// 获取截图。
        /// </summary>
        /// <param name="resultRecord"><see cref="IResultRecord" /> 实例。</param>
        /// <returns>截图文件路径。</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static string GetCapturedImage(this IResultRecord resultRecord)
        {
            return ResultRecordUtils.GetCapturedImage(resultRecord);
        }
    }
}
