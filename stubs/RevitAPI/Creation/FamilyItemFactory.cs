// Stand-in for the host's Autodesk.Revit.Creation.FamilyItemFactory (RevitAPI): creates elements in a family document.
namespace Autodesk.Revit.Creation
{
    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document)
            : base(document)
        {
        }
    }
}
