using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Common;
using RevitCommon;

namespace Detection {
    /// <summary>
    /// 带有<see cref="Distance"/>属性的碰撞检测规则记录的抽象基类。
    /// </summary>
    [XmlInclude(typeof(ParallelRuleRecord))]
    [XmlInclude(typeof(CrossRuleRecord))]
    [Serializable]
    public abstract class DistanceRuleRecord : RuleRecordBase, ISerializable {
        #region Fields
        /// <summary>
        /// No range is enforced here; any double, including zero or a negative value, is accepted
        /// and stored as given.
        /// </summary>
        private double m_Distance;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceRuleRecord"/> class.
        /// </summary>
        protected DistanceRuleRecord() {
            DetectionVersion = Library.Version;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceRuleRecord"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="cloneId">if set to <c>true</c> is clone Id.</param>
        protected DistanceRuleRecord(DistanceRuleRecord other, bool cloneId) : base(other, cloneId) {
            DetectionVersion = Library.Version;
            // Assigned through the property, so a clone raises a Distance change notification
            // during construction.
            Distance = other.Distance;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Copies all parameters except <see cref="Kind1"/> and <see cref="Kind2"/>.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <exception cref="System.InvalidCastException">other</exception>
        public override void CopyWithoutKinds(IRuleRecord other) {
            // The type check runs before the base copy, so a wrong type leaves this record
            // entirely unchanged.
            var rhs = other as DistanceRuleRecord;
            if (rhs == null) {
                throw new InvalidCastException(nameof(other));
            }
            base.CopyWithoutKinds(other);
            // Copied last, after the base parameters, and raises a change notification even when
            // the value is equal.
            Distance = rhs.Distance;
        }


        /// <inheritdoc />
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            // The key "Distance" must match the one read in the deserialization constructor;
            // renaming either breaks loading of saved data.
            info.AddValue("Distance", Distance);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceRuleRecord"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="context">The context.</param>
        protected DistanceRuleRecord(SerializationInfo info, StreamingContext context) : base(info, context) {
            DetectionVersion = Library.Version;

            // GetDouble throws if the key is absent, so data written without a distance cannot be
            // loaded into this type.
            Distance = info.GetDouble("Distance");
        }
        #endregion


        #region Properties
        /// <summary>
        /// 获取或设置检测碰撞的距离。
        /// </summary>
        /// <value>The distance.</value>
        public double Distance {
            get { return m_Distance; }
            set {
                // No equality check before notifying; every assignment, even of the same value,
                // raises PropertyChanged.
                m_Distance = value;
                RaisePropertyChanged(nameof(Distance));
            }
        }


        /// <summary>
        /// 获取创建本记录的检测库版本（<see cref="Library.Version"/>）。
        /// </summary>
        [XmlIgnore]
        public string DetectionVersion { get; protected set; }
        #endregion
    }
}
