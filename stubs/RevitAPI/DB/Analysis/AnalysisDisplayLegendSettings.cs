// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisDisplayLegendSettings (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayLegendSettings
    {
        public int NumberOfSteps { get; set; } = 10;

        public double Rounding { get; set; }

        public bool ShowDataDescription { get; set; } = true;

        public bool ShowLegend { get; set; } = true;
    }
}
