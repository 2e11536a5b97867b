// Stand-in for the host's Autodesk.Revit.DB.IUpdater (RevitAPI): an updater run when its triggers fire.
namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);

        string GetAdditionalInformation();

        ChangePriority GetChangePriority();

        UpdaterId GetUpdaterId();

        string GetUpdaterName();
    }
}
