/*
 * Gives every collision-detection kind a shared base: subclasses supply the name, category set and
 * match tests, while this class holds the KindType tag, tests overlap by categories and defines a
 * sort order. Sorting first separates kinds by KindType, then orders kinds of the same KindType by
 * category value or by ordinal name. Base serialization writes and reads nothing, so KindType is
 * not stored, and each subclass constructor, the deserialization one included, must set it, as
 * FilterKind does.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection {
    /// <summary>
    /// 碰撞检测的种类的抽象基类。
    /// </summary>
    [XmlInclude(typeof(KindGroup))]
    [XmlInclude(typeof(CategoryKind))]
    [XmlInclude(typeof(FilterKind))]
    [Serializable]
    public abstract class KindBase : IKind, IComparable, IComparable<KindBase>, ISerializable {
        #region Fields
        /// <summary>
        /// Holds the default KindType value until a subclass assigns it through the protected
        /// setter.
        /// </summary>
        private KindType m_KindType;
        #endregion


        #region Constructors
        /// <summary>
        /// 空构造函数
        /// </summary>
        protected KindBase() { }


        /// <summary>
        /// 复制构造函数
        /// </summary>
        /// <param name="other"></param>
        protected KindBase(KindBase other) {
            // Copying the tag here lets a subclass copy constructor, such as FilterKind's, leave
            // KindType unset itself.
            KindType = other.KindType;
        }
        #endregion


        #region IKind Members
        /// <inheritdoc />
        public abstract string Name { get; }


        /// <inheritdoc />
        [XmlIgnore]
        public abstract ISet<BuiltInCategory> Categories { get; }


        /// <inheritdoc />
        public abstract bool IsValid(out string errorInfo);


        /// <inheritdoc />
        public abstract bool IsMatch(ElemWrap elem);


        /// <inheritdoc />
        public abstract bool IsMatch(Element elem);


        /// <inheritdoc />
        public abstract bool IsMatch(ElementId elemId, Document doc);


        /// <inheritdoc />
        public abstract IKind Clone();
        #endregion


        #region Properties
        /// <summary>
        /// 种类的种类。
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [XmlIgnore]
        public KindType KindType {
            get { return m_KindType; }
            protected set { m_KindType = value; }
        }
        #endregion


        #region Methods
        /// <inheritdoc />
        public bool Overlaps(IKind other) {
            other.AssertNotNull(nameof(other));
            // True when the two category sets share at least one BuiltInCategory; a FilterKind
            // whose name resolves to no filter returns an empty set and so overlaps nothing.
            return Categories.Overlaps(other.Categories);
        }
        #endregion


        #region IComparable Members
        /// <inheritdoc />
        int IComparable.CompareTo(object obj) {
            // ReSharper disable once SuspiciousTypeConversion.Global
            var kbObj = obj as KindBase;
            if (kbObj != null) {
                return CompareTo(kbObj);
            }
            // Any operand that is not a KindBase, null included, throws here rather than being
            // ordered.
            throw new ArgumentException("Comparand is not of the correct type.", nameof(obj));
        }


        /// <inheritdoc />
        public int CompareTo(KindBase other) {
            // Kinds with equal tags are ordered by their own key below; kinds with different tags
            // fall through to the tag comparison.
            if (KindType == other.KindType) {
                switch (KindType) {
                case KindType.Category:
                    // ReSharper disable once PossibleNullReferenceException
                    var thisCategoryKind = this as CategoryKind;
                    // ReSharper disable once PossibleNullReferenceException
                    var otherCategoryKind = other as CategoryKind;
                    // ReSharper disable once PossibleNullReferenceException
                    return Comparer<BuiltInCategory>.Default.Compare(thisCategoryKind.Category, otherCategoryKind.Category);
                // The ordinal name comparison ignores BuiltIn, so a built-in filter and a managed
                // filter with the same name compare as 0, just as FilterKind.Equals treats them as
                // equal.
                case KindType.Filter:
                    // ReSharper disable once PossibleNullReferenceException
                    var thisFilterKind = this as FilterKind;
                    // ReSharper disable once PossibleNullReferenceException
                    var otherFilterKind = other as FilterKind;
                    // ReSharper disable once PossibleNullReferenceException
                    return StringComparer.Ordinal.Compare(thisFilterKind.Name, otherFilterKind.Name);
                case KindType.Group:
                    var thisGroupKind = this as KindGroup;
                    var otherGroupKind = other as KindGroup;
                    // ReSharper disable once PossibleNullReferenceException
                    return StringComparer.Ordinal.Compare(thisGroupKind.Name, otherGroupKind.Name);
                }
            }
            // Reached when the tags differ, ordering by the KindType values, or for an equal tag
            // with no case above, where it returns 0.
            return Comparer<KindType>.Default.Compare(KindType, other.KindType);
        }


        /// <inheritdoc />
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }


        /// <summary>
        /// 反序列化构造函数。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        // ReSharper disable once UnusedParameter.Local
        protected KindBase(SerializationInfo info, StreamingContext context) { }
        #endregion
    }
}
