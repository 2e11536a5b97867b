/*
 * Extension methods on Revit PlanarFace that order two faces by the angle between each face normal
 * and a given direction, build a plane shifted along the face normal, and fetch the face's plane
 * through FaceUtils.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI.Selection;
using Wintellect.PowerCollections;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 平面的扩展方法
    /// </summary>
    public static class PlanarFaceExt
    {
        /// <summary>
        /// 通过面的法向量和OBB的方向向量的夹角进行比较，面的法线和方向都需要进行单位化。
        /// </summary>
        /// <param name="planarFace"></param>
        /// <param name="other"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CompareByAngle(this PlanarFace planarFace, PlanarFace other, XYZ direction)
        {
            // A zero direction has no angle to any normal, so it is rejected before either AngleTo
            // call.
            if (direction.IsZeroLength())
            {
                throw new ArgumentException("direction");
            }
            var angle = planarFace.FaceNormal.AngleTo(direction);
            var angle1 = other.FaceNormal.AngleTo(direction);
            // Orders the faces by how far their normals turn from direction, using the Compare
            // helper from Common on the two angles.
            return angle.Compare(angle1);
        }

        /// <summary>
        /// 按指定方向偏移平面
        /// </summary>
        /// <param name="planarFace"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane OffsetPlane(this PlanarFace planarFace, double distance)
        {
            var normal = planarFace.FaceNormal.Normalize();
            normal *= distance;
            // The normal is made unit length before scaling, so the shift equals distance. For
            // example, normal (0,0,2), distance 3 and origin (1,1,0) give origin (1,1,3), and a
            // negative distance moves against the normal.
            var origin1 = planarFace.Origin + normal;
            return PlaneRevit.CreateByNormalAndOrigin(planarFace.FaceNormal, origin1);
        }

        /// <summary>
        /// 获取Revit多个设计版本通用的方法
        /// </summary>
        /// <param name="planar"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane GetPlane(this PlanarFace planar)
        {
           return FaceUtils.GetPlane(planar);
        }
    }
}
