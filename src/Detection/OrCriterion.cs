/*
 * Combines child criteria with logical OR: an element matches when any criterion in Criteria
 * matches it. Cloning and serialization add nothing beyond LogicalCriterion.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;

using Autodesk.Revit.DB;


namespace Detection
{
    /// <summary>
    /// 逻辑或条件。
    /// </summary>
    [Serializable]
    public class OrCriterion : LogicalCriterion
    {
        /// <summary>
        /// 创建一个条件。
        /// </summary>
        public OrCriterion()
        {

        }

        /// <summary>
        /// 创建一个条件，并补充所有数据。
        /// </summary>
        /// <param name="other"></param>
        public OrCriterion(OrCriterion other)
            : base(other)
        {

        }

        public override ICriterion Clone()
        {
            // Clones through the copy constructor, which passes the source to LogicalCriterion.
            return new OrCriterion(this);
        }

        public override bool IsMatch(Element elem)
        {
            // Any stops at the first criterion that matches, so later ones are not evaluated; with
            // no criteria the result is false.
            return Criteria.Any(criterion => criterion.IsMatch(elem));
        }

        #region ISerializable

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected OrCriterion(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
