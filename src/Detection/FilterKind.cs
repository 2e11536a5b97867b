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
    /// 过滤器图元种类。
    /// </summary>
    [Serializable]
    public sealed class FilterKind : KindBase, ISerializable {
        #region Fields
        /// <summary>
        /// 过滤器名称。
        /// </summary>
        private readonly string m_Name;


        /// <summary>
        /// 过滤器是否内建（系统局部或系统全局）。
        /// </summary>
        private readonly bool m_BuiltIn;


        /// <summary>
        /// 对<see cref="FilterModel"/>的惰性求值Getter。
        /// </summary>
        private Getter<ParameterFilterElementModel> m_FilterModelGetter;
        #endregion


        #region Constructors
        /// <summary>
        /// 新建一个过滤器图元种类。
        /// </summary>
        /// <param name="name"></param>
        public FilterKind(string name) : this(name, false) { }


        /// <summary>
        /// 新建一个过滤器图元种类。
        /// </summary>
        /// <param name="name"></param>
        /// <param name="builtIn"><c>true</c>代表内建过滤器；<c>false</c>代表RuleFilterManager管理的全局过滤器。</param>
        public FilterKind(string name, bool builtIn) {
            m_Name = name;
            // KindType is set by each constructor rather than stored, because it is excluded from
            // XML and not written to the serialization stream.
            KindType = KindType.Filter;
            m_BuiltIn = builtIn;
        }


        /// <summary>
        /// 复制构造函数。
        /// </summary>
        /// <param name="other"></param>
        private FilterKind(FilterKind other) : base(other) {
            // The cached model is not shared and is looked up again on first use.
            m_Name = other.Name;
            m_BuiltIn = other.BuiltIn;
        }
        #endregion


        #region Properties
        /// <inheritdoc />
        public override string Name {
            get { return m_Name; }
        }


        /// <summary>
        /// 过滤器是否内建（系统局部或系统全局、非RuleFilterManager管理）的。
        /// </summary>
        [XmlIgnore]
        public bool BuiltIn {
            get { return m_BuiltIn; }
        }
        #endregion


        #region Methods
        /// <summary>
        /// 获取此种类对应的过滤器模型。
        /// </summary>
        /// <returns></returns>
        private ParameterFilterElementModel GetFilter() {
            // Built-in filters and managed filters live in separate lookups; the same name may
            // resolve differently depending on the flag.
            return BuiltIn ? BuiltInFilter.GetFilterByName(Name) :
                RuleFilterManager.GetFilterByName(Name);
        }


        /// <inheritdoc />
        public override ISet<BuiltInCategory> Categories {
            // An unresolved filter yields an empty set, so Overlaps with such a kind is always
            // false.
            get { return FilterModel != null ? FilterModel.BuiltInCategorySet : new HashSet<BuiltInCategory>(); }
        }


        /// <inheritdoc />
        public override bool IsValid(out string errorInfo) {
            errorInfo = null;
            if (Name.IsNullOrEmpty()) {
                errorInfo = "过滤器名称为空。";
                return false;
            }
            // A built-in filter is looked up among the built-in filters, any other in
            // RuleFilterManager, as GetFilter resolves them.
            if (BuiltIn ? !BuiltInFilter.Exists(Name) : !RuleFilterManager.Exists(Name)) {
                errorInfo = "过滤器“" + Name + "”不存在。";
                return false;
            }
            return true;
        }


        /// <summary>
        /// 对<see cref="Name"/>对应的过滤器模型的惰性求值。
        /// </summary>
        /// <value>The name filter.</value>
        public ParameterFilterElementModel FilterModel {
            get {
                // The lookup runs once; whatever GetFilter returns is cached, and a later change
                // to the filter registry is not picked up by this instance.
                if (!Getter.HasValue(m_FilterModelGetter)) {
                    Getter.SetValue(ref m_FilterModelGetter, GetFilter());
                }
                return m_FilterModelGetter.Value;
            }
        }


        /// <inheritdoc />
        public override bool IsMatch(ElemWrap elem) {
            elem.AssertNotNull(nameof(elem));

            var wall = elem.Elem as Wall;
            // ReSharper disable once PossibleNullReferenceException
            if (wall != null && wall.WallType.Kind == WallKind.Curtain) {
                return false;
            }

            // A name that resolves to no filter matches nothing.
            if (FilterModel == null || !FilterModel.IsMatch(elem)) {
                return false;
            }

            return true;
        }


        /// <inheritdoc />
        public override bool IsMatch(Element elem) {
            elem.AssertNotNull(nameof(elem));
            return IsMatch((ElemWrap)elem);
        }


        /// <inheritdoc />
        public override bool IsMatch(ElementId elemId, Document doc) {
            elemId.AssertNotNull(nameof(elemId));
            doc.AssertNotNull(nameof(doc));
            // GetElement may return no element for a stale id, in which case the assertion in the
            // overload below rejects it.
            var elem = doc.GetElement(elemId);
            return IsMatch(elem);
        }


        /// <inheritdoc />
        public override IKind Clone() {
            return new FilterKind(this);
        }


        /// <inheritdoc />
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (GetType() != obj.GetType()) {
                return false;
            }
            // Equality uses the name only, so a built-in and a managed filter with the same name
            // compare equal and hash alike.
            return Name == (obj as FilterKind).Name;
        }


        /// <inheritdoc />
        public override int GetHashCode() {
            // A null name throws here, so such kinds cannot be placed in hash-based sets or
            // dictionaries.
            return Name.GetHashCode();
        }


        /// <inheritdoc />
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("Name", Name);
            info.AddValue("BuiltIn", BuiltIn);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FilterKind"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        private FilterKind(SerializationInfo info, StreamingContext context) : base(info, context) {
            m_Name = info.GetString("Name");
            // Files written without the flag hold managed filters.
            foreach (var entry in info) if (entry.Name == "BuiltIn") m_BuiltIn = (bool)entry.Value;
            KindType = KindType.Filter;
        }
        #endregion
    }
}
