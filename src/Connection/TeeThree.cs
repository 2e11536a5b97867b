/*
 * Picks a connection strategy for two masters and a slave, runs it inside a SubTransaction and
 * returns the elements it creates. A slave that is not perpendicular to both master connection
 * directions first tries TeeThreeTilt. If that throws CannotModifyConnectorException, the
 * sub-transaction is rolled back and TeeThree90Elbow is run in a new one. A slave perpendicular to
 * both goes straight to TeeThreePerpendicular. Before every attempt the three curves are fetched
 * again by their stored ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Connection
{
    /// <inheritdoc />
    /// <summary>
    /// </summary>
    public sealed class TeeThree : TeeThreeBase
    {
        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="master1"></param>
        /// <param name="master2"></param>
        /// <param name="slave"></param>
        public TeeThree(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2, slave)
        {
        }

        /// <inheritdoc />
        public override IEnumerable<Element> Execute()
        {
            var created = new List<Element>();
            MEPCurve master1 = null, master2 = null, slave = null;
            // True when the slave is not perpendicular to at least one of the two master
            // connection directions.
            if (!SlaveConnZ.IsPerpendicularTo(MasterConnZ1) || !SlaveConnZ.IsPerpendicularTo(MasterConnZ2))
            {
                var isException = true;
                using (var sub = new SubTransaction(Doc))
                {
                    sub.Start();
                    // The curves are looked up by id inside the sub-transaction, so each strategy
                    // gets the elements as they stand at that point.
                    TryGetMepCurve(MasterId1, ref master1);
                    TryGetMepCurve(MasterId2, ref master2);
                    TryGetMepCurve(SlaveId, ref slave);
                    try
                    {
                        var newCreated = new TeeThreeTilt(master1, master2, slave).Execute();
                        // Commit comes before the results are added, so created only holds
                        // elements from a committed attempt.
                        sub.Commit();
                        created.AddRange(newCreated);
                        isException = false;
                    }
                    catch (CannotModifyConnectorException)
                    {
                        isException = true;
                        sub.RollBack();
                    }
                }

                if (isException)
                {
                    using (var sub = new SubTransaction(Doc))
                    {
                        sub.Start();
                        // The curves are fetched again after the rollback so the fallback works on
                        // the restored elements, not on references held from the failed attempt.
                        TryGetMepCurve(MasterId1, ref master1);
                        TryGetMepCurve(MasterId2, ref master2);
                        TryGetMepCurve(SlaveId, ref slave);
                        var newCreated = new TeeThree90Elbow(master1, master2, slave).Execute();
                        sub.Commit();
                        created.AddRange(newCreated);
                        isException = false;
                    }
                }
            }
            else
            {
                using (var sub = new SubTransaction(Doc))
                {
                    sub.Start();
                    TryGetMepCurve(MasterId1, ref master1);
                    TryGetMepCurve(MasterId2, ref master2);
                    TryGetMepCurve(SlaveId, ref slave);
                    var newCreated = new TeeThreePerpendicular(master1, master2, slave).Execute();
                    sub.Commit();
                    created.AddRange(newCreated);
                }
            }

            // Holds the elements from whichever single strategy succeeded.
            return created;
        }
    }
}
