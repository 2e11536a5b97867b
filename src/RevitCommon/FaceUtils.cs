/*
 * Gets the Plane of a planar face by casting the surface the face reports.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public static class FaceUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane GetPlane(PlanarFace planar)
        {
            return (Plane)planar.GetSurface();
        }
    }
}
