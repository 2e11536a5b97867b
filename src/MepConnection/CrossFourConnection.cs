/*
 * Sorts four curves into a master pair and a slave pair and connects them where the pairs cross.
 * The constructor resolves the pairs by id through GetCrossMaster and records one connector
 * direction per curve, computed against the first curve of the other pair. Execute tries
 * CrossFourDoubleTee first. If that throws or its sub-transaction does not commit, Execute builds
 * a single CrossFour from the same curves re-fetched by id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    ///     四通连接
    /// </summary>
    public class CrossFourConnection : CrossBase
    {
        protected double CROSS_ANGLE_TOLERANCE { get; }
        
        public ElementId MasterId1 { get; private set; }

        public ElementId MasterId2 { get; private set; }

        public ElementId SlaveId1 { get; private set; }

        public ElementId SlaveId2 { get; private set; }

        public XYZ MasterConnZ1 { get; private set; }

        public XYZ MasterConnZ2 { get; private set; }

        public XYZ SlaveConnZ1 { get; private set; }

        public XYZ SlaveConnZ2 { get; private set; }

        /// <summary>
        /// The two parallel pairs are sorted out by GetCrossMaster, the rougher pair as mains;
        /// each connector direction points from its curve toward the crossing.
        /// </summary>
        public CrossFourConnection(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3, MEPCurve elem4) : base(elem1, elem2, elem3, elem4)
        {
            // GetCrossMaster returns two id pairs, First for the masters and Second for the
            // slaves; the First lookups on elems throw if an id is not one of the four curves.
            var ids = GetCrossMaster(elem1, elem2, elem3, elem4, ANGLE_TOLERANCE);
            var elems = new[] { elem1, elem2, elem3, elem4 };
            var m1 = elems.First(a => a.Id == ids.First.First);
            var m2 = elems.First(a => a.Id == ids.First.Second);
            var s1 = elems.First(a => a.Id == ids.Second.First);
            var s2 = elems.First(a => a.Id == ids.Second.Second);
            MasterId1 = m1.Id;
            MasterId2 = m2.Id;
            SlaveId1 = s1.Id;
            SlaveId2 = s2.Id;
            // Master directions are taken against the first slave and slave directions against the
            // first master, so only s1 and m1 serve as references.
            MasterConnZ1 = GetSlaveConnZ(s1, m1);
            MasterConnZ2 = GetSlaveConnZ(s1, m2);
            SlaveConnZ1 = GetSlaveConnZ(m1, s1);
            SlaveConnZ2 = GetSlaveConnZ(m1, s2);
        }

        public override IEnumerable<Element> Execute()
        {
            var result = new List<Element>();

            MEPCurve master, master2, slave, slave2;
            master = master2 = slave = slave2 = null;

            using (var trans = new SubTransaction(Doc))
            {
                trans.Start();

                TryGetMepCurve(MasterId1, ref master);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId1, ref slave);
                TryGetMepCurve(SlaveId2, ref slave2);
               
                var needRetry = true;

                // The double-tee route runs in its own sub-transaction, so a failure can be rolled
                // back before the cross route is tried.
                using (var tempTran = new SubTransaction(Doc))
                {
                    tempTran.Start();
                    try
                    {
                        var connection = new CrossFourDoubleTee(master, master2, slave, slave2);
                        var auxBids = connection.Execute();
                        
                        // Results are kept only when the commit reports Committed; otherwise
                        // needRetry stays true and the cross route runs.
                        if (tempTran.Commit() == TransactionStatus.Committed)
                        {
                            result.AddRange(auxBids);
                            needRetry = false;
                        }
                    }
                    catch
                    {
                        tempTran.RollBack();
                        result.Clear();
                        needRetry = true;
                    }
                }

                if (needRetry)
                {
                    using (var tempTran = new SubTransaction(Doc))
                    {
                        tempTran.Start();

                        // The curves are re-fetched by id because the double-tee attempt may have
                        // been rolled back.
                        TryGetMepCurve(MasterId1, ref master);
                        TryGetMepCurve(MasterId2, ref master2);
                        TryGetMepCurve(SlaveId1, ref slave);
                        TryGetMepCurve(SlaveId2, ref slave2);
                        
                        // CrossFour's constructor throws NotSupportedException when the pairs are
                        // not perpendicular. With no catch here, that exception, like any failure
                        // in its Execute, leaves this method.
                        var fourCross = new CrossFour(master, master2, slave, slave2);
                        var auxBids = fourCross.Execute();

                        if (tempTran.Commit() == TransactionStatus.Committed)
                        {
                            result.AddRange(auxBids);
                            needRetry = false;
                        }
                    }
                }
                
                trans.Commit();
            }

            return result;
        }
    }
}
