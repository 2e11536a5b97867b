/*
 * Holds an optional position and intersection solid for a result; Clear sets both to null.
 */
using Autodesk.Revit.DB;

namespace Detection
{
    class ResultAppendage
    {
        public XYZ Position { get; set; }
        public Solid IntersectSolid { get; set; }

        public void Clear()
        {
            this.Position = null;
            this.IntersectSolid = null;
        }
    }
}
