/*
 * Abstract base for criteria that carry an integer Parameter, leaving Clone and IsMatch to
 * subclasses. Subclasses keep Parameter across binary serialization by calling this class's
 * GetObjectData from their override and chaining to its deserialization constructor, and across
 * cloning by chaining to its copy constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using Common;


namespace Detection
{
    /// <summary>
    /// 定义值比较器。搜索的属性是数值。
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(NumericValueCriterion))]
    public abstract class ValueCriterion : ICriterion, ISerializable
    {
        public abstract ICriterion Clone();

        public abstract bool IsMatch(Element elem);

        /// <summary>
        /// Backing field of Parameter, the only state this base copies and serializes.
        /// </summary>
        private int m_parameter;

        /// <summary>
        /// 创建一个回合的实例。
        /// </summary>
        protected ValueCriterion()
        {
        }

        /// <summary>
        /// 创建一个回合的实例，其内容从另外一个条件的内容克隆而来。
        /// </summary>
        /// <param name="other"></param>
        protected ValueCriterion(ValueCriterion other)
        {
            other.AssertNotNull("other");

            // Only Parameter is copied here; any state a subclass adds must be copied by its own
            // constructor.
            this.Parameter = other.Parameter;
        }

        /// <summary>
        /// 参数。
        /// </summary>
        public int Parameter
        {
            get { return m_parameter; }
            set { m_parameter = value; }
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored under the key Parameter, the same key the deserialization constructor reads
            // as an Int32.
            info.AddValue("Parameter", Parameter);
        }

        protected ValueCriterion(SerializationInfo info, StreamingContext context)
        {
            this.Parameter = info.GetInt32("Parameter");
        }

        #endregion
    }
}
