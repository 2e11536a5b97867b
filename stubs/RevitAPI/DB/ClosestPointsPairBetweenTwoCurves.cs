// Stand-in for the host's Autodesk.Revit.DB.ClosestPointsPairBetweenTwoCurves (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class ClosestPointsPairBetweenTwoCurves
    {
        public XYZ XYZPointOnFirstCurve { get; internal set; }

        public XYZ XYZPointOnSecondCurve { get; internal set; }

        public double ParameterOnFirstCurve { get; internal set; }

        public double ParameterOnSecondCurve { get; internal set; }

        public double Distance { get; internal set; }
    }
}
