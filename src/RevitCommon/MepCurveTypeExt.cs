/*
 * Reports whether an MEP curve type has a round profile, by mapping its family name to a family
 * value and asking that value.
 */
namespace RevitCommon
{
	public static class MepCurveTypeExt
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsRound(this Autodesk.Revit.DB.MEPCurveType mepType)
		{
			mepType.AssertNotNullAndValid(nameof(mepType));
			var f = MepFamilyUtils.FromString(mepType.FamilyName);
			return f.IsRound();
		}
	}
}
