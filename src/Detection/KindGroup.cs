/*
 * Groups category kinds and filter kinds into one kind that matches an element when any member
 * matches, and whose categories are the union of its members' categories. Members are kept in two
 * lists. The enumerable constructor flattens nested groups into them. The derived views (Kinds,
 * Name, Categories and the two sets) are rebuilt from those lists on each read. Equality and
 * hashing treat the lists as sets, so order and duplicates do not matter, while cloning
 * deep-copies every member and binary serialization stores the two lists under fixed keys that the
 * serialization constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System.Runtime.Serialization;

namespace Detection {
    /// <summary>类型组合。</summary>
    [Serializable]
    public sealed class KindGroup : KindBase, ISerializable {
        #region Properties
        /// <summary>类别类型集合。</summary>
        [XmlArray("CategoryKinds")]
        public List<CategoryKind> CategoryKinds
        {
            // Returns the live list, so callers add and remove members through it; the field is
            // readonly, so outside the constructors the list object itself is never replaced.
            get { return categoryKinds; }
        }
        private readonly List<CategoryKind> categoryKinds;

        /// <summary>返回类别类型集合。</summary>
        [XmlIgnore]
        public ISet<CategoryKind> CategoryKindsSet
        {
            // Builds a new set on each read, so duplicates collapse and changes made to the
            // returned set do not reach the group.
            get { return new HashSet<CategoryKind>(CategoryKinds); }
        }

        /// <summary>过滤器集合。</summary>
        [XmlArray("FilterKinds")]
        public List<FilterKind> FilterKinds
        {
            get { return filterKinds; }
        }
        private readonly List<FilterKind> filterKinds;

        /// <summary>返回过滤器集合。</summary>
        [XmlIgnore]
        public ISet<FilterKind> FilterKindsSet
        {
            // Like CategoryKindsSet, a fresh copy on each read; Equals and GetHashCode rely on
            // these copies.
            get { return new HashSet<FilterKind>(FilterKinds); }
        }

        /// <summary>所有类型集合。</summary>
        [XmlIgnore]
        public IList<IKind> Kinds
        {
            get
            {
                // A new list with category kinds first, then filter kinds; adding to it does not
                // change the group.
                var kinds = new List<IKind>(CategoryKinds);
                kinds.AddRange(FilterKinds);
                return kinds;
            }
        }

        /// <summary>返回名称，多个类型之间以;分隔。</summary>
        [XmlIgnore]
        public override string Name
        {
            get
            {
                // Each name is followed by ';' and the last one is trimmed, e.g. category kinds A
                // and B plus filter F give "A;B;F", and an empty group gives an empty string.
                var sb = new StringBuilder();
                foreach (var kind in CategoryKinds) {
                    sb.Append(kind.Name);
                    sb.Append(';');
                }
                foreach (var kind in FilterKinds) {
                    sb.Append(kind.Name);
                    sb.Append(';');
                }
                if (sb.Length > 0) {
                    sb.Remove(sb.Length - 1, 1);
                }
                return sb.ToString();
            }
        }

        /// <summary>获取匹配的族类别集合。</summary>
        [XmlIgnore]
        public override ISet<BuiltInCategory> Categories
        {
            get
            {
                // Union of every member's categories, so a category shared by two members appears
                // once; an empty group returns an empty set.
                var cats = new HashSet<BuiltInCategory>();
                foreach (var kind in CategoryKinds) {
                    cats.UnionWith(kind.Categories);
                }
                foreach (var kind in FilterKinds) {
                    cats.UnionWith(kind.Categories);
                }
                return cats;
            }
        }
        #endregion

        #region Constructors
        /// <summary>构造函数。</summary>
        public KindGroup() {
            categoryKinds = new List<CategoryKind>();
            filterKinds = new List<FilterKind>();
            this.KindType = KindType.Group;
        }

        /// <summary>构造函数。</summary>
        /// <param name="kinds">类型集合。</param>
        public KindGroup(IEnumerable<IKind> kinds) {
            categoryKinds = new List<CategoryKind>();
            filterKinds = new List<FilterKind>();
            this.KindType = KindType.Group;
            AddKinds(kinds);
        }

        /// <summary>
        /// Sorts each item into the list for its runtime type, testing CategoryKind before
        /// FilterKind. A nested KindGroup is not stored itself; its members are added by recursion,
        /// so the group never holds another group. Items of any other type, and null items, match
        /// none of the casts and are skipped.
        /// </summary>
        private void AddKinds(IEnumerable<IKind> kinds) {
            kinds.AssertNotNull("kinds");
            foreach (var kind in kinds) {
                var ck = kind as CategoryKind;
                if (ck != null) {
                    CategoryKinds.Add(ck);
                    continue;
                }

                var fk = kind as FilterKind;
                if (fk != null) {
                    FilterKinds.Add(fk);
                    continue;
                }

                var kg = kind as KindGroup;
                if (kg != null) {
                    AddKinds(kg.Kinds);
                }
            }
        }

        /// <summary>
        /// Copy constructor behind Clone: each member is cloned, so the copy and the source share
        /// no member objects and can be changed independently.
        /// </summary>
        private KindGroup(KindGroup other)
            : base(other)
        {
            categoryKinds = new List<CategoryKind>();
            filterKinds = new List<FilterKind>();
            foreach (var k in other.CategoryKinds) {
                var ck = k.Clone() as CategoryKind;
                CategoryKinds.Add(ck);
            }
            foreach (var k in other.FilterKinds) {
                var fk = k.Clone() as FilterKind;
                FilterKinds.Add(fk);
            }
        }
        #endregion

        #region Methods
        /// <summary>类别类型和过滤器是否至少有一个。</summary>
        /// <param name="errorInfo">错误信息。</param>
        public override bool IsValid(out string errorInfo)
        {
            // Messages are collected here while b records whether any check failed.
            var sb = new StringBuilder();
            var b = false;
            // An empty group yields only the empty message and skips the member checks.
            if (CategoryKinds.IsEmpty() && FilterKinds.IsEmpty()) {
                sb.Append("类别为空。");
                b = true;
            } else {
                // All invalid category kinds share this one generic message, and their own error
                // texts are discarded.
                if (CategoryKinds.Any(a => { string ei; return !a.IsValid(out ei); })) {
                    sb.Append("含有无效的类别。");
                    b = true;
                }
                // Each invalid filter kind adds its own text on a new line, e.g. one bad category
                // and two bad filters give three lines.
                foreach (var fk in FilterKinds) {
                    string ei;
                    if (!fk.IsValid(out ei)) {
                        if (sb.Length > 0) {
                            sb.AppendLine();
                        }
                        sb.Append(ei);
                        b = true;
                    }
                }
            }
            // errorInfo is null on success.
            errorInfo = b ? sb.ToString() : null;
            return !b;
        }

        /// <summary>是否符合指定的图元。</summary>
        /// <param name="elem">待检测的图元。</param>
        /// <returns>是否符合指定的图元。</returns>
        public override bool IsMatch(ElemWrap elem)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(elem, "elem");
            // Logical OR over members, category kinds first, stopping at the first match; an empty
            // group matches nothing.
            if (CategoryKinds.Any((a) => a.IsMatch(elem))) {
                return true;
            }
            if (FilterKinds.Any((a) => a.IsMatch(elem))) {
                return true;
            }
            return false;
        }

        /// <summary>是否符合指定的图元。</summary>
        /// <param name="elem">待检测的图元。</param>
        /// <returns>是否符合指定的图元。</returns>
        public override bool IsMatch(Element elem)
        {
            elem.AssertNotNull("elem");
            // Converts the Revit element to ElemWrap with an explicit cast and reuses the wrapper
            // overload.
            return IsMatch((ElemWrap)elem);
        }

        /// <summary>是否符合指定的图元。</summary>
        /// <param name="elemId">待检测的图元ID。</param>
        /// <param name="doc">图元所属的项目文档。</param>
        /// <returns>是否符合指定的图元。</returns>
        public override bool IsMatch(ElementId elemId, Document doc)
        {
            elemId.AssertNotNull("elemId");
            doc.AssertNotNull("doc");
            // Revit returns null for an id with no element in this document; that null then
            // reaches the null check of the Element overload.
            var e = doc.GetElement(elemId);
            return IsMatch(e);
        }

        /// <summary>克隆一份。</summary>
        /// <returns>克隆后的新对象。</returns>
        public override IKind Clone()
        {
            return new KindGroup(this);
        }

        /// <summary>检测类型组合是否等于指定的对象。</summary>
        /// <param name="obj">指定的对象。</param>
        /// <returns>类型组合是否等于指定的对象。</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            if (object.ReferenceEquals(this, obj)) {
                return true;
            }
            // The exact type check guarantees the cast below is not null.
            if (GetType() != obj.GetType()) {
                return false;
            }
            var other = obj as KindGroup;
            // Members are compared as sets using their own Equals, so lists in a different order
            // or with repeats can still be equal.
            return CategoryKindsSet.SetEquals(other.CategoryKinds)
                && FilterKindsSet.SetEquals(other.FilterKinds);
        }

        /// <summary>返回hashcode。</summary>
        /// <returns>hashcode。</returns>
        public override int GetHashCode()
        {
            // Order-independent, as Equals compares the members as sets.
            return CategoryKindsSet.Concat<IKind>(FilterKindsSet).Aggregate(0, (h, k) => h ^ k.GetHashCode());
        }
        #endregion

        #region ISerializeble members
        /// <summary>序列化。</summary>
        /// <param name="info">序列化信息。</param>
        /// <param name="context">序列化上下文。</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Base data goes first; the keys written here must match those read by the
            // serialization constructor.
            base.GetObjectData(info, context);
            info.AddValue("CategoryKinds", CategoryKinds, typeof(List<CategoryKind>));
            info.AddValue("FilterKinds", FilterKinds, typeof(List<FilterKind>));
        }

        private KindGroup(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            categoryKinds = (List<CategoryKind>)info.GetValue("CategoryKinds", typeof(List<CategoryKind>));
            filterKinds = (List<FilterKind>)info.GetValue("FilterKinds", typeof(List<FilterKind>));
            // The kind type is set after the base constructor, as in the public constructors.
            this.KindType = KindType.Group;
        }
        #endregion
    }
}
