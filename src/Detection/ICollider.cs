using System;
using System.Collections.Generic;
using Common;

using Autodesk.Revit.DB;

using RevitCommon;

namespace Detection
{
	/// <summary>
	/// 碰撞器接口。
	/// </summary>
	public interface ICollider
	{
		/// <summary>
		/// 获取碰撞器外切圆直径。
		/// </summary>
		/// <returns></returns>
		double GetCircumdiameter();

		/// <summary>
		/// 获取碰撞器内切圆直径。
		/// </summary>
		/// <returns></returns>
		double GetIndiameter();

		/// <summary>
		/// 获取碰撞器的包围盒。
		/// </summary>
		/// <returns></returns>
		BoundingBoxXYZ GetOBB();

		/// <summary>
		/// 碰撞器类型。
		/// </summary>
		ColliderType ColliderType { get; }

		/// <summary>
		/// 对应的图元。
		/// </summary>
		ElemWrap ElemWrap { get; set; }

		/// <summary>
		/// Insulation and Expand change the effective size used by Check.
		/// </summary>
		bool Insulation { get; set; }

		double Expand { get; set; }

		/// <summary>
		/// 碰撞器基线。
		/// </summary>
		Line BaseLine { get; }

		/// <summary>
		/// 获取对应的实体。
		/// </summary>
		/// <returns></returns>
		Solid GetSolid();

		/// <summary>
		/// 根据变换矩阵生成碰撞器。
		/// </summary>
		/// <param name="transform"></param>
		/// <returns></returns>
		ICollider CreateTransformed(Transform transform);

		/// <summary>
		/// 检测碰撞。
		/// </summary>
		/// <param name="other"></param>
		/// <returns>true表示有负空间碰撞；
		/// false表示没有负空间碰撞或只有正空间碰撞；
		/// null表示异常结果。</returns>
		bool? Check(ICollider other);

		/// <summary>
		/// 检测与图元的碰撞。
		/// </summary>
		/// <param name="elem"></param>
		/// <returns></returns>
		bool Check(Element elem);
	}

	/// <summary>
	/// 实体碰撞器。
	/// </summary>
	public sealed class SolidCollider : ColliderBase
	{
		#region Fileds

		/// <summary>
		/// 实体。
		/// </summary>
		private readonly Solid _solid;

		#endregion

		#region Constructors

		/// <summary>
		/// 构造实例。
		/// </summary>
		/// <param name="solid"></param>
		public SolidCollider(Solid solid)
			: base(null)
		{
			// 入参验证
			solid.AssertNotNull("solid");
			// Only a valid solid is stored, so every later intersection call works on a checked
			// solid; an invalid one fails here rather than during a check.
			if (!solid.IsValid())
				throw new ArgumentException("无效的 Solid。");

			// 初始化
			_solid = solid;
			ColliderType = ColliderType.Solid;
		}

		/// <summary>
		/// 构造实例。
		/// </summary>
		/// <param name="solids"></param>
		public SolidCollider(ICollection<Solid> solids)
			: base(null)
		{
			// 入参验证
			solids.AssertNotNullOrEmpty("solids");
			// The collection is merged into one solid first, so a single intersection test covers
			// every piece; an empty or null collection is rejected before the union.
			var solid = SolidUtilities.UnionSolids(solids);
			if (!SolidUtilities.IsValid(solid))
				throw new ArgumentException("无效的 Solid。");

			// 初始化
			_solid = solid;
			ColliderType = ColliderType.Solid;
		}

		#endregion

		#region IRuleChecker

		/// <summary>
		/// 获取碰撞器外切圆直径。
		/// </summary>
		/// <returns></returns>
		public override double GetCircumdiameter()
		{
			// A solid has no circle or box of its own; callers get 0 for both diameters and null
			// for the box, and must not size anything by them.
			return 0d;
		}

		/// <summary>
		/// 获取碰撞器内切圆直径。
		/// </summary>
		/// <returns></returns>
		public override double GetIndiameter()
		{
			return 0d;
		}

		/// <summary>
		/// 获取碰撞器的包围盒。
		/// </summary>
		/// <returns></returns>
		public override BoundingBoxXYZ GetOBB()
		{
			// Null is the fixed answer for a solid collider, so any caller that reads the box must
			// handle null.
			return null;
		}

		#endregion

		#region ICollider

		/// <summary>
		/// 实体。
		/// </summary>
		public Solid Solid
		{
			get { return _solid; }
		}

		/// <summary>
		/// 获取碰撞器对应的实体。
		/// </summary>
		/// <returns></returns>
		public override Solid GetSolid()
		{
			return Solid;
		}

		/// <summary>
		/// 根据变换矩阵生成碰撞器。
		/// </summary>
		/// <param name="transform"></param>
		/// <returns></returns>
		public override ICollider CreateTransformed(Transform transform)
		{
			// 入参验证
			transform.AssertNotNull("transform");

			// 处理变换
			var ts = SolidUtils.CreateTransformed(Solid, transform);
			// The transformed solid goes through the validating constructor, so a transform that
			// yields an invalid solid throws here.
			var ret = new SolidCollider(ts);

			// 返回结果
			return ret;
		}

		/// <summary>
		/// 检测碰撞。
		/// </summary>
		/// <param name="other"></param>
		/// <returns>true表示有负空间碰撞；
		/// false表示没有负空间碰撞或只有正空间碰撞；
		/// null表示异常结果。</returns>
		public override bool? Check(ICollider other)
		{
			// 入参验证
			if (other == null)
				return false;

			// 根据碰撞器类型，选择检测策略
			switch (other.ColliderType)
			{
				// A line collider is tested by its base line against the solid; only segments
				// lying inside the solid count, so a line that only touches the surface gives no
				// clash.
				case ColliderType.Line:
					// 生成相交选项
					var options = new SolidCurveIntersectionOptions
					{
						ResultType = SolidCurveIntersectionMode.CurveSegmentsInside,
					};

					var curveRes = Solid.IntersectWithCurve(other.BaseLine, options);
					// One inside segment is enough to report a clash.
					return curveRes.SegmentCount > 0;
				// Profile colliders are compared as solids; if the other solid is invalid the
				// answer is false (no clash) rather than null.
				case ColliderType.Rectangular:
				case ColliderType.Round:
				case ColliderType.Oval:
					// 获取碰撞器的实体
					var solid = other.GetSolid();

					// 验证实体是否合法
					if (!SolidUtilities.IsValid(solid))
						return false;

					// 获取相交实体
					var intersect = Solid.Intersect(solid);
					// Any non-null intersection counts as a clash, even one of zero volume.
					return intersect != null;
				// Solid against solid, and any new collider type, is not handled and throws
				// instead of returning null.
				default:
					throw new NotSupportedException("不支持的碰撞器类型。");
			}
		}

		#endregion
	}
}
