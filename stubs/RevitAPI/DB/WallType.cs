// Stand-in for the host's Autodesk.Revit.DB.WallType (RevitAPI): a wall type, its kind and width.
namespace Autodesk.Revit.DB
{
    public class WallType : HostObjAttributes
    {
        internal WallType()
        {
        }

        public WallKind Kind { get; internal set; }

        public double Width { get; set; }
    }
}
