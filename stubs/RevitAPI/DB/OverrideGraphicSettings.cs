// Stand-in for the host's Autodesk.Revit.DB.OverrideGraphicSettings (RevitAPI): graphic overrides of a
// view for elements or filters (kept as data).
namespace Autodesk.Revit.DB
{
    public class OverrideGraphicSettings : APIObject
    {
        public const int InvalidPenNumber = -1;

        public OverrideGraphicSettings()
        {
        }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            ProjectionLineColor = other.ProjectionLineColor;
            ProjectionLinePatternId = other.ProjectionLinePatternId;
            ProjectionLineWeight = other.ProjectionLineWeight;
            CutLineColor = other.CutLineColor;
            CutLinePatternId = other.CutLinePatternId;
            CutLineWeight = other.CutLineWeight;
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            IsSurfaceForegroundPatternVisible = other.IsSurfaceForegroundPatternVisible;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            IsSurfaceBackgroundPatternVisible = other.IsSurfaceBackgroundPatternVisible;
            CutForegroundPatternColor = other.CutForegroundPatternColor;
            CutForegroundPatternId = other.CutForegroundPatternId;
            IsCutForegroundPatternVisible = other.IsCutForegroundPatternVisible;
            CutBackgroundPatternColor = other.CutBackgroundPatternColor;
            CutBackgroundPatternId = other.CutBackgroundPatternId;
            IsCutBackgroundPatternVisible = other.IsCutBackgroundPatternVisible;
            Transparency = other.Transparency;
            Halftone = other.Halftone;
        }

        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;

        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;

        public int ProjectionLineWeight { get; private set; } = InvalidPenNumber;

        public Color CutLineColor { get; private set; } = Color.InvalidColorValue;

        public ElementId CutLinePatternId { get; private set; } = ElementId.InvalidElementId;

        public int CutLineWeight { get; private set; } = InvalidPenNumber;

        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool IsSurfaceForegroundPatternVisible { get; private set; } = true;

        public Color SurfaceBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool IsSurfaceBackgroundPatternVisible { get; private set; } = true;

        public Color CutForegroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId CutForegroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool IsCutForegroundPatternVisible { get; private set; } = true;

        public Color CutBackgroundPatternColor { get; private set; } = Color.InvalidColorValue;

        public ElementId CutBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;

        public bool IsCutBackgroundPatternVisible { get; private set; } = true;

        public int Transparency { get; private set; }

        public bool Halftone { get; private set; }

        /// <summary>
        /// A null color is stored as InvalidColorValue in this stub, unlike the host, which throws
        /// ArgumentNullException for a null argument; the same holds for each color and pattern id
        /// setter below.
        /// </summary>
        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId patternId)
        {
            ProjectionLinePatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        /// <summary>
        /// Any int is stored here, while the host checks the weight and throws
        /// ArgumentOutOfRangeException for one that is not a valid pen number; the same goes for
        /// SetCutLineWeight.
        /// </summary>
        public OverrideGraphicSettings SetProjectionLineWeight(int weight)
        {
            ProjectionLineWeight = weight;
            return this;
        }

        public OverrideGraphicSettings SetCutLineColor(Color color)
        {
            CutLineColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetCutLinePatternId(ElementId patternId)
        {
            CutLinePatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        public OverrideGraphicSettings SetCutLineWeight(int weight)
        {
            CutLineWeight = weight;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color)
        {
            SurfaceForegroundPatternColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId patternId)
        {
            SurfaceForegroundPatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceForegroundPatternVisible(bool visible)
        {
            IsSurfaceForegroundPatternVisible = visible;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color)
        {
            SurfaceBackgroundPatternColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId patternId)
        {
            SurfaceBackgroundPatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceBackgroundPatternVisible(bool visible)
        {
            IsSurfaceBackgroundPatternVisible = visible;
            return this;
        }

        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color)
        {
            CutForegroundPatternColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId patternId)
        {
            CutForegroundPatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        public OverrideGraphicSettings SetCutForegroundPatternVisible(bool visible)
        {
            IsCutForegroundPatternVisible = visible;
            return this;
        }

        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color)
        {
            CutBackgroundPatternColor = color ?? Color.InvalidColorValue;
            return this;
        }

        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId patternId)
        {
            CutBackgroundPatternId = patternId ?? ElementId.InvalidElementId;
            return this;
        }

        public OverrideGraphicSettings SetCutBackgroundPatternVisible(bool visible)
        {
            IsCutBackgroundPatternVisible = visible;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            if (transparency < 0 || transparency > 100)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(transparency));
            }
            Transparency = transparency;
            return this;
        }

        public OverrideGraphicSettings SetHalftone(bool halftone)
        {
            Halftone = halftone;
            return this;
        }
    }
}
