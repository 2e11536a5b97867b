// Stand-in for the host's Autodesk.Revit.DB.UpdaterId (RevitAPI): the id of an updater.
using System;

namespace Autodesk.Revit.DB
{
    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        /// <summary>
        /// Internal here; RevitAPI exposes these through GetAddInId and GetGUID.
        /// </summary>
        internal AddInId AddInId { get; }

        internal Guid Guid { get; }

        public override bool Equals(object obj)
        {
            return obj is UpdaterId other && other.Guid == Guid
                && (other.AddInId == null ? AddInId == null : AddInId != null && other.AddInId.Guid == AddInId.Guid);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }
    }
}
