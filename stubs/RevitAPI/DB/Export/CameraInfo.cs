// Stand-in for the host's Autodesk.Revit.DB.CameraInfo (RevitAPI): the camera of a perspective view.
namespace Autodesk.Revit.DB
{
    public class CameraInfo
    {
        internal CameraInfo(double targetDistance)
        {
            TargetDistance = targetDistance;
        }

        internal double TargetDistance { get; }

        public bool IsValidObject => true;
    }
}
