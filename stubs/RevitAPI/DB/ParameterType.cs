// Stand-in for the host's Autodesk.Revit.DB.ParameterType and StorageType (RevitAPI).
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only some of the host's ParameterType members are defined here.
    /// </summary>
    public enum ParameterType
    {
        Invalid = 0,
        Text = 1,
        Integer = 2,
        Number = 3,
        Length = 4,
        Area = 5,
        Volume = 6,
        Angle = 7,
        URL = 8,
        Material = 9,
        YesNo = 10,
        FamilyType = 17,
    }

    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4,
    }
}
