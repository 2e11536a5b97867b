// Stand-in for the host's Autodesk.Revit.DB.Domain (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum Domain
    {
        DomainUndefined = 0,
        DomainHvac = 1,
        DomainElectrical = 2,
        DomainPiping = 3,
        DomainCableTrayConduit = 4
    }
}
