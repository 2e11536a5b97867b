/*
 * Accepts an element when its category name equals the filter's name exactly, using an ordinal,
 * case-sensitive comparison. The base class applies the checked state and the child filters around
 * this test, and cloning goes through the copy constructor.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 类别过滤器
    /// </summary>
    public sealed class CategoryFilter : FilterBase, ICloneable
    {
        #region Ctors
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CategoryFilter(string name) : base(name)
        {
            FilterType = FilterType.Category;
        }

        /// <summary>
        /// FilterType is not set here because the base copy constructor already copies it from
        /// other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CategoryFilter(CategoryFilter other) : base(other)
        {
        }
        #endregion

        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool FilterThis(ElemWrap elemWrap)
        {
            return elemWrap.CategoryName.Equals(Name, StringComparison.Ordinal);
        }
        #endregion

        #region ICloneable
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new CategoryFilter(this);
        }
        #endregion
    }
}
