// Stand-in for the host's Autodesk.Revit.DB.GeometryObject (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class GeometryObject : APIObject
    {
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        public bool IsElementGeometry { get; internal set; }

        // The host's enum is not declared as Autodesk.Revit.DB.Visibility here: that name would clash with
        // System.Windows.Visibility in the project's WPF code that imports both namespaces.
        public VisibilityType Visibility { get; internal set; } = VisibilityType.Visible;

        public enum VisibilityType
        {
            Invisible = 0,
            Visible = 1,
            Hidden = 2,
            Unknown = 3,
        }
    }
}
