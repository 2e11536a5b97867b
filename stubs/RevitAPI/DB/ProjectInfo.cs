// Stand-in for the host's Autodesk.Revit.DB.ProjectInfo (RevitAPI): the project's information element.
namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
        internal ProjectInfo()
        {
        }
    }
}
