/*
 * Extension methods over a placed Revit link instance: its link type, external file reference,
 * load state, and unloading. Every method forwards to RevitLinkInstanceUtils without adding logic.
 */
namespace RevitCommon
{
	public static class RevitLinkInstanceExtensions
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.RevitLinkType GetRevitLinkType(this Autodesk.Revit.DB.RevitLinkInstance linkInstance)
		{
			return RevitCommon.RevitLinkInstanceUtils.GetRevitLinkType(linkInstance);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.ExternalFileReference GetExternalFileReferenceExt(this Autodesk.Revit.DB.RevitLinkInstance linkInstance)
		{
			// The extension is named GetExternalFileReferenceExt, but it calls the helper named
			// GetExternalFileReference.
			return RevitCommon.RevitLinkInstanceUtils.GetExternalFileReference(linkInstance);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsLoaded(this Autodesk.Revit.DB.RevitLinkInstance linkInstance)
		{
			return RevitCommon.RevitLinkInstanceUtils.IsLoaded(linkInstance);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Unload(
			this Autodesk.Revit.DB.RevitLinkInstance linkInstance,
			Autodesk.Revit.DB.ISaveSharedCoordinatesCallback callback = null)
		{
			// The optional shared-coordinates callback is passed through unchanged. It is null
			// when the caller omits it.
			RevitCommon.RevitLinkInstanceUtils.Unload(linkInstance, callback);
		}
	}
}
