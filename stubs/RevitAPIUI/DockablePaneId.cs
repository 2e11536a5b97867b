// Stand-in for the host's Autodesk.Revit.UI.DockablePaneId (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI
{
    public class DockablePaneId
    {
        public DockablePaneId(Guid value)
        {
            Guid = value;
        }

        public Guid Guid { get; }

        public override bool Equals(object obj)
        {
            return obj is DockablePaneId other && other.Guid == Guid;
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        public static bool operator ==(DockablePaneId first, DockablePaneId second)
        {
            return ReferenceEquals(first, null) ? ReferenceEquals(second, null) : first.Equals(second);
        }

        public static bool operator !=(DockablePaneId first, DockablePaneId second)
        {
            return !(first == second);
        }
    }
}
