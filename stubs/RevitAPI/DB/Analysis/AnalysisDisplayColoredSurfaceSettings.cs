// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisDisplayColoredSurfaceSettings (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayColoredSurfaceSettings
    {
        public bool ShowGridLines { get; set; } = true;

        public Color GridColor { get; set; }

        public bool ShowContourLines { get; set; }
    }
}
