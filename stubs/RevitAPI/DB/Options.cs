// Stand-in for the host's Autodesk.Revit.DB.Options (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class Options : APIObject
    {
        public bool ComputeReferences { get; set; }

        public bool IncludeNonVisibleObjects { get; set; }

        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
    }
}
