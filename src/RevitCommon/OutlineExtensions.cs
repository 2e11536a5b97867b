/*
 * Extension methods over Revit Outline for centre, size, expansion, conversion to a bounding box
 * or solid, and union. Each method forwards unchanged to the matching OutlineUtils method. Some
 * return a new value, and others (SetSize, UnionBy) return void and act on the outline passed in.
 */
namespace RevitCommon
{
	public static class OutlineExtensions
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.XYZ GetCenter(this Autodesk.Revit.DB.Outline outline)
		{
			return OutlineUtils.GetCenter(outline);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.XYZ GetSize(this Autodesk.Revit.DB.Outline outline)
		{
			return OutlineUtils.GetSize(outline);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetSize(this Autodesk.Revit.DB.Outline outline, Autodesk.Revit.DB.XYZ size)
		{
			// Returns nothing. Whatever SetSize does is applied to the outline argument itself.
			OutlineUtils.SetSize(outline, size);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.BoundingBoxXYZ ToBoundingBox(this Autodesk.Revit.DB.Outline outline)
		{
			return OutlineUtils.ToBoundingBox(outline);
		}

		/// <summary>
		///     Expandes the outline by specified value. The expand value
		///     is applied for each axis and in both directions.
		/// </summary>
		/// <param name="outline">Outline to be expanded</param>
		/// <param name="expand">Expand value</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Outline Expand(this Autodesk.Revit.DB.Outline outline, double expand)
		{
			// Returns an Outline from the helper, unlike SetSize and UnionBy, which return
			// nothing.
			return OutlineUtils.Expand(outline, expand);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Solid ToSolid(this Autodesk.Revit.DB.Outline outline)
		{
			return OutlineUtils.ToSolid(outline);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void UnionBy(this Autodesk.Revit.DB.Outline outline, Autodesk.Revit.DB.Outline other)
		{
			// The void counterpart of Union below. No combined outline is handed back to the
			// caller.
			OutlineUtils.UnionBy(outline, other);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.DB.Outline Union(this Autodesk.Revit.DB.Outline outline, Autodesk.Revit.DB.Outline other)
		{
			return OutlineUtils.Union(outline, other);
		}
	}
}
