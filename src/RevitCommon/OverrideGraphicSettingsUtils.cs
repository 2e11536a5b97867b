/*
 * Converts in both directions between Revit OverrideGraphicSettings and
 * OverrideGraphicSettingsModel. Reading looks up each pattern id as an element in the given
 * document and wraps colors, weights and patterns in LineStyleModel and FillStyleModel objects.
 * GetOverrideGraphicSettingsModel combines the four style readers with transparency and halftone.
 * ToOverrideGraphicSettings goes the other way: it turns each stored pattern model back into an
 * element of the target document and uses that element's id. Where parts of the model are null it
 * falls back to ElementId.InvalidElementId, InvalidPenNumber or visible set to true. Each public
 * method first asserts that its document and input are not null.
 */
using Autodesk.Revit.DB;
using Common;
using AppContext;

namespace RevitCommon
{
    public static class OverrideGraphicSettingsUtils
    {
        public static LineStyleModel GetProjectionLineStyleModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            doc.AssertNotNull(nameof(doc));
            graphicSettings.AssertNotNull(nameof(graphicSettings));

            // GetElement gives null when no element has this id, and the as cast gives null when
            // the element is not a line pattern; either way LineStyleModel.Create receives null
            // for the pattern.
            var linePatternElement = doc.GetElement(graphicSettings.ProjectionLinePatternId) as LinePatternElement;
            return LineStyleModel.Create(graphicSettings.ProjectionLineColor, graphicSettings.ProjectionLineWeight, linePatternElement);            
        }

        public static LineStyleModel GetCutLineStyleModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            doc.AssertNotNull(nameof(doc));
            graphicSettings.AssertNotNull(nameof(graphicSettings));

