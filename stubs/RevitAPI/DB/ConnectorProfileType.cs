// Stand-in for the host's Autodesk.Revit.DB.ConnectorProfileType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2
    }
}
