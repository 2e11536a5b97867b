// Stand-in for the host's Autodesk.Revit.DB.MeshTriangle (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class MeshTriangle : APIObject
    {
        private readonly XYZ[] vertices;

        internal MeshTriangle(XYZ a, XYZ b, XYZ c)
        {
            vertices = new[] { a, b, c };
        }

        public XYZ get_Vertex(int idx) => vertices[idx];
    }
}
