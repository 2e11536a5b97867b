/*
 * Wraps one parameter filter model as a detection rule filter, and works out its rule kind
 * families once, at construction, by asking RuleCategoryManager for the families of each built-in
 * category in the model. Identity rests on the name alone: it is compared through
 * StringExt.OrdinalEquals and hashed in lowercase. Sets and dictionaries of these objects
 * therefore treat two wrappers with the same name as one filter, even when their models differ.
 * The three flags are plain state set by callers, and only Exists and Unusable feed the display
 * text built by ToString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using RevitCommon;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
    /// <summary>
    /// 规则过滤器。
    /// </summary>
    public class RuleFilter : IEquatable<RuleFilter>
    {
        /// <summary>
        /// The wrapped model, fixed for the object's lifetime, and the source of Name, the file
        /// path and the categories.
        /// </summary>
        private readonly ParameterFilterElementModel _filterModel;

        /// <summary>
        /// Filled only by UpdateFilterCategories, which runs only from the constructor, so later
        /// changes to the model's category list are not reflected here.
        /// </summary>
        private readonly ISet<RuleKindFamily> _kindFamilies = new HashSet<RuleKindFamily>();

        /// <summary>
        /// 不可用。
        /// </summary>
        private bool _unusable;

        /// <summary>
        /// Set by callers; when true, ToString appends the already-exists tag unless Unusable is
        /// also true.
        /// </summary>
        private bool _exists;

        private bool _isSelected;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static RuleFilter Create( ParameterFilterElementModel filterModel )
        {
            return new RuleFilter( filterModel );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public RuleFilter( ParameterFilterElementModel filterModel )
        {
            // Checked first because the constructor reads the model's category list straight away
            // through UpdateFilterCategories.
            filterModel.AssertNotNull( nameof( filterModel ) );

            _filterModel = filterModel;

            // 更新分类族类型
            UpdateFilterCategories();
        }

        public ParameterFilterElementModel FilterModel
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _filterModel; }
        }

        public string Name
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return FilterModel.Name; }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public string GetFilePath()
        {
            // A path stored on the model wins; otherwise the path is built from the filters folder
            // and the name, so a filter named Walls gives <filters folder>/Walls.filter, the same
            // extension Load searches for.
            if ( !FilterModel.FilePath.IsNullOrEmpty() )
            {
                return FilterModel.FilePath;
            }

            var filtersDir = AppContext.AppPathUtils.GetFiltersDir();

            var ruleFilterPath = Path.Combine( filtersDir, Name + ".filter" );

            return ruleFilterPath;
        }

        /// <summary>
        /// 获取规则种类族的集合。
        /// </summary>
        public ISet<RuleKindFamily> KindFamilies
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _kindFamilies; }
        }

        /// <summary>
        /// 更新规则过滤器类型。
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private void UpdateFilterCategories()
        {
            // Cleared first so that a repeat call rebuilds the set rather than adding to it.
            KindFamilies.Clear();

            foreach ( var cat in FilterModel.BuiltInCategoryList )
            {
                // 获取规则分类的种类族
                var kindFamilyList = RuleCategoryManager.GetKindFamilies( cat );

                // UnionWith drops duplicates, so a family shared by two categories appears once; a
                // model with no categories leaves the set empty.
                KindFamilies.UnionWith( kindFamilyList );
            }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public bool Equals( RuleFilter other )
        {
            if ( other == null )
            {
                return false;
            }

            if ( ReferenceEquals( this, other ) )
            {
                return true;
            }

            if ( GetType() != other.GetType() )
            {
                return false;
            }

            // Only the names are compared, not models or flags; the exact type check above keeps a
            // subclass instance from equalling a base instance.
            return StringExt.OrdinalEquals( Name, other.Name, true );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override bool Equals( object obj )
        {
            if ( obj == null )
            {
                return false;
            }

            if ( ReferenceEquals( this, obj ) )
            {
                return true;
            }

            if ( GetType() != obj.GetType() )
            {
                return false;
            }

            return Equals( obj as RuleFilter );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override int GetHashCode()
        {
            // Lowercasing gives names that differ only in letter case, such as Walls and WALLS,
            // the same hash code.
            return Name.ToLowerInvariant().GetHashCode();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override string ToString()
        {
            string info = string.Empty;

            if ( Exists )
            {
                info = "（已存在）";
            }

            // Checked after Exists so it overwrites that tag: a filter that both exists and is
            // unusable shows only the unusable tag.
            if ( Unusable )
            {
                info = "（不可用）";
            }

            return Name + info;
        }

        /// <summary>
        /// 不可用。
        /// </summary>
        public bool Unusable
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _unusable; }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set { _unusable = value; }
        }

        public bool Exists
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _exists; }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set { _exists = value; }
        }

        public bool IsSelected
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return _isSelected; }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set { _isSelected = value; }
        }
    }
}
