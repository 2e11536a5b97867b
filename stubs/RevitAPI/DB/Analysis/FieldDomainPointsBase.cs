// Stand-in for the host's Autodesk.Revit.DB.Analysis.FieldDomainPointsBase (RevitAPI).
namespace Autodesk.Revit.DB.Analysis
{
    public abstract class FieldDomainPointsBase
    {
        internal abstract int Count { get; }
    }
}
