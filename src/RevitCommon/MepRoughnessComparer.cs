/*
 * Orders MEP curves by their own primary roughness, then by diameter (round) or width (other
 * shapes), then by a secondary roughness, with each step compared within a tolerance. Cached
 * instances, one per size type, back the static helpers. These sort ascending, keep the elements
 * whose primary roughness matches the last one, and sort that group again so its last element
 * ranks highest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
	/// <summary>
	/// 比较两个风管的粗糙度。会按照主粗糙度，直径（或宽度），次粗糙度的顺序来对比
	/// </summary>
	public sealed class MepRoughnessComparer : IComparer<MEPCurve>
	{
		private static MepRoughnessComparer _insulation; // 用于按内衬层外侧边排序的实例。
		private static MepRoughnessComparer _outside; // 用于按管壁厚度边排序的实例。
		private static MepRoughnessComparer _inside; // 用于按干净内壁排序的实例。
		private static MepRoughnessComparer _nominal; // 用于按名义直径边排序的实例。

		private readonly SizeType _sizeType;
		/// <summary>
		/// Applies to all three comparison stages; setting it on a shared static instance changes
		/// the result for every caller of that instance.
		/// </summary>
		private double _tolerance = 1e-6;

		/// <summary>
		/// Each instance is created on first access and reused afterwards.
		/// </summary>
		public static MepRoughnessComparer Insulation => _insulation ?? (_insulation = new MepRoughnessComparer(SizeType.Insulation));
		public static MepRoughnessComparer Outside => _outside ?? (_outside = new MepRoughnessComparer(SizeType.Outside));
		public static MepRoughnessComparer Inside => _inside ?? (_inside = new MepRoughnessComparer(SizeType.Inside));
		public static MepRoughnessComparer Nominal => _nominal ?? (_nominal = new MepRoughnessComparer(SizeType.Nominal));

		private MepRoughnessComparer() { }

		/// <summary>
		/// 初始化一个 RoughnessComparer 对象。
		/// </summary>
		/// <param name="sizeType">风管尺寸类型。</param>
		public MepRoughnessComparer(SizeType sizeType) => _sizeType = sizeType;

		/// <summary>
		/// 数字比较的容差。
		/// </summary>
		public double Tolerance { get => _tolerance; set => _tolerance = value; }

		public int Compare(MEPCurve x, MEPCurve y)
		{
			// The same id in the same document is the same element, so it returns equal without
			// reading any parameters.
			if (x.Id == y.Id && x.InSameDocument(y))
				return 0;

			double xRoughness = x.GetSelfRoughness(_sizeType, false);
			double yRoughness = y.GetSelfRoughness(_sizeType, false);
			int compareResult = xRoughness.Compare(yRoughness, Tolerance);

			if (compareResult != 0)
				return compareResult;

			// Reached only when the primary roughness ties; a round curve's diameter can be
			// compared against a rectangular curve's width.
			xRoughness = x.IsRound() ? x.GetDiameter(_sizeType) : x.GetWidth(_sizeType);
			yRoughness = y.IsRound() ? y.GetDiameter(_sizeType) : y.GetWidth(_sizeType);
			compareResult = xRoughness.Compare(yRoughness, Tolerance);

			if (compareResult != 0)
				return compareResult;

			// Last tiebreak: the roughness read with the flag set to true.
			xRoughness = x.GetSelfRoughness(_sizeType, true);
			yRoughness = y.GetSelfRoughness(_sizeType, true);
			return xRoughness.Compare(yRoughness, Tolerance);
		}

		/// <summary>
		/// 获取最粗糙的风管元素集合（粗糙度相同）。
		/// </summary>
		/// <param name="st">风管尺寸类型。</param>
		/// <param name="elems">待判断的风管元素。</param>
		/// <returns></returns>
		public static IEnumerable<MEPCurve> GetMostRoughElems(SizeType st, IEnumerable<MEPCurve> elems)
		{
			List<MEPCurve> resultElems = new List<MEPCurve>();
			List<MEPCurve> list = elems.ToList();

			switch (st)
			{
				case SizeType.Nominal:
					list.Sort(Nominal);
					break;
				case SizeType.Inside:
					list.Sort(Inside);
					break;
				case SizeType.Outside:
					list.Sort(Outside);
					break;
				case SizeType.Insulation:
					list.Sort(Insulation);
					break;
				default:
					// Any size type other than the four listed is rejected.
					throw new InvalidOperationException();
			}

			// An empty input makes Last throw. Example: primary roughness values 0.1, 0.3 and 0.3
			// sort to a last value of 0.3, so both 0.3 elements are kept. The match uses
			// Constants.Epsilon, not Tolerance.
			double lastRoughness = list.Last().GetSelfRoughness(st, false);

			foreach (var elem in list)
			{
				if (elem.GetSelfRoughness(st, false).AlmostEquals(lastRoughness, Constants.Epsilon))
				{
					resultElems.Add(elem);
				}
			}

			// Same comparer as above, so the last element of the group is the largest in size,
			// then in secondary roughness.
			switch (st)
			{
				case SizeType.Nominal:
					resultElems.Sort(Nominal);
					break;
				case SizeType.Inside:
					resultElems.Sort(Inside);
					break;
				case SizeType.Outside:
					resultElems.Sort(Outside);
					break;
				case SizeType.Insulation:
					resultElems.Sort(Insulation);
					break;
			}

			return resultElems;
		}

		/// <summary>
		/// 获取最粗糙的风管元素集合（粗糙度相同）。
		/// </summary>
		/// <param name="st">风管尺寸类型。</param>
		/// <param name="elems">待判断的风管元素。</param>
		/// <returns></returns>
		public static IEnumerable<MEPCurve> GetMostRoughElems(SizeType st, params MEPCurve[] elems)
		{
			// The params array is converted to a list and passed on; an empty array reaches Last
			// and throws.
			return GetMostRoughElems(st, elems.ToList());
		}

		/// <summary>
		/// 获取最粗糙的风管元素。
		/// </summary>
		/// <param name="st">风管尺寸类型。</param>
		/// <param name="elems">待判断的风管元素。</param>
		/// <returns></returns>
		public static MEPCurve GetMostRoughElem(SizeType st, IEnumerable<MEPCurve> elems)
		{
			// Picks the highest-ranked element among those tied at the top primary roughness.
			return GetMostRoughElems(st, elems).Last();
		}

		/// <summary>
		/// 获取最粗糙的风管元素。
		/// </summary>
		/// <param name="st">风管尺寸类型。</param>
		/// <param name="elems">待判断的风管元素。</param>
		/// <returns></returns>
		public static MEPCurve GetMostRoughElem(SizeType st, params MEPCurve[] elems)
		{
			return GetMostRoughElems(st, elems).Last();
		}
	}
}
