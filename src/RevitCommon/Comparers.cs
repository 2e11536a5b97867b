/*
 * Provides two comparers for Revit objects. ElemIdComparer orders elements by integer id through
 * two shared instances, each fixed at construction to ascending or descending.
 * GeometryObjectComparer decides equality through GeometryObjectUtils.AlmostEquals, with a stored
 * transform and a positive tolerance. It returns a constant hash, so hashed collections fall back
 * to pairwise Equals calls.
 */
using Autodesk.Revit.DB;
using Common;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 按 Id 对 Revit 元素进行排序。
    /// </summary>
    public sealed class ElemIdComparer : IComparer<Element>
    {
        #region Properties
        /// <summary>
        /// Set only by the private constructor, so each shared instance keeps one direction for its
        /// whole life.
        /// </summary>
        private bool IsDescending { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        private static readonly ElemIdComparer _ascend;
        /// <summary>
        /// 递增的比较器。
        /// </summary>
        public static ElemIdComparer Ascend
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _ascend;
        }

        private static readonly ElemIdComparer _descend;
        /// <summary>
        /// 递减的比较器。
        /// </summary>
        public static ElemIdComparer Descend
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _descend;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor is private, so these two objects are the only instances and callers
        /// choose between Ascend and Descend.
        /// </summary>
        static ElemIdComparer()
        {
            _ascend = new ElemIdComparer(false);
            _descend = new ElemIdComparer(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ElemIdComparer(bool descend)
        {
            IsDescending = descend;
        }
        #endregion

        #region IComparer<Element> 实现
        /// <summary>
        /// 比较两个元素 <see cref="Element.Id"/>.<see cref="ElementId.IntegerValue"/> 的大小，并根据属性 <see cref="IsDescending"/> 输出另一侧的结果。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Element x, Element y)
        {
            // Both elements must be non-null, since their Id is read directly.
            int id1 = x.Id.IntegerValue;
            int id2 = y.Id.IntegerValue;

            if (id1 == id2) return 0;

            // For example, ids 5 and 9 give -1 with Ascend and 1 with Descend, so Descend sorts 9
            // before 5.
            if (id1 < id2) return IsDescending ? 1 : -1;

            if (id1 > id2) return IsDescending ? -1 : 1;

            // ReSharper disable once LocalizableElement
            throw new InvalidOperationException("ElemIdComparer");
        }
        #endregion
    }

    /// <summary>
    /// 对几何图元进行比较。
    /// </summary>
    public sealed class GeometryObjectComparer : IEqualityComparer<GeometryObject>
    {
        /// <summary>
        /// 比较时实施给参数 y 的转换。
        /// </summary>
        public Transform Transform { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// 比较时使用的容差。
        /// </summary>
        public double Tolerance { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="tran">转换器，是实施给 y 参数的，可通过 <see cref="GeometryObject.CreateTransformed(Transform)"/> 实现转换。</param>
        /// <param name="tolerance">判断相等时的容差。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GeometryObjectComparer(Transform tran = null, double tolerance = Constants.Epsilon)
        {
            // A null or identity transform is stored as Transform.Identity; any other is stored as
            // a new Transform built from the argument.
            Transform = Transform.Identity;

            if (tran != null && !tran.IsIdentity)
            {
                Transform = new Transform(tran);
            }

            // A zero or negative tolerance is rejected here, so a constructed comparer always has
            // a positive tolerance.
            tolerance.AssertPositive(nameof(tolerance));

            Tolerance = tolerance;
        }

        #region IEqualityComparer<GeometryObject> 实现
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IEqualityComparer<GeometryObject>.Equals(GeometryObject x, GeometryObject y)
        {
            try
            {
                return GeometryObjectUtils.AlmostEquals(x, y, Transform, Tolerance);
            }
            catch (Exception e)
            {
                DiagnosticUtils.Diagnostic(e, $"{ nameof(GeometryObjectComparer) }发生异常，将返回 false。");
                return false; // 不参与归类就是麻烦点而已
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int IEqualityComparer<GeometryObject>.GetHashCode(GeometryObject obj)
        {
            // Every object falls into one bucket, so Distinct or GroupBy with this comparer
            // compares each new object against the kept ones, growing quadratically with the
            // count.
            return 0; // 相同哈希值，确保总会调用 Equals。
        }
        #endregion
    }
}
