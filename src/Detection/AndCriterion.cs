/*
 * Combines child criteria with a logical AND. An element matches only when every child in the
 * inherited Criteria list matches it. Cloning and serialization defer to LogicalCriterion to copy
 * and store that list.
 */
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Detection
{
    /// <summary>
    /// 指定一个 And（且）操作，该操作需要应用到多个逻辑操作。
    /// </summary>
    [Serializable]
    public class AndCriterion : LogicalCriterion, ISerializable
    {
        public AndCriterion()
        {
        }

        public AndCriterion(AndCriterion other)
            : base(other)
        {
        }

        public override ICriterion Clone()
        {
            return new AndCriterion(this);
        }

        public override bool IsMatch(Element elem)
        {
            // Stops at the first child that fails. With no children, All returns true, so an empty
            // AndCriterion matches every element.
            return Criteria.All(a => a.IsMatch(elem));
        }

        #region 实现序列化

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected AndCriterion(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
