// Stand-in for the host's Autodesk.Revit.DB.MechanicalFitting (RevitAPI): the MEP part of a fitting.
namespace Autodesk.Revit.DB
{
    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(FamilyInstance owner)
            : base(owner)
        {
        }

        public PartType PartType => PartTypeOf(Owner);

        /// <summary>The part type that the instance's family gives (its FAMILY_CONTENT_PART_TYPE).</summary>
        internal static PartType PartTypeOf(FamilyInstance instance)
        {
            var p = instance.Symbol?.Family?.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            return p == null ? PartType.Undefined : (PartType)p.AsInteger();
        }
    }
}
