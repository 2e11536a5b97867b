/*
 * Base for named filters that form a tree, where each node tests an element with its own
 * FilterThis and then defers to its children. An element passes a node when the node is not
 * unchecked, its own test accepts, and either it has no children or at least one child accepts.
 * The tree therefore reads as AND down a path and OR across siblings. The name is fixed at
 * construction, and the filter type is set by subclasses.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;

namespace RevitCommon
{
    /// <summary>
    /// 过滤器基类
    /// </summary>
    public abstract class FilterBase : TreeViewElement, IElemFilter, IFilter
    {
        #region Fileds
        private FilterType _filterType;
        private readonly string _name;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected FilterBase(string name) : base(name)
        {
            name.AssertNotNullOrEmpty(nameof(name));
            _name = name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected FilterBase(FilterBase other) : base(other)
        {
            other.AssertNotNull(nameof(other));
            // Only the name and filter type are copied here; other state is left to the base
            // constructor.
            _name = other.Name;
            FilterType = other.FilterType;
        }

        #region Propertys
        /// <summary>
        /// 过滤器类型
        /// </summary>
        public FilterType FilterType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _filterType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set { _filterType = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        /// <remarks>一经构造，不能改变。</remarks>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _name; }
        }
        #endregion

        #region Overrides
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract bool FilterThis(ElemWrap elemWrap);
        #endregion

        #region IElemFilter
        /// <summary>
        /// 按照过滤器进行过滤
        /// </summary>
        /// <param name="elemWrap">元素包装</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Filter(ElemWrap elemWrap)
        {
            elemWrap.AssertNotNull(nameof(elemWrap));
            if (IsChecked == false)
            {
                return false;
            }
            if (!FilterThis(elemWrap))
            {
                return false;
            }
            if (Children.IsEmpty())
            {
                return true;
            }
            var ok = false;
            // Each child must implement IElemFilter or the cast throws. For example, a category
            // filter with two family children passes an element of that category whose family
            // matches either child, stopping at the first match.
            foreach (var filter in Children.Cast<IElemFilter>())
            {
                if (filter.Filter(elemWrap))
                {
                    ok = true;
                    break;
                }
            }
            return ok;
        }
        #endregion
    }
}
