/*
 * Represents a Revit ParameterFilterElement as a savable model that holds its name, the categories
 * it applies to and the root of its filter model tree. A model is built from a live filter through
 * ParameterFilterElementUtils and FilterIO, or loaded from a file through the XmlSerialize base,
 * in which case the file name replaces the stored name. Matching first checks an element's
 * category against a lazily built set and only then evaluates the filter tree. Equality and
 * hashing depend on Name alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    [Serializable]
    [XmlRoot("ParameterFilterElement")]
    public class ParameterFilterElementModel : AppContext.XmlSerialize, ISerializable,
                                               IEquatable<ParameterFilterElementModel>
    {
        public ParameterFilterElementModel()
        {
            BuiltInCategoryList = new List<BuiltInCategory>();
        }

        public ParameterFilterElementModel(ParameterFilterElement filter)
        {
            BuiltInCategoryList = new List<BuiltInCategory>();

            filter.AssertNotNull(nameof(filter));

            Name = filter.Name;
            // Categories come from ParameterFilterElementUtils and the filter tree from FilterIO,
            // so the model mirrors the Revit filter as it was when this constructor ran.
            BuiltInCategoryList.AddRange(ParameterFilterElementUtils.GetBuiltInCategories(filter));
            FilterModel = FilterIO.GetElementFilterModel(filter);
        }

        [XmlAttribute]
        public string RevitVersion { get; set; }

        public string Name { get; set; }

        [XmlArray("Categories")]
        public List<BuiltInCategory> BuiltInCategoryList { get; }

        [XmlIgnore]
        public ISet<BuiltInCategory> BuiltInCategorySet
        {
            get
            {
                // Built on first access from BuiltInCategoryList and then kept, so categories
                // added to the list afterwards are not seen by IsMatch.
                if (mBuiltInCategorySet == null)
                {
                    mBuiltInCategorySet = new HashSet<BuiltInCategory>();
                    mBuiltInCategorySet.UnionWith(BuiltInCategoryList);
                }

                return mBuiltInCategorySet;
            }
        }

        /// <summary>
        /// At the root, only a logical AND or OR node maps to an XML element, so a parameter filter
        /// has to sit inside one of them.
        /// </summary>
        [XmlElement("LogicalAndFilter", typeof(LogicalAndFilterModel))]
        [XmlElement("LogicalOrFilter", typeof(LogicalOrFilterModel))]
        public ElementFilterModel FilterModel { get; set; }

        public bool IsMatch(ElemWrap elem)
        {
            elem.AssertNotNull(nameof(elem));

            // The category check runs first. For example, an element in OST_Doors tested against a
            // set holding OST_Walls and OST_Floors returns false without the filter tree ever
            // being built.
            if (!BuiltInCategorySet.Contains(elem.BuiltInCategory))
            {
                return false;
            }

            // A model with no filter tree matches every element in its categories.
            if (FilterModel == null)
            {
                return true;
            }

            return FilterModel.IsMatch(elem);
        }

        public bool IsMatch(Element elem)
        {
            elem.AssertNotNullAndValid(nameof(elem));

            // Converted through ElemWrap's explicit conversion and then checked by the ElemWrap
            // overload.
            return IsMatch((ElemWrap)elem);
        }

        public bool IsMatch(ElementId elemId, Document doc)
        {
            elemId.AssertNotNullAndValid(nameof(elemId));
            doc.AssertNotNullAndValid(nameof(doc));

            // Looks the element up in doc and then checks it the same way as the Element overload.
            var elem = doc.GetElement(elemId);
            return IsMatch((ElemWrap)elem);
        }

        public bool Equals(ParameterFilterElementModel other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // Only Name is compared, so two models with the same name but different categories or
            // filter trees count as equal.
            return Name.OrdinalEquals(other.Name, true);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Compares exact types, so a derived model never equals a base-type instance that has
            // the same name.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as ParameterFilterElementModel);
        }

        public override int GetHashCode()
        {
            // Lowercases Name before hashing, so Walls and WALLS hash alike; a null Name throws
            // here.
            return Name.ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return $"{Name}, Categories Count: {BuiltInCategoryList.Count}";
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys written are Name, Categories and FilterModel, and the serialization
            // constructor below reads the same three.
            info.AddValue(nameof(Name), Name);
            info.AddValue("Categories", BuiltInCategoryList,
                    typeof(List<BuiltInCategory>));
            info.AddValue(nameof(FilterModel), FilterModel, typeof(ElementFilterModel));
        }

        protected ParameterFilterElementModel(SerializationInfo info, StreamingContext context)
        {
            BuiltInCategoryList = new List<BuiltInCategory>();

            Name = info.GetString(nameof(Name));
            BuiltInCategoryList = (List<BuiltInCategory>)info.GetValue(
                                      "Categories",
                                      typeof(List<BuiltInCategory>));
            FilterModel =
                (ElementFilterModel)info.GetValue(nameof(FilterModel), typeof(ElementFilterModel));
        }

        #endregion ISerializable

        public static ParameterFilterElementModel Load(string filePath)
        {
            var setting = Load<ParameterFilterElementModel>(filePath);
            // The name comes from the file name, so Filters/Walls.xml gives Walls, replacing any
            // name stored in the file.
            setting.Name = Path.GetFileNameWithoutExtension(filePath);

            return setting;
        }

        public static ParameterFilterElementModel LoadCrypto(string filePath)
        {
            // Works like Load but reads through the base class's LoadCrypto.
            var setting = LoadCrypto<ParameterFilterElementModel>(filePath);
            setting.Name = Path.GetFileNameWithoutExtension(filePath);

            return setting;
        }

        public static ParameterFilterElementModel FromParameterFilterElement(ParameterFilterElement filter)
        {
            filter.AssertNotNull(nameof(filter));

            return new ParameterFilterElementModel(filter);
        }

        /// <summary>
        /// Backing field for BuiltInCategorySet; it stays null until the first read and is not part
        /// of the XML or ISerializable data.
        /// </summary>
        private ISet<BuiltInCategory> mBuiltInCategorySet;
    }
}
