/*
 * Holds a rule condition made of an optional category restriction and an optional criterion, and
 * decides whether a Revit element satisfies both. IsMatch checks the categories first and then the
 * criterion; a missing or empty part counts as no restriction. The copy constructor copies the
 * category list and clones the criterion, so a copy shares no state with its source. The binary
 * serialization pair stores and restores both parts by key.
 */
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Detection
{
    /// <summary>
    /// 表示一个条件。
    /// </summary>
    /// <remarks>
    /// 此类型必须支持可序列化。
    /// </remarks>
    [Serializable]
    public abstract class ConditionBase : ICondition, ISerializable
    {
        /// <summary>
        /// Null or empty means the condition accepts elements of any category.
        /// </summary>
        private List<BuiltInCategory> builtInCategoryList;

        private ICriterion criterion;

        /// <summary>
        /// 创建当前对象的一个副本。
        /// </summary>
        public abstract ICondition Clone();

        protected ConditionBase()
        {
        }

        /// <summary>
        /// 用指定的对象初始化此类的新实例。
        /// </summary>
        /// <param name="other">参考对象。</param>
        /// <exception cref="ArgumentNullException">other 为 null。</exception>
        protected ConditionBase(ConditionBase other)
        {
            other.AssertNotNull(nameof(other));
            // Copies the list so the clone and the source can be changed independently. A null
            // source list stays null.
            this.BuiltInCategoryList = other.BuiltInCategoryList == null ? null : new List<BuiltInCategory>(other.BuiltInCategoryList);
            // Deep-copies through ICriterion.Clone, so changes to the copy's criterion tree do not
            // reach the source; a null criterion stays null.
            this.Criterion = other.Criterion?.Clone();
        }

        [XmlArray("Categories")]
        public List<BuiltInCategory> BuiltInCategoryList
        {
            get => builtInCategoryList;
            protected set => builtInCategoryList = value;
        }

        /// <summary>
        /// 获取规则中的检查内容和条件设置。
        /// </summary>
        public ICriterion Criterion
        {
            get => criterion;
            set => criterion = value;
        }

        /// <summary>
        /// 判断指定元素是否满足构件类型限制的条件。
        /// </summary>
        /// <exception cref="ArgumentNullException">elem 为 null。</exception>
        public bool IsMatchCategories(Element elem)
        {
            elem.AssertNotNull(nameof(elem));

            // A null or empty list returns true here, before ElementPredicates is consulted.
            if (BuiltInCategoryList == null || BuiltInCategoryList.IsEmpty())
            {
                return true;
            }
            return ElementPredicates.IsOneOfCategories(elem, BuiltInCategoryList);
        }

        /// <summary>
        /// 判断指定元素是否满足过滤器规则。
        /// </summary>
        /// <exception cref="ArgumentNullException">elem 为 null。</exception>
        public bool IsMatchCriterion(Element elem)
        {
            elem.AssertNotNull(nameof(elem));
            return Criterion == null || Criterion.IsMatch(elem);
        }

        /// <summary>
        /// 判断指定参数的元素是否满足过滤器规则中的构件类型和过滤器设置条件。
        /// </summary>
        /// <exception cref="ArgumentNullException">elem 为 null。</exception>
        public bool IsMatch(Element elem)
        {
            // The category test runs first and short-circuits, so the criterion is never evaluated
            // for elements of other categories. Both helpers assert that elem is not null.
            return IsMatchCategories(elem) && IsMatchCriterion(elem);
        }

        #region 实现序列化

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys "Categories" and "Criterion" must match the ones read in the
            // deserialization constructor below.
            info.AddValue("Categories", this.BuiltInCategoryList, typeof(List<BuiltInCategory>));
            info.AddValue("Criterion", this.Criterion);
        }

        protected ConditionBase(SerializationInfo info, StreamingContext context)
        {
            this.BuiltInCategoryList = (List<BuiltInCategory>)info.GetValue("Categories", typeof(List<BuiltInCategory>));
            this.Criterion = (ICriterion)info.GetValue("Criterion", typeof(ICriterion));
        }

        #endregion
    }
}
