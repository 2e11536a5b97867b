// Stand-in for the host's Autodesk.Revit.DB.ViewOrientation3D (RevitAPI): the eye, up and forward of a 3D view.
namespace Autodesk.Revit.DB
{
    public class ViewOrientation3D : APIObject
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            if (eyePosition == null || upDirection == null || forwardDirection == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("The eye, up and forward must be given.");
            }
            if (System.Math.Abs(upDirection.Normalize().DotProduct(forwardDirection.Normalize())) > 1e-9)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The up and forward directions are not perpendicular.");
            }
            EyePosition = eyePosition;
            UpDirection = upDirection.Normalize();
            ForwardDirection = forwardDirection.Normalize();
        }

        /// <summary>
        /// Settable here; in Revit these three properties are read-only.
        /// </summary>
        public XYZ EyePosition { get; set; }

        public XYZ UpDirection { get; set; }

        public XYZ ForwardDirection { get; set; }
    }
}
