// Stand-in for the host's Autodesk.Revit.DB.MEPSystemType (RevitAPI): the type of a piping or duct system.
namespace Autodesk.Revit.DB
{
    public class MEPSystemType : ElementType
    {
        internal MEPSystemType()
        {
        }

        public string Abbreviation { get; set; } = string.Empty;
    }
}
