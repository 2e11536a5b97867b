namespace Autodesk.Revit.DB
{
    using System.Windows;

    /// <summary>
    /// CylindricalSurface
    /// </summary>
    public class CylindricalSurface
    {

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="frameOfReference">frameOfReference</param>
        /// <param name="radius">radius</param>
        /// <returns>CylindricalSurface</returns>
        public static CylindricalSurface Create(Frame frameOfReference, double radius)
        {
            // Copies the frame's origin and its X, Y and Z bases as they stand, with no check or
            // normalization, so the side directions and axis are only as orthonormal as the frame
            // passed in. Radius is stored unchecked, so zero or negative values are kept.
            return new CylindricalSurface()
            {
                Origin = frameOfReference.Origin,
                Radius = radius,
                XDir = frameOfReference.BasisX,
                YDir = frameOfReference.BasisY,
                Axis = frameOfReference.BasisZ,
            };
        }


        /// <summary>
        /// Origin
        /// </summary>
        public XYZ Origin { get; private set; }

        /// <summary>
        /// Radius
        /// </summary>
        public double Radius { get; private set; }


        /// <summary>
        /// xdir
        /// </summary>
        public XYZ XDir { get; private set; }

        /// <summary>
        /// ydir
        /// </summary>
        public XYZ YDir { get; private set; }


        /// <summary>
        /// Axis
        /// </summary>
        public XYZ Axis { get; private set; }
    }
}
