using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// Plane的包装类
    /// </summary>
    public static class PlaneRevit
    {
        /// <summary>
        /// 通过法线和原点创建平面。
        /// </summary>
        /// <param name="normal"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            // Each factory hands straight to the matching Plane static. Creating planes in this
            // one place keeps callers independent of the platform factory.
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// 通过三个点创建平面。
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            // The three points must not lie on one line, or no plane is defined.
            return Plane.CreateByThreePoints(point1,point2,point3);
        }

        /// <summary>
        /// 通过原点和两个轴向量创建平面。
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="basisX"></param>
        /// <param name="basisY"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            // The normal of the created plane follows basisX cross basisY.
            return Plane.CreateByOriginAndBasis(origin, basisX, basisY);
        }

    }
}
