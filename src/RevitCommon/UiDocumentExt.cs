/*
 * UIDocument helpers for finding open views, reading the current selection, and asking the user to
 * pick elements. Each pick creates a fresh SinglePicker and runs Execute. Any result other than
 * PickerResult.Success ends the method with null. View lookups forward to ViewUtils.
 */
namespace RevitCommon
{
	public static class UiDocumentExt
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.UI.UIView GetActiveUIView(this Autodesk.Revit.UI.UIDocument uiDoc)
		{
			// A null uiDoc yields null here through the null-conditional call, so no active view
			// is searched.
			var currentView = uiDoc?.GetOpenUIViews();
			if (currentView == null)
			{
				return null;
			}

			// Matches open UI views to the active graphical view by id. The result is null when no
			// open view matches.
			return System.Linq.Enumerable.FirstOrDefault(currentView, a => a.ViewId == uiDoc.ActiveGraphicalView.Id);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Element> GetSelectedElements(this Autodesk.Revit.UI.UIDocument uiDoc)
		{
			// Resolves the currently selected ids to elements in the same document.
			return uiDoc.Document.GetElements(uiDoc.Selection.GetElementIds());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Reference SelectOneRef(this Autodesk.Revit.UI.UIDocument uiDoc)
		{
			var picker = new SinglePicker(uiDoc);
			var result = picker.Execute();
			if(result!= PickerResult.Success)
			{
				return null;
			}

			// A successful pick with no references still yields null, because FirstOrDefault
			// returns null on an empty sequence.
			return System.Linq.Enumerable.FirstOrDefault(picker.PickedData.References);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Element SelectOneElem(this Autodesk.Revit.UI.UIDocument uiDoc)
		{
			var picker = new SinglePicker(uiDoc);
			var result = picker.Execute();
			if(result!= PickerResult.Success)
			{
				return null;
			}

			return System.Linq.Enumerable.FirstOrDefault(picker.PickedData.HostElements);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Collections.Generic.IList<Autodesk.Revit.DB.Element> SelectMultElems(this Autodesk.Revit.UI.UIDocument uiDoc, int count = 2)
		{
			// At least two picks are required, so count 0 or 1 throws. Use SelectOneElem for a
			// single pick.
			if (count < 2)
			{
				throw new System.ArgumentOutOfRangeException(nameof(count));
			}
			var elems = new System.Collections.Generic.List<Autodesk.Revit.DB.Element>();
			for (int i = 0; i < count; ++i)
			{
				// A new picker is created for each pick. With count 3, the user is asked three
				// times in turn.
				var picker = new SinglePicker(uiDoc);
				var result = picker.Execute();
				if(result!= PickerResult.Success)
				{
					// A cancelled or failed pick discards the elements already picked and returns
					// null, not a partial list. For example, with count 3, failing on the second
					// pick returns null.
					return null;
				}
				// A successful pick with no host element adds a null entry. The list length still
				// equals count.
				elems.Add(System.Linq.Enumerable.FirstOrDefault(picker.PickedData.HostElements));
			}

			return elems;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsOpened(this Autodesk.Revit.UI.UIDocument uiDoc, Autodesk.Revit.DB.View v)
		{
			return ViewUtils.IsOpened(uiDoc, v);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool IsOpened(this Autodesk.Revit.UI.UIDocument uiDoc, Autodesk.Revit.DB.View v, out Autodesk.Revit.UI.UIView uiView)
		{
			return ViewUtils.IsOpened(uiDoc, v, out uiView);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.UI.UIView GetUiView(this Autodesk.Revit.UI.UIDocument uiDoc, Autodesk.Revit.DB.View v)
		{
			return ViewUtils.GetUiView(uiDoc, v);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static System.Collections.Generic.IEnumerable<Autodesk.Revit.UI.UIView> GetUiViews(
			this Autodesk.Revit.UI.UIDocument uiDoc, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.View> views)
		{
			return ViewUtils.GetUiViews(uiDoc, views);
		}
	}
}
