// Stand-in for the host's Autodesk.Revit.DB.Mesh (RevitAPI).
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        internal List<MeshTriangle> Triangles { get; } = new List<MeshTriangle>();

        public int NumTriangles => Triangles.Count;

        public MeshTriangle get_Triangle(int idx) => Triangles[idx];
    }
}
