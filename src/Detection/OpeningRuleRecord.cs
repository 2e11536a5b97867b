/*
 * Defines an opening rule entry: beyond the two kinds held by the base record, it names the sleeve
 * or opening family and type to use, plus an optional wall orientation flag. IsValid adds name
 * checks to the base checks. GetPipeTypes turns Kind2 into pipe types through the configuration
 * helpers. The copy, clone and serialization members carry the family and type names along.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;
using System.Collections;

namespace Detection {
    /// <summary>类型规则条目。</summary>
    [Serializable]
    public sealed class OpeningRuleRecord : RuleRecordBase {
        #region Fields
        /// <summary>
        /// Nullable, so an entry can leave the orientation unset; GetObjectData does not write it,
        /// so a deserialized record has null here.
        /// </summary>
        private bool? isWallOp;

        private string familyName, symbolName;
        #endregion

        #region Properties
        /// <summary>墙上开洞是否设置为竖向。</summary>
        [XmlIgnore]
        public bool? WallOpeningOrthogonal
        {
            get { return isWallOp; }
            set { isWallOp = value; }
        }
        #endregion
        #region Constructors
        /// <summary>创建一个空白规则条目。</summary>
        /// <returns>新建的空白规则条目。</returns>
        public static OpeningRuleRecord CreateEmptyRecord() {
            // Both kinds start as empty KindGroups, which match no element and fail their own
            // IsValid check.
            return new OpeningRuleRecord() {
                Kind1 = new KindGroup(),
                Kind2 = new KindGroup()
            };
        }

        /// <summary>构造函数。</summary>
        public OpeningRuleRecord() { }

        /// <summary>
        /// Copies the names and the orientation flag; the kinds and other data come through the
        /// base copy constructor.
        /// </summary>
        private OpeningRuleRecord(OpeningRuleRecord other, bool cloneId)
            : base(other, cloneId)
        {
            this.FamilyName = other.FamilyName;
            this.SymbolName = other.SymbolName;
            this.WallOpeningOrthogonal = other.WallOpeningOrthogonal;
        }

        #endregion
        #region Methods

        /// <summary>检查有效性。</summary>
        /// <param name="errorInfo">错误信息。</param>
        /// <returns>返回是否有效。</returns>
        public override bool IsValid(out string errorInfo) {
            // b holds the failure state; base messages come first and the name checks append to
            // them on new lines.
            var b = !base.IsValid(out errorInfo);
            // StringBuilder accepts a null start string, so a null errorInfo from the base gives
            // an empty builder.
            var sb = new StringBuilder(errorInfo);
            if (this.FamilyName.IsNullOrEmpty()) {
                if (sb.Length != 0) {
                    sb.AppendLine();
                }
                sb.Append("套管/洞口族名称为空。");
                b = true;
            }
            if (this.SymbolName.IsNullOrEmpty()) {
                if (sb.Length != 0) {
                    sb.AppendLine();
                }
                sb.Append("套管/洞口族类型为空。");
                b = true;
            }
            // errorInfo is replaced only on failure, e.g. a valid base with an empty family name
            // and a set symbol returns false with just the family message.
            if (b) {
                errorInfo = sb.ToString();
            }
            return !b;
        }

        /// <summary>获取管道类型。</summary>
        /// <returns>管道类型。</returns>
        public IList<OpeningPipeType> GetPipeTypes() {
            IList<OpeningPipeType> set = new List<OpeningPipeType>();
            // Only Kind2 is used; its runtime type picks the lookup, and null or any other type
            // falls to default and throws.
            switch (this.Kind2) {
            case CategoryKind ck: {
                    var pt = OpeningConfig.GetOpeningPipeType(ck.Category);
                    set.Add(pt);
                }
                break;
            case FilterKind fk: {
                    var fm = fk.FilterModel;
                    // A filter kind without a model yields an empty list.
                    if (fm == null) {
                        break;
                    }
                    var pts = FilterModelUtils.GetOpeningPipeTypes(fm);
                    set.AddRange(pts);
                    break;
                }

            case KindGroup kg: {
                    // A group is looked up by the union of its members' categories.
                    var pts = OpeningConfig.GetOpeningPipeTypes(kg.Categories);
                    set.AddRange(pts);
                    break;
                }
            default:
                throw new NotSupportedException("不支持的类型：Kind2。");
            }
            return set;
        }
#endregion
        #region Properties

        /// <summary>套管族名称，如RectConduct，匹配到套管或洞口族都指定该值。</summary>
        public string FamilyName
        {
            get
            {
                return familyName;
            }
            set
            {
                this.Set(ref familyName, value);
            }
        }
        /// <summary>套管族类型名称，如220x270，匹配到套管或洞口族都指定该值。</summary>
        public string SymbolName
        {
            get
            {
                return symbolName;
            }
            set
            {
                this.Set(ref symbolName, value);
            }
        }
        #endregion
        #region Methods
        /// <summary>复制除了类别1，类别2，族类型之外的其他属性。</summary>
        /// <param name="other">其他规则条目。</param>
        public override void CopyWithoutKinds(IRuleRecord other) {
            var obj = other as OpeningRuleRecord;
            // The type is checked before the base copy runs, so a wrong type or null throws
            // without changing this record.
            if (obj == null) {
                throw new InvalidCastException("other");
            }
            base.CopyWithoutKinds(other);
            this.FamilyName = obj.FamilyName;
            this.SymbolName = obj.SymbolName;
            this.WallOpeningOrthogonal = obj.WallOpeningOrthogonal;
        }
        /// <summary>获取颗粒规则</summary>
        public override IList<IRuleRecord> GetGranuleRecords() {
            // Uses the base helper with this record's own type.
            return GetGranuleRecords<OpeningRuleRecord>(this);
        }
        /// <summary>克隆一个新对象。</summary>
        /// <param name="cloneId">是否复刻ID。</param>
        /// <returns>克隆后的新对象。</returns>
        public override IRuleRecord Clone(bool cloneId) {
            return new OpeningRuleRecord(this, cloneId);
        }
        #endregion
        #region ISerializeble members
        /// <summary>序列化。</summary>
        /// <param name="info">序列化信息。</param>
        /// <param name="context">序列化上下文。</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            // Null names are written as empty strings, so after a round trip they read back as
            // empty rather than null.
            info.AddValue("FamilyName", this.FamilyName ?? String.Empty);
            info.AddValue("SymbolName", this.SymbolName ?? String.Empty);
        }

        private OpeningRuleRecord(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            // GetString throws if a key is missing, so both names must be present in the stream.
            this.FamilyName = info.GetString("FamilyName");
            this.SymbolName = info.GetString("SymbolName");
        }
        #endregion
    }
}
