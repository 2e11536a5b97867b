// Stand-in for the host's Autodesk.Revit.Creation.Document (RevitAPI): creates elements in a project document.
namespace Autodesk.Revit.Creation
{
    public partial class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document)
            : base(document)
        {
        }
    }
}
