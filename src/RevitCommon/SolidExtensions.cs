using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI.Selection;
using System.Collections;
using Wintellect.PowerCollections;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Adds extension methods to the Solid class.
    /// </summary>
    public static class SolidExtensions
    {
        /// <summary>
        /// 是否是一个合法的固体。由GetEdges 是否为空决定。
        /// </summary>
        /// <param name="solid">The solid to be queried.</param>
        /// <returns>True if the solid has integrity (It has edges), false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValid(Solid solid)
        {
            solid.AssertNotNull("solid");
            // Validity is judged by the solid having edges, as stated above.
            return SolidUtilities.IsValid(solid);
        }

        /// <summary>
        /// 通过给定的法线方向从几何体找到匹配的平面集合，通过夹角
        /// 来判断是否匹配，需要指定是否包含相反方向的面。
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="normal"></param>
        /// <param name="includeOpposite"></param>
        /// <param name="angleTolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetFacesByNormalDirection(this Solid solid,
            XYZ normal, bool includeOpposite, double angleTolerance = Constants.AngleTolerance)
        {
            // The angleTolerance is in radians. The default is 0.1 degree.
            return SolidUtilities.GetFacesByNormalDirection(solid, normal, includeOpposite, angleTolerance);
        }

        /// <summary>
        /// 固体与射线的交集（射线相交于XYZ,固体的封闭面相交于Face）
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RPair<XYZ, Face>> FacesIntersectWithCurve(this Solid solid, Curve line)
        {
            return SolidUtilities.FacesIntersectWithCurve(solid, line);
        }

        /// <summary>
        /// 固体在指定方向上的最小边界（投影点，封闭面）和最大边界（投影点，封闭面）
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="dir"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> ClosestFarthestPoints(Solid solid, XYZ dir, int num = 100)
        {
            return SolidUtilities.ClosestFarthestPoints(solid, dir, num);
        }

        /// <summary>
        /// 多个固体在制定方向上的最小边界（投影点，封闭面）和最大边界（投影点，封闭面）
        /// </summary>
        /// <param name="solids"></param>
        /// <param name="dir"></param>
        /// <param name="num"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> ClosestFarthestPoints(this IEnumerable<Solid> solids, XYZ dir, int num = 100)
        {
            // An empty sequence is rejected, so there is always at least one pair to start from.
            solids.AssertNotNullOrEmpty("solids");         
            Pair<XYZ, XYZ> points = new Pair<XYZ,XYZ>();
            foreach (var item in solids)
            {
                var pts = SolidUtilities.ClosestFarthestPoints(item, dir, num);
                // A null slot is filled by the first solid. After that, the point with the
                // smallest projection on dir is kept as First, and the one with the largest as
                // Second.
                if (points.First == null || XyzPointUtils.PointCompareTo(pts.First, points.First, dir) < 0)
                {
                    points.First = pts.First;                   
                }
                if (points.Second == null || XyzPointUtils.PointCompareTo(pts.Second, points.Second, dir) > 0)
                {
                    points.Second = pts.Second;                    
                }
            }
            return points;
        }

        /// <summary>
        /// 将固体边界分割成数目为num的平行面和数目为num的点(近似算法)
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> GetParamPoints(this Solid solid, int num = 100)
        {
            // num sets how many sample points are taken. A larger value gives a finer result but
            // costs more time.
            return SolidUtilities.GetParamPoints(solid, num);
        }

        /// <summary>
        /// 两个固体的体积相交
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid Intersect(this Solid solid, Solid other)
        {
            return SolidUtilities.Intersect(solid, other);
        }
    }
}
