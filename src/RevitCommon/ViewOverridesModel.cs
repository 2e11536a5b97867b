/*
 * Holds a view's list of filter override models. It serializes both as XML, under ViewOverrides,
 * FilterOverrides and FilterOverride elements, and through ISerializable under a single key. Tag
 * is excluded from the XML and from GetObjectData, so it survives neither form. Load and
 * LoadCrypto hide the inherited static loaders so that they return this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Common;
using Common.Collections;
using AppContext;

namespace RevitCommon
{
    [Serializable]
    [XmlRoot("ViewOverrides")]
    public class ViewOverridesModel : XmlSerialize, ISerializable
    {
        #region Properties

        [XmlArray("FilterOverrides")]
        [XmlArrayItem("FilterOverride", typeof(FilterOverrideModel))]
        public List<FilterOverrideModel> FilterOverrides { get; set; }

        [XmlIgnore]
        public object Tag { get; set; }

        #endregion

        #region Constructors

        public ViewOverridesModel()
        {
        }

        #endregion

        #region Methods

        public ICollection<string> GetFilterNames()
        {
            // Throws when FilterOverrides is null, unlike IsEmpty, and also when any entry has no
            // ParameterFilterElement.
            return FilterOverrides.Select(f => f.ParameterFilterElement.Name).ToHashSet();
        }

        public bool IsEmpty()
        {
            // A null list counts as empty, just like a list with no items.
            return FilterOverrides == null || FilterOverrides.IsEmpty();
        }

        #endregion

        #region Serialize Methods

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FilterOverrides", this.FilterOverrides);
        }

        /// <summary>
        /// Reads only the key written by GetObjectData, so Tag stays null after deserialization.
        /// </summary>
        protected ViewOverridesModel(SerializationInfo info, StreamingContext context)
        {
            this.FilterOverrides = (List<FilterOverrideModel>)info.GetValue("FilterOverrides", typeof(List<FilterOverrideModel>));
        }

        #endregion

        #region Statics

        /// <summary>
        /// The new modifier hides the inherited static Load, so callers get a typed
        /// ViewOverridesModel without a cast.
        /// </summary>
        public static new ViewOverridesModel Load(string filePath)
        {
            return XmlSerializeBase.Load<ViewOverridesModel>(filePath);
        }

        public static new ViewOverridesModel LoadCrypto(string filePath)
        {
            return XmlSerialize.LoadCrypto<ViewOverridesModel>(filePath);
        }

        #endregion
    }
}
