/*
 * Describes Revit element filters as a tree of models that can be saved as XML or through
 * ISerializable and turned back into a live Revit ElementFilter. Logical AND/OR nodes hold child
 * filter models, while parameter filter nodes hold rule models and an Inverted flag. Each
 * GetObjectData override calls its base first and then adds its own keys, and each serialization
 * constructor reads back the same keys, so the chain mirrors itself down the hierarchy. Matching
 * asks FilterIO to build the Revit filter from the whole tree on first use and reuses that filter
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// The XmlInclude attributes let XmlSerializer accept the logical and slow subclasses wherever
    /// this abstract type is declared, so a new subclass must be listed here or on an intermediate
    /// base to round-trip through XML.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ElementLogicalFilterModel))]
    [XmlInclude(typeof(ElementSlowFilterModel))]
    public abstract class ElementFilterModel : ISerializable
    {
        protected ElementFilterModel()
        {
        }

        /// <summary>
        /// The first read converts the entire model tree through FilterIO and stores the result in
        /// mElementFilterValue. Once Getter reports a stored value, later edits to child filters or
        /// rules are not reflected in the returned filter.
        /// </summary>
        public ElementFilter ElementFilter
        {
            get
            {
                if (!Getter.HasValue(mElementFilterValue))
                {
                    var value = FilterIO.GetElementFilterFromModel(this);
                    Getter.SetValue(ref mElementFilterValue, value);
                }

                return mElementFilterValue.Value;
            }
        }

        public bool IsMatch(ElemWrap elem)
        {
            elem.AssertNotNullAndValid(nameof(elem));
            // Delegates to Revit's PassesFilter on the wrapped element, so the first call on a
            // model also pays for building the filter.
            return ElementFilter.PassesFilter(elem.Elem);
        }

        public bool IsMatch(Element elem)
        {
            elem.AssertNotNullAndValid(nameof(elem));
            return ElementFilter.PassesFilter(elem);
        }

        #region ISerializable

        /// <summary>
        /// Adds no data itself and exists so derived models can override it and chain to it.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        protected ElementFilterModel(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion ISerializable

        /// <summary>
        /// Cache slot for the built Revit filter, read and written only through Getter in the
        /// ElementFilter property.
        /// </summary>
        private Getter<ElementFilter> mElementFilterValue;
    }

    [Serializable]
    [XmlInclude(typeof(LogicalAndFilterModel))]
    [XmlInclude(typeof(LogicalOrFilterModel))]
    public abstract class ElementLogicalFilterModel : ElementFilterModel, ISerializable
    {
        /// <summary>
        /// The list is created here because FilterModels has no setter, and XmlSerializer fills a
        /// read-only collection property by adding to the existing instance.
        /// </summary>
        protected ElementLogicalFilterModel()
        {
            FilterModels = new List<ElementFilterModel>();
        }

        /// <summary>
        /// Only these three element names are recognized inside Filters. Nested logical nodes and
        /// parameter filters can be children, but any other subclass would need its own
        /// XmlArrayItem.
        /// </summary>
        [XmlArray("Filters")]
        [XmlArrayItem("LogicalAndFilter", typeof(LogicalAndFilterModel))]
        [XmlArrayItem("LogicalOrFilter", typeof(LogicalOrFilterModel))]
        [XmlArrayItem("ElementParameterFilter", typeof(ElementParameterFilterModel))]
        public List<ElementFilterModel> FilterModels { get; }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(FilterModels), FilterModels, typeof(List<ElementFilterModel>));
        }

        protected ElementLogicalFilterModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            FilterModels = new List<ElementFilterModel>();

            // Replaces the list with the one stored under the FilterModels key, the same key
            // GetObjectData writes, so the restored node holds exactly the saved children.
            FilterModels = (List<ElementFilterModel>)info.GetValue(nameof(FilterModels),
                               typeof(List<ElementFilterModel>));
        }

        #endregion ISerializable
    }

    /// <summary>
    /// Adds no data of its own; whether the children combine by AND or by OR is carried only by the
    /// concrete type.
    /// </summary>
    [Serializable]
    public class LogicalAndFilterModel : ElementLogicalFilterModel, ISerializable
    {
        public LogicalAndFilterModel()
        {
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected LogicalAndFilterModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion ISerializable
    }

    [Serializable]
    public class LogicalOrFilterModel : ElementLogicalFilterModel, ISerializable
    {
        public LogicalOrFilterModel()
        {
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected LogicalOrFilterModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion ISerializable
    }

    [Serializable]
    [XmlInclude(typeof(ElementParameterFilterModel))]
    public abstract class ElementSlowFilterModel : ElementFilterModel, ISerializable
    {
        protected ElementSlowFilterModel()
        {
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected ElementSlowFilterModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion ISerializable
    }

    [Serializable]
    public class ElementParameterFilterModel : ElementSlowFilterModel, ISerializable
    {
        public ElementParameterFilterModel()
        {
            RuleModels = new List<FilterRuleModel>();
        }

        /// <summary>
        /// Each rule subtype is written under its own element name inside Rules, and a rule type
        /// missing from this list cannot be serialized as an item of this array.
        /// </summary>
        [XmlArray("Rules")]
        [XmlArrayItem("FilterCategoryRule", typeof(FilterCategoryRuleModel))]
        [XmlArrayItem("FilterIntegerRule", typeof(FilterIntegerRuleModel))]
        [XmlArrayItem("FilterDoubleRule", typeof(FilterDoubleRuleModel))]
        [XmlArrayItem("FilterStringRule", typeof(FilterStringRuleModel))]
        [XmlArrayItem("FilterInverseRule", typeof(FilterInverseRuleModel))]
        [XmlArrayItem("SharedParameterApplicableRule",
                typeof(SharedParameterApplicableRuleModel))]
        [XmlArrayItem("FilterElementIdRule", typeof(FilterElementIdRuleModel))]
        [XmlArrayItem("FilterGlobalParameterAssociationRule",
                typeof(FilterGlobalParameterAssociationRuleModel))]
        public List<FilterRuleModel> RuleModels { get; }

        /// <summary>
        /// Stored as an XML attribute and under the Inverted key in ISerializable data.
        /// </summary>
        [XmlAttribute]
        public bool Inverted { get; set; }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(nameof(RuleModels), RuleModels, typeof(List<FilterRuleModel>));
            info.AddValue(nameof(Inverted), Inverted);
        }

        protected ElementParameterFilterModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            RuleModels = new List<FilterRuleModel>();
            RuleModels = (List<FilterRuleModel>)info.GetValue(nameof(RuleModels),
                             typeof(List<FilterRuleModel>));

            // GetBoolean throws if the saved data has no Inverted entry.
            Inverted = info.GetBoolean(nameof(Inverted));
        }

        #endregion ISerializable
    }

    /// <summary>
    /// Root of the rule hierarchy: it adds no serialized data, and its XmlInclude list names the
    /// rule families XmlSerializer can resolve where this abstract type is declared.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(FilterCategoryRuleModel))]
    [XmlInclude(typeof(FilterValueRuleModel))]
    [XmlInclude(typeof(SharedParameterApplicableRuleModel))]
    [XmlInclude(typeof(FilterInverseRuleModel))]
    public abstract class FilterRuleModel : ISerializable
    {
        protected FilterRuleModel()
        {
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        protected FilterRuleModel(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion ISerializable
    }

    [Serializable]
    public class FilterCategoryRuleModel : FilterRuleModel, ISerializable
    {
        public FilterCategoryRuleModel()
        {
            Categories = new List<BuiltInCategory>();
        }

        /// <summary>
        /// Holds BuiltInCategory values, so XML stores the enum names, and binary data keeps the
        /// list under the literal key Categories.
        /// </summary>
        public List<BuiltInCategory> Categories { get; }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("Categories", Categories, typeof(List<BuiltInCategory>));
        }

        protected FilterCategoryRuleModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Assigned directly from the stored list, so an empty saved list comes back empty
            // rather than replaced.
            Categories = (List<BuiltInCategory>)info.GetValue(
                             "Categories", typeof(List<BuiltInCategory>));
        }

        #endregion ISerializable
    }
}
