/*
 * Concrete filter nodes built on FilterBase; each name constructor sets the node's FilterType, and
 * FilterThis decides one element against the node. A group filter accepts every element on its
 * own. Level and symbol filters accept an element only when its level or symbol name equals the
 * node name ordinally, case included. Each Clone goes through the type's copy constructor, so a
 * clone keeps its concrete type.
 */
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public class GroupFilter : FilterBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GroupFilter(string name) : base(name)
        {
            FilterType = FilterType.Group;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GroupFilter(GroupFilter other) : base(other) { }

        /// <summary>
        /// A group applies no test of its own, so this returns true for every element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool FilterThis(ElemWrap elemWrap)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new GroupFilter(this);
        }
    }

    public sealed class LevelFilter : FilterBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LevelFilter(string name) : base(name)
        {
            FilterType = FilterType.Level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LevelFilter(LevelFilter other) : base(other) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool FilterThis(ElemWrap elemWrap)
        {
            // The comparison is ordinal, so "Level 1" does not match "level 1". It is called on
            // elemWrap.LevelName, so the element's level name must be non-null here.
            return elemWrap.LevelName.Equals(Name, System.StringComparison.Ordinal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new LevelFilter(this);
        }
    }

    public sealed class ResultGroupFilter : GroupFilter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResultGroupFilter(string name) : base(name)
        {
        }

        /// <summary>
        /// Besides whatever the base copy constructor copies, the source's ResultMatchType is
        /// carried over.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResultGroupFilter(ResultGroupFilter other) : base(other)
        {
            ResultMatchType = other.ResultMatchType;
        }

        public ResultMatchType ResultMatchType { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set;}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new ResultGroupFilter(this);
        }
    }

    public sealed class SymbolFilter : FilterBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SymbolFilter(string name) : base(name)
        {
            FilterType = FilterType.Symbol;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SymbolFilter(SymbolFilter other) : base(other) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool FilterThis(ElemWrap elemWrap)
        {
            // Applies the same ordinal rule as LevelFilter to the symbol name, so the element's
            // symbol name must be non-null.
            return elemWrap.SymbolName.Equals(Name, System.StringComparison.Ordinal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new SymbolFilter(this);
        }
    }
}
