// Stand-in for the host's Autodesk.Revit.DB.Mechanical.DuctShape (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public enum DuctShape
    {
        Round = 0,
        Rectangular = 1,
        Rect = Rectangular,
        Oval = 2
    }
}
