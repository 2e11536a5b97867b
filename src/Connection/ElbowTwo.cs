/*
 * Chooses between the acute and obtuse elbow joins for two curves and runs the chosen one inside a
 * single sub-transaction, returning the elements it reports.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using RevitCommon.Attr;

namespace Connection
{
    /// <summary>
    /// 进行钝角或锐角弯头连接
    /// 仅支持两个直管道或者直管件或者二通之间
    /// </summary>
    /// <seealso cref="ConnectionBase" />
    public sealed class ElbowTwo : ElbowBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="master">主管道</param>
        /// <param name="slave">副管道</param>
        /// <param name="masConnZ">主管连接点方向</param>
        /// <param name="slaConnZ">副管连接点方向</param>
        [CutProjSec]
        public ElbowTwo(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
            : base(master, slave, masConnZ, slaConnZ)
        {
        }

        /// <summary>
        /// 执行连接操作
        /// </summary>
        /// <returns>如果执行成功，则返回值有意义</returns>
        [CutProjSec]
        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();

            MEPCurve master = null;
            MEPCurve slave = null;
            this.TryGetMepCurve(this.MasterId, ref master);
            this.TryGetMepCurve(this.SlaveId, ref slave);

            var connMaster = master.GetEndConnector(this.MasterConnZ);
            var connSlave = slave.GetEndConnector(this.SlaveConnZ);

            using (var sub = new SubTransaction(this.Doc))
            {
                sub.Start();

                // The raw angle between the connector directions decides the join. Below π/2 (1e-9
                // tolerance) goes to ElbowAcute; anything else, including exactly π/2, goes to
                // ElbowObtuse. Each constructor checks its angle again and may still throw.
                if (MasterConnZ.AngleTo(SlaveConnZ).LessThan(Math.PI / 2, 1E-09))
                {
                    var acute = new ElbowAcute(master, slave, this.MasterConnZ, this.SlaveConnZ);
                    result.AddRange(acute.Execute());
                }
                else
                {
                    var obtuse = new ElbowObtuse(master, slave, this.MasterConnZ, this.SlaveConnZ);
                    result.AddRange(obtuse.Execute());
                }

                // This sub-transaction is committed only if the chosen join returns normally, so
                // an exception leaves it uncommitted.
                sub.Commit();
            }
            return result;
        }
    }
}
