/*
 * Accepts an element when its family name equals the filter's name ordinally and case-sensitively,
 * with the checked state and child filters applied by the base class. The copy constructor is
 * private, so copies come only from Clone.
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
    /// 族过滤器
    /// </summary>
    public sealed class FamilyFilter : FilterBase, ICloneable
    {
        #region Ctors
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyFilter(string name) : base(name)
        {
            FilterType = FilterType.Family;
        }

        /// <summary>
        /// FilterType is copied by the base constructor, so nothing is set here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        FamilyFilter(FamilyFilter other) : base(other)
        {
        }
        #endregion

        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool FilterThis(ElemWrap elemWrap)
        {
            return elemWrap.FamilyName.Equals(Name, StringComparison.Ordinal);
        }
        #endregion

        #region ICloneable
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new FamilyFilter(this);
        }
        #endregion
    }
}
