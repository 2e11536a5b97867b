// Stand-in for the host's Autodesk.Revit.DB.ImageExportOptions, ZoomFitType and ExportRange (RevitAPI): what
// an image export is asked to draw.
namespace Autodesk.Revit.DB
{
    public enum ZoomFitType
    {
        FitToPage = 0,
        Zoom = 1,
    }

    public enum ExportRange
    {
        CurrentView = 0,
        VisibleRegionOfCurrentView = 1,
        SetOfViews = 2,
    }

    public class ImageExportOptions : APIObject
    {
        public ZoomFitType ZoomType { get; set; }

        public int PixelSize { get; set; }

        public ExportRange ExportRange { get; set; }

        public string FilePath { get; set; }
    }
}
