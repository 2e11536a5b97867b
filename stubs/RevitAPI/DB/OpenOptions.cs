// Stand-in for the host's Autodesk.Revit.DB.OpenOptions (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class OpenOptions : APIObject
    {
        public bool AllowOpeningLocalByWrongUser { get; set; }
    }
}
