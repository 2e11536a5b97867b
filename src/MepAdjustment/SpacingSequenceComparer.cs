/*
 * Orders MEP curves by where they lie along one fixed direction, for sorting or ordered
 * collections. Compare first projects the vector between the two curve midpoints onto the
 * direction. If that projection is zero within Constants.Epsilon, it falls back to the closest
 * extreme points of each curve's union solid, then to the farthest ones.
 */
using Autodesk.Revit.DB;

using Common;

using RevitCommon;

using System;
using System.Collections.Generic;

using Wintellect.PowerCollections;

namespace MepAdjustment
{
    /// <summary>
    /// Spacing向量与元素垂直距离比较器.
    /// </summary>
    public sealed class SpacingSequenceComparer : IComparer<MEPCurve>
    {
        private readonly XYZ direction;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SpacingSequenceComparer(XYZ direction)
        {
            direction.AssertNotNull("direction");
            direction.AssertNotZeroVector("direction");
            // Normalizing makes each dot product below a signed length along the direction, so
            // Epsilon is a tolerance in model length units.
            this.direction = direction.Normalize();
        }

        /// <summary>
        /// 比较方向
        /// </summary>
        private XYZ Direction
        {
            get { return direction; }
        }

        /// <summary>
        /// 比较
        /// </summary>
        /// <param name="x">元素1</param>
        /// <param name="y">元素2</param>
        /// <returns>1,0,-1</returns>
        public int Compare(MEPCurve x, MEPCurve y)
        {
            x.AssertRegularMep();
            y.AssertRegularMep();

            int cp;
            // Curves with the same Id compare as 0 before any geometry is computed.
            if (!x.Id.Equals(y.Id))
            {
                // For example, with direction (0,0,1), an x midpoint at z=0 and a y midpoint at
                // z=5 give a projection of 5, so the midpoints alone decide the order.
                XYZ v = y.Midpoint() - x.Midpoint();

                int cp_mp = -DoubleUtils.Compare(v.DotProduct(Direction), 0d, Constants.Epsilon);
                if (cp_mp == 0)
                {
                    // Only reached when the midpoints are level along the direction within
                    // Epsilon, so the solids break the tie.
                    Solid mepSolid = x.GetUnionSolid();
                    Solid neighborSolid = y.GetUnionSolid();

                    Pair<XYZ, XYZ> mepExtremes = mepSolid.ClosestFarthestPoints(Direction, 100);
                    Pair<XYZ, XYZ> neighborExtremes = neighborSolid.ClosestFarthestPoints(Direction, 100);

                    XYZ mepClosest = mepExtremes.First;
                    XYZ neighborClosest = neighborExtremes.First;


                    v = neighborClosest - mepClosest;
                    int cp_cp = -DoubleUtils.Compare(v.DotProduct(Direction), 0d, Constants.Epsilon);
                    if (cp_cp == 0)
                    {
                        XYZ mepFarthest = mepExtremes.Second;
                        XYZ neighborFarthest = neighborExtremes.Second;
                        // Farthest points are the last tie-breaker, and a zero here leaves the two
                        // distinct curves ordered as equal.
                        v = neighborFarthest - mepFarthest;
                        int cp_fp = -DoubleUtils.Compare(v.DotProduct(Direction), 0d, Constants.Epsilon);

                        return cp_fp;
                    }
                    else
                    {
                        return cp_cp;
                    }
                }

                return cp_mp;
            }
            else
            {
                cp = 0;
            }

            return cp;
        }
    }
}
