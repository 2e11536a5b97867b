/*
 * Base for two-element union connections: it holds the master and slave element ids and their
 * connector direction vectors, which only subclasses can set. MasterId reads _masterId1 and
 * SlaveId reads _masterId2.
 */
using Autodesk.Revit.DB;

namespace Connection
{
    public abstract class UnionBase : ConnectionBase
    {
        #region param area

        private Autodesk.Revit.DB.ElementId _masterId1;
        private Autodesk.Revit.DB.ElementId _masterId2;

        private Autodesk.Revit.DB.XYZ _masterConnZ;
        private Autodesk.Revit.DB.XYZ _slaveConnZ;
        #endregion

        #region propertise
        public Autodesk.Revit.DB.ElementId MasterId
        {
            get { return _masterId1; }
            protected set { _masterId1 = value; }
        }
        public Autodesk.Revit.DB.ElementId SlaveId
        {
            get { return _masterId2; }
            protected set { _masterId2 = value; }
        }
        public Autodesk.Revit.DB.XYZ MasterConnZ
        {
            get { return _masterConnZ; }
            protected set { _masterConnZ = value; }
        }
        public Autodesk.Revit.DB.XYZ SlaveConnZ
        {
            get { return _slaveConnZ; }
            protected set { _slaveConnZ = value; }
        }

        #endregion




    }
}
