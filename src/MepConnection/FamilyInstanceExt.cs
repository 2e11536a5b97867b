/*
 * Exposes FamilyInstanceUtils.HasDirectTransition as the HasTransition extension on
 * FamilyInstance, forwarding it unchanged.
 */
namespace MepConnection
{
    using Autodesk.Revit.DB;

    public static class FamilyInstanceExt
    {
        public static bool HasTransition(this FamilyInstance fi)
        {
            return FamilyInstanceUtils.HasDirectTransition(fi);
        }
    }
}
