/*
 * Extension methods over a Revit link type that list its placed instances and report whether it is
 * loaded, both through RevitLinkTypeUtils.
 */
namespace RevitCommon
{
	public static class RevitLinkTypeExtensions
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Collections.Generic.IList<Autodesk.Revit.DB.RevitLinkInstance> GetInstances(this Autodesk.Revit.DB.RevitLinkType linkType)
		{
			return RevitCommon.RevitLinkTypeUtils.GetInstances(linkType);
		}

		/// <summary>
		/// detect if a RevitLinkType is loaded or not
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsLoaded(this Autodesk.Revit.DB.RevitLinkType linkType)
		{
			return RevitCommon.RevitLinkTypeUtils.IsLoaded(linkType);
		}
	}
}
