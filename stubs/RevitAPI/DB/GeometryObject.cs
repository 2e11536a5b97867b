// Stand-in for the host's Autodesk.Revit.DB.GeometryObject (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class GeometryObject : APIObject
    {
        private static int nextId = 1;

        protected GeometryObject()
        {
            Id = nextId++;
        }

        public int Id { get; }

        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public bool IsElementGeometry { get; internal set; }

        public Visibility Visibility { get; internal set; } = Visibility.Visible;
    }
}
