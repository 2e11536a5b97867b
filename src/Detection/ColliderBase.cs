/*
 * Represents a bound base line with a cross-section and decides whether two colliders, or a
 * collider and a Revit element, collide. Subclasses supply the diameters, an oriented box and a
 * solid. This class combines the diameters with a LineRelation between the two base lines to give
 * a yes, no or unknown answer. For an element, it first tries the element's own collider, then
 * falls back to a Revit solid-intersection filter built from GetSolid. The relation and the filter
 * are each created once per instance and reused on later calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞器基类。
    /// </summary>
    public abstract class ColliderBase : ICollider
    {
        /// <summary>
        /// Each concrete constructor sets this through the protected setter, and LineCollider.Check
        /// switches on it to pick a test.
        /// </summary>
        private ColliderType _colliderType;

        /// <summary>
        /// ColliderUtils.GetSection reads this and requires it to be non-null, because it takes the
        /// section's top direction from it.
        /// </summary>
        private ElemWrap _elemWrap;

        private bool _insulation;

        private double _expand;

        /// <summary>
        /// Cache for the oriented box: subclasses fill it on the first GetOBB call and return the
        /// same object afterwards.
        /// </summary>
        private BoundingBoxXYZ _obb;

        /// <summary>
        /// Built from the first GetSolid result and then reused, so later changes to the solid are
        /// not seen by the filter.
        /// </summary>
        private ElementIntersectsSolidFilter _filter;

        /// <summary>
        /// A single LineRelation serves every other collider; each call only swaps its second line.
        /// </summary>
        private LineRelation _relation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Line _baseLine;

        /// <summary>
        /// 初始化 <see cref="ColliderBase"/> 类的新实例，所提供的线将成为碰撞器的基线。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        [DebuggerNonUserCode(), DebuggerStepThrough()]
        protected ColliderBase(Line line)
        {
            // A null line is accepted and leaves BaseLine null; a non-null line must be bound,
            // otherwise ArgumentException is thrown.
            if (line != null)
            {
                if (!line.IsBound)
                {
                    throw new ArgumentException("line 不是线段。");
                }
                // The stored line is rebuilt with Line.CreateBound from end point 0 to end point 1
                // of the argument.
                var startPoint = line.GetEndPoint(0);
                var endPoint = line.GetEndPoint(1);
                _baseLine = Line.CreateBound(startPoint, endPoint);
            }
        }

        /// <summary>
        /// 获取碰撞器的类型。
        /// </summary>
        [DebuggerNonUserCode()]
        public ColliderType ColliderType
        {
            get
            {
                return _colliderType;
            }

            protected set
            {
                _colliderType = value;
            }
        }

        /// <summary>
        /// 获取碰撞器关联的族实例。
        /// </summary>
        [DebuggerNonUserCode()]
        public ElemWrap ElemWrap
        {
            get
            {
                return _elemWrap;
            }

            set
            {
                _elemWrap = value;
            }
        }

        /// <summary>
        /// 获取是否启用绝热。
        /// </summary>
        [DebuggerNonUserCode()]
        public bool Insulation
        {
            get
            {
                return _insulation;
            }

            set
            {
                _insulation = value;
            }
        }

        /// <summary>
        /// 获取碰撞器扩张系数。
        /// </summary>
        [DebuggerNonUserCode()]
        public double Expand
        {
            get
            {
                return _expand;
            }

            set
            {
                _expand = value;
            }
        }

        /// <summary>
        /// 获取碰撞器的有向包围盒。
        /// </summary>
        [DebuggerNonUserCode()]
        protected BoundingBoxXYZ Obb
        {
            get
            {
                return _obb;
            }
            set
            {
                _obb = value;
            }
        }

        /// <summary>
        /// 获取碰撞器的基线。
        /// </summary>
        [DebuggerNonUserCode()]
        public Line BaseLine
        {
            get
            {
                return _baseLine;
            }
        }

        /// <summary>
        /// 获取碰撞器的外径。
        /// </summary>
        /// <returns>碰撞器的外径。</returns>
        public abstract double GetCircumdiameter();

        /// <summary>
        /// 获取碰撞器的内径。
        /// </summary>
        /// <returns>碰撞器的内径。</returns>
        public abstract double GetIndiameter();

        /// <summary>
        /// 获取碰撞器的有向包围盒，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的有向包围盒。</returns>
        public abstract BoundingBoxXYZ GetOBB();

        /// <summary>
        /// 获取碰撞器的实体，若不存在返回 null。
        /// </summary>
        /// <returns>碰撞器的实体。</returns>
        public abstract Solid GetSolid();

        /// <summary>
        /// 将变换应用到当前碰撞器并创建一个新的碰撞器，返回此新碰撞器。
        /// </summary>
        /// <param name="transform">要应用于碰撞器的变换。</param>
        /// <returns>应用变换后的新碰撞器。</returns>
        public abstract ICollider CreateTransformed(Transform transform);

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        private ElementIntersectsSolidFilter GetFilter()
        {
            // GetSolid runs only on the first element check that reaches the filter fallback.
            if (_filter == null)
            {
                _filter = new ElementIntersectsSolidFilter(this.GetSolid());
            }
            return _filter;
        }

        /// <summary>
        /// 获取与传入碰撞器的几何关系。
        /// </summary>
        /// <param name="collider">碰撞器。</param>
        /// <returns></returns>
        [DebuggerNonUserCode(), DebuggerStepThrough()]
        protected LineRelation GetRelation(ICollider collider)
        {
            // The first call pairs BaseLine with the other collider's base line; later calls only
            // replace Line2, so an earlier returned relation now describes the latest collider.
            if (_relation == null)
            {
                _relation = new LineRelation(BaseLine, collider.BaseLine);
            }
            else
            {
                _relation.Line2 = collider.BaseLine;
            }
            return _relation;
        }
        
        /// <summary>
        /// 获取碰撞器关联的实体。
        /// </summary>
        /// <returns>关联的实体。</returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public virtual IEnumerable<Solid> GetSolids()
        {
            // Returns zero or one solid, depending on whether GetSolid gives null.
            var solids = new List<Solid>();
            var solid = this.GetSolid();
            if (solid != null)
            {
                solids.Add(solid);
            }
            return solids;
        }

        /// <summary>
        /// 检查此碰撞器是否与另一个碰撞器发生碰撞。
        /// </summary>
        /// <param name="other">要检查的碰撞器。</param>
        /// <returns>
        /// 如果此碰撞器与另一个碰撞器发生碰撞，则为 true,
        /// 如果未发生碰撞，则为 false;
        /// 如果无法确定，则为 null。
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public virtual bool? Check(ICollider other)
        {
            // The default check is purely geometric, using base lines and diameters; the box-based
            // subclasses call it first and fall back to box tests when it returns null.
            return this.CheckByRelation(other);
        }

        /// <summary>
        /// 检查此碰撞器是否与传入的元素发生碰撞。
        /// </summary>
        /// <param name="elem">要检查的元素。</param>
        /// <returns>
        /// 如果此碰撞器与元素发生碰撞，则为 true,
        /// 如果未发生碰撞，则为 false。
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        public bool Check(Element elem)
        {
            // GetCollider is an extension on Element; if it yields a collider and that check is
            // decisive, the answer is returned without the Revit filter.
            var elemCollider = elem.GetCollider();
            if (elemCollider != null)
            {
                var result = this.Check(elemCollider);
                if (result != null)
                {
                    return (bool)result;
                }
            }
            // Reached when the element has no collider or the check returned null; PassesFilter
            // asks Revit whether the element intersects this collider's solid.
            var filter = this.GetFilter();
            return filter.PassesFilter(elem.Document, elem.Id);
        }

        /// <summary>
        /// 通过计算传入碰撞器与自身的外径球体和内径球体的相交情况和几何关系来检查传入的碰撞器是否与自身发生碰撞。
        /// </summary>
        /// <param name="collider">要检查的碰撞器。</param>
        /// <returns>
        /// 如果传入的碰撞器与自身发生碰撞，则为 true,
        /// 如果未发生碰撞，则为 false;
        /// 如果无法确定，则为 null。
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        protected bool? CheckByRelation(ICollider collider)
        {
            // Collects the relation and both pairs of diameters, so DoCheckByRelation works only
            // on numbers and the relation.
            var relation = GetRelation(collider);
            var diaC1 = this.GetCircumdiameter();
            var diaI1 = this.GetIndiameter();
            var diaC2 = collider.GetCircumdiameter();
            var diaI2 = collider.GetIndiameter();
            return this.DoCheckByRelation(relation, diaC1, diaI1, diaC2, diaI2);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode(), DebuggerStepThrough()]
        private bool? DoCheckByRelation(LineRelation relation, double diaC1, double diaI1, double diaC2, double diaI2)
        {
            // offset is the sum of the two circumscribed radii and inner the sum of the two
            // inscribed radii; a round collider of diameter 2 against a 3 by 4 rectangle gives
            // offset (2+5)/2 = 3.5 and inner (2+3)/2 = 2.5.
            var offset = (diaC1 + diaC2) / 2;
            var inner = (diaI1 + diaI2) / 2;
            // If the base lines are farther apart than the combined circumscribed radii, the
            // sections cannot meet; in the example above, a distance of 4 returns false.
            if (relation.Distance.GreaterThan(offset, Constants.Epsilon))
            {
                return false;
            }
            // An all-null point pair means the relation found no closest-point pair between the
            // two lines.
            if (relation.PointPair.IsAllNull())
            {
                // 两线无交点，平行重合。
                if (relation.IsParallelOverlapped)
                {
                    // Overlapping parallel lines collide only when their unbounded distance is
                    // below inner; in the example, a distance of 2 returns true, while 3 falls
                    // through to null.
                    if (relation.UnboundDistance.LessThan(inner, Constants.CollisionTolerance))
                    {
                        return true;
                    }
                }
                else
                {
                    // Parallel lines that do not overlap along their length are reported as not
                    // colliding.
                    return false;
                }
            }
            else
            {
                // Collinear lines that have a point pair are reported as not colliding.
                if (relation.IsCollinear)
                {
                    return false;
                }

                if (relation.IsOnLine1)
                {
                    // When IsOnLine1 and IsOnLine2 both hold, a distance below inner means the
                    // inscribed sections overlap, so the collision is certain.
                    if (relation.IsOnLine2)
                    {
                        if (relation.Distance.LessThan(inner, Constants.CollisionTolerance))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // 垂直
                        if (relation.IsPerpendicular &&
                            relation.Distance.LessThan(diaI1 / 2, Constants.CollisionTolerance))
                        {
                            // Reached only when IsOnLine1 alone holds, the lines are perpendicular
                            // and the distance is below this collider's own inscribed radius diaI1
                            // / 2; the other collider's size is not used.
                            return true;
                        }
                    }
                }
                else
                {
                    // 同理
                    if (relation.IsOnLine2 &&
                        relation.IsPerpendicular &&
                        relation.Distance.LessThan(diaI2 / 2, Constants.CollisionTolerance))
                    {
                        // The mirror case: only IsOnLine2 holds, and the limit is the other
                        // collider's inscribed radius diaI2 / 2.
                        return true;
                    }
                }
            }
            // Every case not proven either way ends here as null, so the caller runs a finer test.
            return null;
        }
    }
}
