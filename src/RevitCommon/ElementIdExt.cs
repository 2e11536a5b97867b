using Autodesk.Revit.DB;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
	/// <summary>
	/// Extensions over ElementIdUtils for reading id values.
	/// </summary>
	public static class ElementIdExt
	{
		/// <summary>
		/// 获取图元 ID 的整型值。
		/// </summary>
		/// <param name="id">图元 ID。</param>
		/// <returns>图元 ID。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int GetIdValue(this ElementId id)
		{
			// Delegates so callers do not read IntegerValue directly.
			return ElementIdUtils.GetIdValue(id);
		}
	}
}
