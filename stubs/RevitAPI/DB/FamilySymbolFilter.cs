// Stand-in for the host's Autodesk.Revit.DB.FamilySymbolFilter (RevitAPI): passes the symbols of a family.
namespace Autodesk.Revit.DB
{
    public class FamilySymbolFilter : ElementQuickFilter
    {
        public FamilySymbolFilter(ElementId familyId)
            : base(false)
        {
            FamilyId = familyId ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(familyId));
        }

        internal ElementId FamilyId { get; }

        internal override bool Matches(Element element)
        {
            return element is FamilySymbol symbol && symbol.Family != null && symbol.Family.Id == FamilyId;
        }
    }
}
