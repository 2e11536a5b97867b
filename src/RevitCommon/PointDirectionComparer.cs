using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
	/// <summary>
	/// 表示指定方向的 <see cref="XYZ"/> 比较器。
	/// </summary>
	public class PointDirectionComparer : IComparer<XYZ>
	{
		private readonly XYZ _direction;

		/// <summary>
		/// 创建一个新的比较器。
		/// </summary>
		public static PointDirectionComparer Create(XYZ vector)
		{
			return new PointDirectionComparer(vector);
		}

		/// <summary>
		/// 初始化一个新的比较器。
		/// </summary>
		/// <param name="vector">方向向量。</param>
		public PointDirectionComparer(XYZ vector)
		{
			// A zero vector gives no order, so it is rejected here rather than in Compare.
			vector.AssertNotZeroVector("vector");

			_direction = vector;
		}

		/// <summary>
		/// 获取一个方向向量。
		/// </summary>
		public XYZ Direction => _direction;

		/// <summary>
		/// Points are ordered by their position along Direction as judged by PointCompareTo.
		/// </summary>
		public int Compare(XYZ x, XYZ y) => XyzPointUtils.PointCompareTo(x, y, Direction);
	}
}
