// Stand-in for the host's Autodesk.Revit.DB.FamilySymbol (RevitAPI): a type of a family.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
        internal FamilySymbol()
        {
        }

        public Family Family
        {
            get { return Document?.GetElement(FamilyId) as Family; }
        }

        internal ElementId FamilyId { get; set; } = ElementId.InvalidElementId;

        public override string FamilyName
        {
            get { return Family?.Name ?? string.Empty; }
        }

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }

        /// <summary>The extent of the symbol's geometry in its own coordinates, or null.</summary>
        internal BoundingBoxXYZ LocalBox { get; set; }
    }
}
