/*
 * Makes a tee from one main and one branch. Execute splits the main at the branch with
 * BreakTeeMaster and stores the two halves as MasterId1 and MasterId2. It then passes both halves,
 * the branch and ClimbAngle to TeeThreeConnection, and returns that connection's results after its
 * own sub-transaction commits.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;
using RevitCommon;
using System.Runtime.CompilerServices;

namespace Connection
{
    public sealed class TeeTwoConnection : TeeTwoBase
    {
        private double _climbAngle;

        #region properties
        public double ClimbAngle
        {
            get
            {
                return _climbAngle;
            }

            private set
            {
                _climbAngle = value;
            }
        }
        #endregion

        #region constructors
        public TeeTwoConnection(MEPCurve master, MEPCurve slave, double angle = Math.PI / 2) : base(master, slave)
        {
            // The angle, a right angle by default, is stored after passing through
            // AngleUtils.ToAcute2.
            ClimbAngle = AngleUtils.ToAcute2(angle);
        }
        #endregion

        #region methods

        public override IEnumerable<Element> Execute()
        {
            var newModels = new List<Element>();

            using (var subTrans = new SubTransaction(Doc))
            {
                subTrans.Start();

                var masterMEP = GetMepCurve(InputMasterId);
                var slaveMEP = GetMepCurve(SlaveId);
                var ids = BreakTeeMaster(masterMEP, slaveMEP);
                // The split ids are stored on the instance so the halves can be fetched by id
                // after the break.
                MasterId1 = ids.First;
                MasterId2 = ids.Second;
                var master1MEP = GetMepCurve(MasterId1);
                var master2MEP = GetMepCurve(MasterId2);

                var master1Dir = master1MEP.GetDirectionVector().Normalize();
                var master2Dir = master2MEP.GetDirectionVector().Normalize();
                var slaveDir = slaveMEP.GetDirectionVector().Normalize();

                var tee3 = new TeeThreeConnection(master1MEP, master2MEP, slaveMEP, ClimbAngle);
                var teeResults = tee3.Execute();
                // The sub-transaction is committed before the tee results are collected for
                // return.
                subTrans.Commit();

                newModels.AddRange(teeResults);
            }

            return newModels;
        }
        #endregion
    }
}
