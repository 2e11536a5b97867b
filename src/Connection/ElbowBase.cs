using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using RevitCommon;
using RevitCommon.Attr;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <seealso cref="ConnectionBase" />
    public abstract partial class ElbowBase : ConnectionBase
    {
        /// <summary>
        /// 主管道Id
        /// </summary>
        /// <value>
        /// The master identifier.
        /// </value>
        protected ElementId MasterId { [CutProjSec] get; [CutProjSec] set; }

        /// <summary>
        /// 副管道Id
        /// </summary>
        /// <value>
        /// The slave identifier.
        /// </value>
        protected ElementId SlaveId { [CutProjSec] get; [CutProjSec] set; }

        /// <summary>
        /// 主管 连接点 方向
        /// </summary>
        /// <value>
        /// The mas conn z.
        /// </value>
        protected XYZ MasterConnZ { [CutProjSec] get; [CutProjSec] set; }

        /// <summary>
        /// 副管 连接点 方向
        /// </summary>
        /// <value>
        /// The sla conn z.
        /// </value>
        protected XYZ SlaveConnZ { [CutProjSec] get; [CutProjSec] set; }

        /// <summary>
        /// 获取管道中心线相交投影线
        /// </summary>
        /// <param name="e1">The e1.</param>
        /// <param name="e2">The e2.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">Unable to derived orientation to elbow connection from a pair of parallel pipes.</exception>
        [CutProjSec]
        public static Pair<XYZ, XYZ> GetElbowVectors(MEPCurve e1, MEPCurve e2)
        {
            // An insulation or lining element is swapped for its host pipe below, so a caller may
            // pass either one.
            e1.AssertValidElement("e1");
            e2.AssertValidElement("e2");

            if ((object)e1 is InsulationLiningBase lining1)
            {
                e1 = lining1.GetHost();
            }

            if ((object)e2 is InsulationLiningBase lining2)
            {
                e2 = lining2.GetHost();
            }

            e1.AssertRegularMep();
            e2.AssertRegularMep();

            // Parallel centre lines give no meeting point, so no elbow direction can be derived
            // from them.
            if (e1.IsCenterParallelTo(e2))
            {
                throw new InvalidOperationException("无法从一对平行的直管线推断出要生成弯头连接的方向。");
            }

            using (var curve1Line = e1.GetLine())
            using (var curve2Line = e2.GetLine())
            {
                var overlaps = curve1Line.GetOverlapedPoints(curve2Line);
                // Each vector points from the curve's middle toward the closest point on the other
                // line, which marks the end that faces the other curve.
                var vectors = new Pair<XYZ, XYZ>
                {
                    First = (overlaps.First - curve1Line.GetMiddlePoint()).Normalize(),
                    Second = (overlaps.Second - curve2Line.GetMiddlePoint()).Normalize(),
                };

                // A zero vector means the closest point is the curve's middle; the curve's own
                // direction is used in its place.
                if (vectors.First.IsZeroLength())
                {
                    vectors.First = curve1Line.Direction;
                }

                if (vectors.Second.IsZeroLength())
                {
                    vectors.Second = curve2Line.Direction;
                }

                return vectors;
            }
        }
    }
}
