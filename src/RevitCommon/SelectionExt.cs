/*
 * Selection helpers: Clear empties the current selection, and IsEmpty tests whether any element
 * ids are selected.
 */
namespace RevitCommon
{
	public static class SelectionExt
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Clear(this Autodesk.Revit.UI.Selection.Selection selection)
		{
			// The selection is cleared by replacing it with an empty id list.
			selection.SetElementIds(new System.Collections.Generic.List<Autodesk.Revit.DB.ElementId>());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsEmpty(this Autodesk.Revit.UI.Selection.Selection selection)
		{
			return Common.Collections.EnumerableExt.IsEmpty(selection.GetElementIds());
		}
	}
}