            // Same lookup as the projection reader, but built from the cut line color, weight and
            // pattern id.
            var linePatternElement = doc.GetElement(graphicSettings.CutLinePatternId) as LinePatternElement;
            return LineStyleModel.Create(graphicSettings.CutLineColor, graphicSettings.CutLineWeight, linePatternElement);                       
        }

        public static FillStyleModel GetSurfaceFillStyleModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            doc.AssertNotNull(nameof(doc));
            graphicSettings.AssertNotNull(nameof(graphicSettings));

            // Either pattern may come back null, either because the id matches no element or
            // because the element is not a fill pattern.
            var foregroundPattern = doc.GetElement(graphicSettings.SurfaceForegroundPatternId) as FillPatternElement;
            var backgroundPattern = doc.GetElement(graphicSettings.SurfaceBackgroundPatternId) as FillPatternElement;

            // Visibility and color are copied even when the pattern is dropped, so a model can
            // carry a color with no pattern; a pattern that fails ElementUtils.IsValid is stored
            // as null and is not converted.
            return new FillStyleModel()
            {
                ForegroundVisible = graphicSettings.IsSurfaceForegroundPatternVisible,
                ForegroundColor = ColorModel.FromRevitColor(graphicSettings.SurfaceForegroundPatternColor),
                ForegroundFillPattern = !ElementUtils.IsValid(foregroundPattern) ? null : FillPatternModel.FromPatternElement(foregroundPattern),

                BackgroundVisible = graphicSettings.IsSurfaceBackgroundPatternVisible,
                BackgroundColor = ColorModel.FromRevitColor(graphicSettings.SurfaceBackgroundPatternColor),
                BackgroundFillPattern = !ElementUtils.IsValid(backgroundPattern) ? null : FillPatternModel.FromPatternElement(backgroundPattern),
            };
        }

        public static FillStyleModel GetCutFillStyleModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            doc.AssertNotNull(nameof(doc));
            graphicSettings.AssertNotNull(nameof(graphicSettings));

            // Mirrors GetSurfaceFillStyleModel, but reads the cut foreground and cut background
            // settings.
            var foregroundPattern = doc.GetElement(graphicSettings.CutForegroundPatternId) as FillPatternElement;
            var backgroundPattern = doc.GetElement(graphicSettings.CutBackgroundPatternId) as FillPatternElement;

            return new FillStyleModel()
            {
                ForegroundVisible = graphicSettings.IsCutForegroundPatternVisible,
                ForegroundColor = ColorModel.FromRevitColor(graphicSettings.CutForegroundPatternColor),
                ForegroundFillPattern = !ElementUtils.IsValid(foregroundPattern) ? null : FillPatternModel.FromPatternElement(foregroundPattern),

                BackgroundVisible = graphicSettings.IsCutBackgroundPatternVisible,
                BackgroundColor = ColorModel.FromRevitColor(graphicSettings.CutBackgroundPatternColor),
                BackgroundFillPattern = !ElementUtils.IsValid(backgroundPattern) ? null : FillPatternModel.FromPatternElement(backgroundPattern),
            };
        }
        
        public static OverrideGraphicSettingsModel GetOverrideGraphicSettingsModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            doc.AssertNotNull(nameof(doc));
            graphicSettings.AssertNotNull(nameof(graphicSettings));

            // The object is filled field by field, so each helper call below repeats the same null
            // asserts on doc and graphicSettings.
            var overrides = new OverrideGraphicSettingsModel();
            overrides.ProjectionLineStyle = GetProjectionLineStyleModel(doc, graphicSettings);
            overrides.SurfaceFillStyle = GetSurfaceFillStyleModel(doc, graphicSettings);
            // This value is written back through SetSurfaceTransparency in
            // ToOverrideGraphicSettings, so the round trip keeps only surface transparency.
            overrides.Transparency = graphicSettings.Transparency;
            overrides.CutLineStyle = GetCutLineStyleModel(doc, graphicSettings);
            overrides.CutFillStyle = GetCutFillStyleModel(doc, graphicSettings);
            overrides.Halftone = graphicSettings.Halftone;

            return overrides;
        }

        public static OverrideGraphicSettings ToOverrideGraphicSettings(Document doc, OverrideGraphicSettingsModel model)
        {
            doc.AssertNotNull(nameof(doc));
            model.AssertNotNull(nameof(model));

            // Every group is set on a new object, so nothing from an earlier override set carries
            // over.
            var graphicSettings = new OverrideGraphicSettings();

            //Projection Line
            graphicSettings.SetProjectionLineColor(ColorModel.ToRevitColor(model.ProjectionLineStyle?.Color));
            // With no projection line style the weight becomes
            // OverrideGraphicSettings.InvalidPenNumber instead of a real pen number; the color
            // goes to ColorModel.ToRevitColor as null.
            graphicSettings.SetProjectionLineWeight(model.ProjectionLineStyle?.Weight ?? OverrideGraphicSettings.InvalidPenNumber);
            // The pattern is created or found through the target doc, not the source document. If
            // any link in the chain is null (no style, no pattern, or no element returned), the id
            // falls back to InvalidElementId. For example, a model whose ProjectionLineStyle is
            // null ends up with ToRevitColor(null), InvalidPenNumber and InvalidElementId.
            var linePattern = model.ProjectionLineStyle?.LinePattern?.ToPatternElement(doc);
            var linePatternId = linePattern == null ? ElementId.InvalidElementId : linePattern.Id;
            graphicSettings.SetProjectionLinePatternId(linePatternId);

            //Surface FillPattern
            var foregroundPattern = model.SurfaceFillStyle?.ForegroundFillPattern?.ToPatternElement(doc);
            var foregroundPatternId = foregroundPattern == null ? ElementId.InvalidElementId : foregroundPattern.Id;
            // A missing SurfaceFillStyle leaves the foreground visible rather than hidden, while
            // its pattern id is InvalidElementId.
            graphicSettings.SetSurfaceForegroundPatternVisible(model.SurfaceFillStyle?.ForegroundVisible ?? true);
            graphicSettings.SetSurfaceForegroundPatternColor(ColorModel.ToRevitColor(model.SurfaceFillStyle?.ForegroundColor));
            graphicSettings.SetSurfaceForegroundPatternId(foregroundPatternId);

            var backgroundPattern = model.SurfaceFillStyle?.BackgroundFillPattern?.ToPatternElement(doc);
            var backgroundPatternId = backgroundPattern == null ? ElementId.InvalidElementId : backgroundPattern.Id;
            graphicSettings.SetSurfaceBackgroundPatternVisible(model.SurfaceFillStyle?.BackgroundVisible ?? true);
            graphicSettings.SetSurfaceBackgroundPatternColor(ColorModel.ToRevitColor(model.SurfaceFillStyle?.BackgroundColor));
            graphicSettings.SetSurfaceBackgroundPatternId(backgroundPatternId);

            // The model value is passed on unchecked, so any range check is left to the Revit
            // setter.
            graphicSettings.SetSurfaceTransparency(model.Transparency);

            //CutPattern
            graphicSettings.SetCutLineColor(ColorModel.ToRevitColor(model.CutLineStyle?.Color));
            graphicSettings.SetCutLineWeight(model.CutLineStyle?.Weight ?? OverrideGraphicSettings.InvalidPenNumber);
            // linePattern and linePatternId are reused for the cut line; both are reassigned
            // before use, so no projection value leaks into the cut settings.
            linePattern = model.CutLineStyle?.LinePattern?.ToPatternElement(doc);
            linePatternId = linePattern == null ? ElementId.InvalidElementId : linePattern.Id;
            graphicSettings.SetCutLinePatternId(linePatternId);

            //Cut FillPattern
            foregroundPattern = model.CutFillStyle?.ForegroundFillPattern?.ToPatternElement(doc);
            // The foreground and background variables are reassigned from the cut fill style, with
            // the same null fallbacks as the surface block.
            foregroundPatternId = foregroundPattern == null ? ElementId.InvalidElementId : foregroundPattern.Id;
            graphicSettings.SetCutForegroundPatternVisible(model.CutFillStyle?.ForegroundVisible ?? true);
            graphicSettings.SetCutForegroundPatternColor(ColorModel.ToRevitColor(model.CutFillStyle?.ForegroundColor));
            graphicSettings.SetCutForegroundPatternId(foregroundPatternId);

            backgroundPattern = model.CutFillStyle?.BackgroundFillPattern?.ToPatternElement(doc);
            backgroundPatternId = backgroundPattern == null ? ElementId.InvalidElementId : backgroundPattern.Id;
            graphicSettings.SetCutBackgroundPatternVisible(model.CutFillStyle?.BackgroundVisible ?? true);
            graphicSettings.SetCutBackgroundPatternColor(ColorModel.ToRevitColor(model.CutFillStyle?.BackgroundColor));
            graphicSettings.SetCutBackgroundPatternId(backgroundPatternId);
            
            // Halftone is set last; the caller is responsible for applying the returned settings
            // to a view.
            graphicSettings.SetHalftone(model.Halftone);                        

            return graphicSettings;
        }
    }
}
