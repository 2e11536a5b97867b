/*
 * Chooses how to join two curves from the angle between their connector directions and runs the
 * chosen strategy inside one subtransaction.
 */
using Autodesk.Revit.DB;
using Common;
using System;
using System.Collections.Generic;

namespace MepConnection
{
    /// <summary>
    /// 两个管件的连接
    /// </summary>
    /// <seealso cref="MepConnection.ElbowBase" />
    public sealed class ElbowTwo : ElbowBase
    {
        public ElbowTwo(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ) : base(master, slave, masConnZ, slaConnZ)
        {

        }

        public override IEnumerable<Element> Execute()
        {
            var elbows = new List<Element>();

            MEPCurve masterCutted = null;
            MEPCurve slaveCutted = null;

            TryGetMepCurve(MasterId, ref masterCutted);
            TryGetMepCurve(SlaveId, ref slaveCutted);

            using (SubTransaction subT = new SubTransaction(Doc))
            {
                subT.Start();

                // Below a right angle, within ANGLE_TOLERANCE, an acute elbow is used. Otherwise
                // IfDouble45Elbow chooses between a double-elbow joint and a single obtuse elbow.
                // For example, 60 degrees gives ElbowAcute, and 120 degrees with the flag false
                // gives ElbowObtuse.
                if (MasterConnZ.AngleTo(SlaveConnZ).LessThan(Math.PI * 0.5, ANGLE_TOLERANCE))
                {
                    var elb = new ElbowAcute(masterCutted, slaveCutted, MasterConnZ, SlaveConnZ);
                    elbows.AddRange(elb.Execute());
                }
                else
                {
                    if (MepConnectionConfig.IfDouble45Elbow)
                    {
                        var dbl = new ElbowObtuseDoubleElbows(masterCutted, slaveCutted, MasterConnZ, SlaveConnZ);
                        elbows.AddRange(dbl.Execute());
                    }
                    else
                    {
                        var elb = new ElbowObtuse(masterCutted, slaveCutted, MasterConnZ, SlaveConnZ);
                        elbows.AddRange(elb.Execute());
                    }
                }

                // The commit keeps whatever the chosen strategy created. An exception thrown by a
                // strategy leaves the subtransaction uncommitted.
                subT.Commit();
            }

            return elbows;
        }
    }
}
