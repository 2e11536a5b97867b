/*
 * Base for criteria that combine a list of child criteria with a logical operator; subclasses
 * define IsMatch over Criteria. Copying clones each child, so the copy owns its own tree. Both XML
 * and binary serialization carry the children.
 */
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Detection
{
    /// <summary>
    /// 表示一个逻辑过滤操作。
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LogicalAndFilterModel))]
    [XmlInclude(typeof(LogicalOrFilterModel))]
    public abstract class LogicalCriterion : ICriterion, ISerializable
    {
        private readonly List<ICriterion> criteria;

        protected LogicalCriterion()
        {
            criteria = new List<ICriterion>();
        }

        protected LogicalCriterion(LogicalCriterion other)
        {
            criteria = new List<ICriterion>();
            other.AssertNotNull(nameof(other));
            this.criteria = new List<ICriterion>();
            // Each child is cloned through its own Clone, so nested And/Or trees are copied to any
            // depth.
            Criteria.AddRange(other.Criteria.Select(a => a.Clone()));
        }

        /// <summary>
        /// Maps each child type to the element name used inside Filters; the types listed are
        /// IntegerCriterion, AndCriterion and OrCriterion.
        /// </summary>
        [XmlArray("Filters")]
        [XmlArrayItem("IntegerCriterion", typeof(IntegerCriterion))]
        [XmlArrayItem("AndCriterion", typeof(AndCriterion))]
        [XmlArrayItem("OrCriterion", typeof(OrCriterion))]
        public List<ICriterion> Criteria
        {
            get => criteria;
        }

        public abstract bool IsMatch(Autodesk.Revit.DB.Element elem);

        public abstract ICriterion Clone();

        #region 实现序列化

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Criteria", this.Criteria, typeof(List<ICriterion>));
        }

        protected LogicalCriterion(SerializationInfo info, StreamingContext context)
        {
            this.criteria = new List<ICriterion>();
            // The stored list replaces the field, so the restored object holds whatever list the
            // formatter rebuilt.
            this.criteria = (List<ICriterion>)info.GetValue("Criteria", typeof(List<ICriterion>));
        }

        #endregion
    }
}
