using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    /// Treats two vectors as equal when their cross product has zero length, so parallel and
    /// opposite vectors match.
    /// </summary>
    public sealed class XyzParallelComparer : IEqualityComparer<XYZ>
    {
        #region Properties

        public static XyzParallelComparer Default { get; private set; } =
            new XyzParallelComparer(false);

        public static XyzParallelComparer Inversed { get; private set; } =
            new XyzParallelComparer(true);

        private bool Descend { get; set; }

        #endregion

        #region Constructors

        private XyzParallelComparer(bool inversed)
        {
            // The inverted instance reports non-parallel vectors as equal.
            Descend = inversed;
        }

        #endregion

        #region Common

        public bool Equals(XYZ x, XYZ y)
        {
            var a = x.CrossProduct(y).IsZeroLength();
            return Descend ? !a : a;
        }

        /// <summary>
        /// Returns the same hash for every vector, since the parallel rule uses a tolerance and
        /// no direction-based hash can match it; hash-based lookups then defer to Equals.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }

        #endregion
    }
}
