// Stand-in for the host's Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle (RevitAPI): a named
// element of the document holding how analysis results are shown.
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayStyle : Element
    {
        private AnalysisDisplayStyle()
        {
        }

        internal AnalysisDisplayColoredSurfaceSettings ColoredSurfaceSettings { get; private set; }

        internal AnalysisDisplayColorSettings ColorSettings { get; private set; }

        internal AnalysisDisplayLegendSettings LegendSettings { get; private set; }

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name,
            AnalysisDisplayColoredSurfaceSettings coloredSurfaceSettings, AnalysisDisplayColorSettings colorSettings,
            AnalysisDisplayLegendSettings legendSettings)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }

            if (string.IsNullOrEmpty(name) || document.Elements.OfType<AnalysisDisplayStyle>().Any(s => s.Name == name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The name is empty or already used by another display style.");
            }

            var style = new AnalysisDisplayStyle
            {
                ColoredSurfaceSettings = coloredSurfaceSettings,
                ColorSettings = colorSettings,
                LegendSettings = legendSettings,
            };
            document.AddElement(style);
            style.Name = name;
            return style;
        }
    }
}
