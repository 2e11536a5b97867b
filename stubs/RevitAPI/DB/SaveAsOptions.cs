// Stand-in for the host's Autodesk.Revit.DB.SaveAsOptions (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class SaveAsOptions : APIObject
    {
        public bool OverwriteExistingFile { get; set; }
    }
}
