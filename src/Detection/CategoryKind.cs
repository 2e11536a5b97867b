/*
 * Describes a detection kind that stands for one Revit built-in category and decides whether an
 * element belongs to it. A match needs the element's category to lie in the set
 * CategoryUtil.ExtendCategory builds from Category, and curtain walls are rejected even when their
 * category passes. The Element and ElementId overloads of IsMatch reduce to the ElemWrap overload,
 * which feeds the private category test. Equality, hashing, cloning and binary serialization rest
 * on the Category value, and KindType is set to Category on both construction and deserialization.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security.Permissions;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Electrical;
using System.Runtime.Serialization;

using Common;

using RevitCommon;


namespace Detection
{
    /// <summary>
    /// 类别类型。
    /// </summary>
    [Serializable]
    public sealed class CategoryKind : KindBase
    {
        /// <summary>
        /// 创建一个对象类型。
        /// </summary>
        public CategoryKind()
            : this(BuiltInCategory.INVALID)
        {
        }

        /// <summary>
        /// Both public constructors end here, so KindType is Category; the parameterless one passes
        /// INVALID, which IsValid later rejects.
        /// </summary>
        public CategoryKind(BuiltInCategory category)
        {
            Category = category;
            base.KindType = Detection.KindType.Category;
        }

        /// <summary>
        /// 构建一个类别的实例。
        /// </summary>
        /// <param name="other"></param>
        private CategoryKind(CategoryKind other)
            : base(other)
        {
            Category = other.Category;
        }

        #region 属性

        /// <summary>
        /// 获取对象名称。
        /// </summary>
        [XmlIgnore]
        public override string Name
        {
            get { return CategoryParser.GetName(Category); }
        }


        /// <summary>
        /// 获取构件对象类型的过滤器。
        /// </summary>
        /// <returns></returns>
        public ElementId GetElementId()
        {
            // Builds the element id Revit gives the built-in category itself, not the id of any
            // element in that category.
            return new ElementId(Category);
        }

        public BuiltInCategory Category { get; set; }

        /// <summary>
        /// Lazily built one-item set holding Category; it is filled on the first read of Categories
        /// and then reused while Getter.HasValue reports a value.
        /// </summary>
        private Getter<ISet<BuiltInCategory>> m_categoriesGetter;
        public override ISet<BuiltInCategory> Categories
        {
            get
            {
                if (!Getter.HasValue(m_categoriesGetter))
                {
                    Getter.SetValue(ref m_categoriesGetter, new HashSet<BuiltInCategory> { Category });
                }
                return m_categoriesGetter.Value;
            }
        }

        #endregion

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;
            var bic = Category;
            // INVALID is what the parameterless constructor leaves, so a kind made that way fails
            // validation until Category is set.
            if (bic == BuiltInCategory.INVALID)
            {
                errorInfo = "类别无效";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断对象是否匹配当前类别。
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public override bool IsMatch(ElemWrap elem)
        {
            elem.AssertNotNull("elem");
            // The wrapper supplies the element's built-in category; the wrapped element is passed
            // along only for the curtain-wall check.
            BuiltInCategory bic = elem.BuiltInCategory;
            return IsMatch(bic, elem.Elem);
        }

        /// <summary>
        /// 判断一个对象是否匹配当前类别。
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public override bool IsMatch(Element elem)
        {
            elem.AssertNotNull("elem");
            // Relies on the conversion from Element to ElemWrap so that every overload shares one
            // matching path.
            return IsMatch((ElemWrap)elem);
        }

        /// <summary>
        /// 判断一个对象是否匹配当前类别。
        /// </summary>
        /// <param name="elemId"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override bool IsMatch(ElementId elemId, Document doc)
        {
            elemId.AssertNotNull("elemId");
            doc.AssertNotNull("doc");
            // The fetched element goes through the Element overload and its null check.
            var elem = doc.GetElement(elemId);
            return IsMatch(elem);
        }

        /// <summary>
        /// Shared test behind all public IsMatch overloads. For example, with Category set to
        /// walls, a basic wall whose category is in the extended set matches, while a curtain wall
        /// of the same category returns false.
        /// </summary>
        private bool IsMatch(BuiltInCategory bic, Element elem)
        {
            if (bic == BuiltInCategory.INVALID)
            {
                return false;
            }
            // The element's category must be in the set derived from Category, which can hold more
            // than Category itself.
            var categories = CategoryUtil.ExtendCategory(Category);
            if (!categories.Contains(bic))
            {
                return false;
            }
            // 特殊类型过滤。
            // 过滤掉幕墙类型。
            var wall = elem as Wall;
            // Any element that is not a Wall skips this check and matches once its category
            // passes.
            if (wall != null)
            {
                if (wall.WallType.Kind == WallKind.Curtain)
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            // Exact type equality keeps any other IKind type from comparing equal and makes the
            // cast below non-null.
            if (GetType() != obj.GetType())
            {
                return false;
            }
            return this.Category == (obj as CategoryKind).Category;
        }

        public override int GetHashCode()
        {
            // Hashes only Category, in line with Equals, so equal kinds land in the same bucket of
            // sets and dictionaries.
            return this.Category.GetHashCode();
        }

        public override IKind Clone()
        {
            // The private copy constructor copies base state and Category; the Categories cache is
            // not carried over and is rebuilt on first read.
            return new CategoryKind(this);
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Category is stored as an enum value and read back as its underlying integer by the
            // deserialization constructor.
            info.AddValue("Category", Category);
        }

        private CategoryKind(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Category = (BuiltInCategory)info.GetInt32("Category");
            // KindType is set again here because this constructor does not run through the public
            // one.
            base.KindType = Detection.KindType.Category;
        }

        #endregion
    }
}
