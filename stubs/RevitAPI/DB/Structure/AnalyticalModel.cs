// Stand-in for the host's Autodesk.Revit.DB.Structure.AnalyticalModel (RevitAPI): the analytical line of a
// structural element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public class AnalyticalModel : APIObject
    {
        private readonly Element element;
        private readonly Curve curve;

        internal AnalyticalModel(Element element, Curve curve)
        {
            this.element = element;
            this.curve = curve;
        }

        public bool IsValidObject
        {
            get { return element.IsValidObject; }
        }

        public bool IsSingleCurve()
        {
            return true;
        }

        public Curve GetCurve()
        {
            return curve;
        }

        /// <summary>
        /// curveType is ignored here; Revit returns the curves of the requested type.
        /// </summary>
        public IList<Curve> GetCurves(AnalyticalCurveType curveType)
        {
            return new List<Curve> { curve };
        }
    }
}
