using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
	public sealed class XyzEqualityComparer : IEqualityComparer<XYZ>
	{
		private static readonly XyzEqualityComparer _fast = new XyzEqualityComparer(XyzEqualityMethod.Fast); // 使用 XYZ.IsAlmostEqualTo 比较
		private static readonly XyzEqualityComparer _distance = new XyzEqualityComparer(XyzEqualityMethod.Distance); // 按距离比较
		private XyzEqualityMethod _method;

		public static XyzEqualityComparer Fast => _fast;
		public static XyzEqualityComparer Distance => _distance;

		/// <summary>
		/// 初始化一个用于几何计算的 <see cref="XyzEqualityComparer"/>。
		/// </summary>
		private XyzEqualityComparer(XyzEqualityMethod method)
		{
			Method = method;
		}

		private XyzEqualityMethod Method { get => _method; set => _method = value; }

		internal enum XyzEqualityMethod
		{
			Fast,
			Distance
		}

		public bool Equals(XYZ x, XYZ y)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (x == null && y == null)
				return true;

			// After the earlier checks, exactly one null side means the points are unequal.
			if (x == null ^ y == null)
				return false;

			if (Method == XyzEqualityMethod.Fast)
			{
				return x.IsAlmostEqualTo(y, 1e-6); // Revit 内置函数
			}
			else if (Method == XyzEqualityMethod.Distance)
			{
				// Distance mode uses its own tolerance check, and its result can differ from
				// IsAlmostEqualTo for the same 1e-6.
				return x.AlmostEqual(y, 1e-6); // 自定义函数
			}
			else
			{
				throw ExceptionHelper.ArgumentOutOfRange(nameof(Method), Method.ToString());
			}
		}

		/// <summary>
		/// All points share one hash, so the tolerance in Equals decides equality in a hash set
		/// or dictionary.
		/// </summary>
		public int GetHashCode(XYZ obj)
		{
			return 0;
		}
	}
}
