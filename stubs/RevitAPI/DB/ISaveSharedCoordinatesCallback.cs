// Stand-in for the host's Autodesk.Revit.DB.ISaveSharedCoordinatesCallback (RevitAPI): asked what to do with
// a link's changed shared coordinates when it is unloaded.
namespace Autodesk.Revit.DB
{
    public interface ISaveSharedCoordinatesCallback
    {
        SaveModifiedLinksOptions GetSaveModifiedLinksOption(RevitLinkType link);
    }

    public enum SaveModifiedLinksOptions
    {
        SaveLinks = 0,
        DoNotSaveLinks = 1,
    }
}
