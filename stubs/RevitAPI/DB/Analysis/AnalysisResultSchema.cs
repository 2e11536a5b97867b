// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisResultSchema (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description)
        {
            Name = name;
            Description = description;
            AnalysisDisplayStyleId = ElementId.InvalidElementId;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public ElementId AnalysisDisplayStyleId { get; set; }
    }
}
