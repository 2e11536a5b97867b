using System.Linq;
using Autodesk.Revit.DB;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// Two-pipe tee variant that also keeps the id of the input main.
    /// </summary>
    public abstract class TeeTwoBase : TeeBase
    {
        public ElementId InputMasterId { get; protected set; }

        /// <summary>
        /// The main is broken at the branch only in Execute, so here it is kept whole as InputMasterId.
        /// </summary>
        protected TeeTwoBase(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            InputMasterId = master.Id;
            SlaveId = slave.Id;
            SlaveConnZ = GetSlaveConnZ(master, slave);
        }
    }
    public abstract partial class TeeThreeBase : TeeBase
    {
        /// <summary>
        /// The two parallel mains (the larger first) and the branch are sorted out by GetTeeMaster;
        /// each connector direction points from its curve toward the joint.
        /// </summary>
        protected TeeThreeBase(MEPCurve master1, MEPCurve master2, MEPCurve slave) : base(master1, master2, slave)
        {
            var ids = GetTeeMaster(master1, master2, slave);
            var elems = new[] { master1, master2, slave };
            var m1 = elems.First(a => a.Id == ids.First);
            var m2 = elems.First(a => a.Id == ids.Second);
            var s = elems.First(a => a.Id == ids.Third);
            MasterId1 = m1.Id;
            MasterId2 = m2.Id;
            SlaveId = s.Id;
            MasterConnZ1 = GetSlaveConnZ(s, m1);
            MasterConnZ2 = GetSlaveConnZ(s, m2);
            SlaveConnZ = GetSlaveConnZ(m1, s);
        }
    }
}
