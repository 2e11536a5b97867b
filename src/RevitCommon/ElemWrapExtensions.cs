/*
 * Extension methods that let callers query an ElemWrap with instance syntax. Each method passes
 * its arguments unchanged to the static method of the same name on ElemWrapUtils and returns that
 * result, so all section and direction logic lives there.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
	/// <summary>
	/// 专门用于获取构件包裹体的截面尺寸的扩展方法。
	/// </summary>
	public static class ElemWrapExtensions
	{
		/// <summary>
		/// 获取截面
		/// </summary>
		/// <param name="elemWrap"></param>
		/// <param name="sizeType"></param>
		/// <param name="isForOpening"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ISection GetSection(this ElemWrap elemWrap, SizeType sizeType, bool isForOpening)
		{
			return ElemWrapUtils.GetSection(elemWrap, sizeType, isForOpening);
		}

		/// <summary>
		/// Returns the five-value tuple from ElemWrapUtils.GetSectionSize for the two given
		/// vectors; that method defines what each tuple slot means.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Tuple<double, double, double, double, double> GetSectionSize(this ElemWrap elemWrap, XYZ vector1, XYZ vector2, SizeType sizeType)
		{
			return ElemWrapUtils.GetSectionSize(elemWrap, vector1, vector2, sizeType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Tuple<double, double, double, double, double> GetSectionSizeForOpening(this ElemWrap elemWrap, XYZ vector1, XYZ vector2, SizeType sizeType)
		{
			// Forwards in the same way as GetSectionSize, but to the opening variant, matching the
			// isForOpening flag of GetSection.
			return ElemWrapUtils.GetSectionSizeForOpening(elemWrap, vector1, vector2, sizeType);
		}

		/// <summary>
		/// 得到包裹体自身的指定的方向
		/// </summary>
		/// <param name="elemWrap">包裹体实例</param>
		/// <param name="orient">包裹体实例的方向类型</param>
		/// <returns>指定的方向，用于长度、宽度、高度等计算</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ GetSelfDirection(this ElemWrap elemWrap, RevitOrient orient)
		{
			return ElemWrapUtils.GetSelfDirection(elemWrap, orient);
		}
	}
}
