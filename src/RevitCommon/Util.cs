using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 几何计算与提示框的常用方法。
    /// </summary>
    public static class Util
    {
        #region 几何

        /// <summary>
        /// 能创建的最短线段长度（英尺），即 Revit 的短曲线公差；更短的线段不能创建。
        /// </summary>
        public static double MinLineLength => Constants.ShortCurveTolerance;

        /// <summary>
        /// 两点的中点。
        /// </summary>
        public static XYZ MiddlePointOfTwo(XYZ p, XYZ q)
        {
            p.AssertNotNull(nameof(p));
            q.AssertNotNull(nameof(q));
            return 0.5 * (p + q);
        }

        /// <summary>
        /// 交换两个变量的值。
        /// </summary>
        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// 按 AutoCAD 的任意轴算法，由法向 normal 求出与之正交的 X、Y 轴（单位向量，X、Y、normal 构成右手系）。
        /// 法向接近 Z 轴时以世界 Y 轴、否则以世界 Z 轴为参照，结果只取决于 normal。
        /// </summary>
        public static void GetArbitraryAxes(XYZ normal, out XYZ ax, out XYZ ay)
        {
            normal.AssertNotNull(nameof(normal));
            XYZ n = normal.Normalize();
            const double limit = 1.0 / 64;
            XYZ reference = Math.Abs(n.X) < limit && Math.Abs(n.Y) < limit ? XYZ.BasisY : XYZ.BasisZ;
            ax = reference.CrossProduct(n).Normalize();
            ay = n.CrossProduct(ax).Normalize();
        }

        /// <summary>
        /// 过 pos0、pos1 的直线与过点 pos、法向为 normal 的平面的交点；直线与平面平行时返回 null。
        /// 交点可以在 pos0、pos1 之外。
        /// </summary>
        public static XYZ LinePlaneIntersection(XYZ pos, XYZ normal, XYZ pos0, XYZ pos1)
        {
            XYZ dir = pos1 - pos0;
            double denominator = normal.DotProduct(dir);
            if (Math.Abs(denominator) < Constants.Epsilon * Math.Max(1.0, normal.GetLength() * dir.GetLength()))
            {
                return null;
            }

            double t = normal.DotProduct(pos - pos0) / denominator;
            return pos0 + t * dir;
        }

        #endregion

        #region 提示框

        /// <summary>
        /// 以 Revit 任务对话框显示消息，标题为程序名称。
        /// </summary>
        public static void ShowMessageBox(string message)
        {
            TaskDialog.Show(Locale.Application.AppName, message);
        }

        /// <summary>
        /// 以 Revit 任务对话框显示消息。
        /// </summary>
        public static void ShowTaskDialog(string title, string message)
        {
            TaskDialog.Show(title, message);
        }

        #endregion
    }
}
