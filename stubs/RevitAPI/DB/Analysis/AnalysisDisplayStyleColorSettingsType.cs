// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisDisplayStyleColorSettingsType (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public enum AnalysisDisplayStyleColorSettingsType
    {
        GradientColor = 0,
        SolidColorRanges = 1
    }
}
