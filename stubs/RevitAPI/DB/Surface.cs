// Stand-in for the host's Autodesk.Revit.DB.Surface (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public abstract class Surface : IDisposable
    {
        /// <summary>
        /// Fixed true even after Dispose, unlike Revit, where a disposed object no longer counts as
        /// valid.
        /// </summary>
        public bool IsValidObject => true;

        internal abstract XYZ EvaluateCore(UV uv);

        internal abstract UV ProjectCore(XYZ point);

        public void Project(XYZ point, out UV uv, out double distance)
        {
            uv = ProjectCore(point);
            distance = EvaluateCore(uv).DistanceTo(point);
        }

        public void Dispose()
        {
        }
    }
}
