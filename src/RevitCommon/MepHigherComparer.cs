/*
 * Orders MEP curves so that the one higher along an up direction sorts first. Insulation or lining
 * elements are replaced by their host, and each curve is reduced to its location-curve midpoint
 * and its end-to-end vector. When the midpoints sit at the same height, the curves are ranked by
 * their angle to the plane normal to the up direction. Equal angles are handed to
 * MepRoughnessComparer.Outside.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 以中点的高度，比较两个管道的高低
    /// 首先要排除一种情况：即两个管道垂线相交
    /// 垂线与第三个方向的夹角，小高大（这也要求管道是直线）
    /// 
    /// 否则：管道端点的垂线是平行的
    /// 按照“高低”排序，就是按照高度排序（运用单调性）
    /// </summary>
    public sealed class MepHigherComparer : IComparer<MEPCurve>
    {
        #region Properties

        private static readonly MepHigherComparer Instance =
            new MepHigherComparer();

        public static MepHigherComparer Default => Instance;

        private readonly XYZ upDir;

        public XYZ UpDir => upDir;

        #endregion

        #region Constructors

        /// <summary>
        /// A null or zero-length up direction falls back to the Z axis, and the stored direction is
        /// always normalized to unit length.
        /// </summary>
        public MepHigherComparer(XYZ upDir = null)
        {
            if (upDir == null || upDir.IsZeroLength())
                upDir = XYZ.BasisZ;
            this.upDir = upDir.Normalize();
        }

        #endregion

        #region Common

        public int Compare(MEPCurve x, MEPCurve y)
        {
            x.AssertValidElement(nameof(x));
            y.AssertValidElement(nameof(y));

            if ((object)x is InsulationLiningBase xInsulation)
                x = xInsulation.GetHost();
            if ((object)y is InsulationLiningBase yInsulation)
                y = yInsulation.GetHost();
            var c1 = (x.Location as LocationCurve).Curve;
            var c2 = (y.Location as LocationCurve).Curve;
            XYZ l1 = c1.GetEndPoint(1) - c1.GetEndPoint(0);
            XYZ l2 = c2.GetEndPoint(1) - c2.GetEndPoint(0);
            XYZ l1Center = (c1.GetEndPoint(0) + c1.GetEndPoint(1)) / 2;
            XYZ l2Center = (c2.GetEndPoint(0) + c2.GetEndPoint(1)) / 2;

            //01.如果垂线共面（与多个方向的夹角，要么同增同减，要么相同）（反则必然不会有相交的，或者平行）
            using (var axis = Autodesk.Revit.DB.Line.CreateUnbound(l1Center, UpDir))

            {
                // Both midpoints are projected onto the up axis through x's midpoint, so only
                // their offset along UpDir remains.
                XYZ pjL1 = l1Center.UnboundProject(axis);
                XYZ pjL2 = l2Center.UnboundProject(axis);

                if (pjL1.IsAlmostEqualTo(pjL2))
                {
                    using (var pln = PlaneRevit.CreateByNormalAndOrigin(UpDir, l1Center))
                    {
                        var a1 = System.Math.Abs(l1.AngleFromPlane(pln));
                        var a2 = System.Math.Abs(l2.AngleFromPlane(pln));

                        //并且夹角相同：依然有可能
                        if (Common.DoubleExtensions.AlmostEquals(a1, a2, Constants.Epsilon))
                            return MepRoughnessComparer.Outside.Compare(x, y);

                        // At equal height, the curve with the smaller angle to the plane normal to
                        // UpDir returns 1 and sorts after the steeper one.
                        if (Common.DoubleExtensions.LessThan(a1, a2, Constants.Epsilon))
                            return 1;
                        return -1;

                    }
                }


                //02.排序为高低排序（0比1高）
                XYZ pjUpDir = pjL1 - pjL2;
                if (pjUpDir.IsSameDirectionAs(UpDir))
                    return -1;
                if (pjUpDir.IsOppositeDirection(UpDir))
                    return 1;

                throw new System.Exception(nameof(MepHigherComparer));
            }
        }

        #endregion
    }
}
