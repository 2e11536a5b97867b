// Stand-in for the host's Autodesk.Revit.DB.Frame (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class Frame : APIObject
    {
        public Frame()
            : this(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ)
        {
        }

        /// <summary>
        /// This stub stores any four vectors as given, while Revit's Frame requires an orthonormal
        /// basis and rejects other vectors.
        /// </summary>
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }
    }
}
