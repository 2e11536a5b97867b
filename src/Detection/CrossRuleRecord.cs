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
    /// 交叉模型碰撞规则记录。
    /// </summary>
    [Serializable]
    public sealed class CrossRuleRecord : DistanceRuleRecord {
        #region Constructors
        /// <summary>
        /// 创建一个空的规则记录并返回。
        /// </summary>
        /// <returns></returns>
        public static CrossRuleRecord CreateEmptyRecord() {
            // Both kind groups are set so that callers of an empty record can use Kind1 and Kind2
            // without a null check; the parameterless constructor leaves them unset.
            return new CrossRuleRecord { Kind1 = new KindGroup(), Kind2 = new KindGroup() };
        }


        /// <summary>
        /// 创建一个空的规则记录。
        /// </summary>
        public CrossRuleRecord() {
            // Every constructor path, including the copy and deserialization paths, overwrites
            // DetectionVersion with the running library version, so a loaded record reports the
            // current version rather than the one it was saved with.
            DetectionVersion = Library.Version;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CrossRuleRecord"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="cloneId">if set to <c>true</c> is clone Id.</param>
        private CrossRuleRecord(CrossRuleRecord other, bool cloneId) : base(other, cloneId) {
            DetectionVersion = Library.Version;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Copies all parameters except <see cref="Kind1"/> and <see cref="Kind2"/>.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <exception cref="System.InvalidCastException">other</exception>
        public override void CopyWithoutKinds(IRuleRecord other) {
            // Only another cross rule may supply the parameters; a parallel rule passed here
            // throws even though it shares the distance base class.
            var rhs = other as CrossRuleRecord;
            if (rhs == null) {
                throw new InvalidCastException(nameof(other));
            }
            // The base copy carries Distance and the shared parameters; the kinds of this record
            // stay as they were.
            base.CopyWithoutKinds(other);
        }


        /// <inheritdoc />
        public override IList<IRuleRecord> GetGranuleRecords() {
            // Splitting is delegated to the generic helper with this type so that each granule
            // comes back as a CrossRuleRecord.
            return GetGranuleRecords<CrossRuleRecord>(this);
        }


        /// <inheritdoc />
        public override IRuleRecord Clone(bool cloneId) {
            return new CrossRuleRecord(this, cloneId);
        }


        /// <inheritdoc />
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CrossRuleRecord"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        private CrossRuleRecord(SerializationInfo info, StreamingContext context) : base(info, context) {
            // Runs after the base has read Distance, so the stored version value, if any, is
            // replaced by the current one.
            DetectionVersion = Library.Version;
        }
        #endregion
    }
}
