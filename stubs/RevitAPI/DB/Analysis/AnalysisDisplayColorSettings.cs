// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisDisplayColorSettings (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayColorSettings
    {
        public Color MinColor { get; set; }

        public Color MaxColor { get; set; }

        public AnalysisDisplayStyleColorSettingsType ColorSettingsType { get; set; }
    }
}
