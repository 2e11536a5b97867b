/*
 * Base class for detection rule records, each pairing two kinds, Kind1 and Kind2. Identity rests
 * on UniqueId: Equals and GetHashCode look only at it and the runtime type. The static
 * GetGranuleRecords<T> expands kind groups into records whose kinds are single category or filter
 * kinds, skipping invalid kinds. It uses CopyWithoutKinds to carry the id, name and insulation
 * setting across. DetectType is derived from the concrete subclass and cached on first read.
 * Binary serialization stores only the id and the two kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
    // --------------------------------------------------------------- //
    // 注意：
    // 1.实现相等性比较还需重写中Equals方法和GetHashCode方法
    // 2.初始化基类编号为一个随机Guid以减少重复可能性
    // --------------------------------------------------------------- //

    /// <summary>
    /// 检测规则记录基类
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ParallelRuleRecord))]
    [XmlInclude(typeof(CollisionRuleRecord))]
    [XmlInclude(typeof(OpeningRuleRecord))]
    [XmlInclude(typeof(CrossRuleRecord))]
    public abstract class RuleRecordBase : ObservableObject, IRuleRecord, ISerializable
    {
        /// <summary>
        /// 种类一
        /// </summary>
        private IKind _kind1;
        /// <summary>
        /// 种类二
        /// </summary>
        private IKind _kind2;

        /// <summary>
        /// 唯一编号
        /// </summary>
        private Guid _uniqueId = Guid.NewGuid();

        /// <summary>
        /// 规则条目的错误消息
        /// </summary>
        private readonly RuleRecordErrorInfo _errorInfo;

        /// <summary>
        /// 检测类型
        /// </summary>
        private Getter<DetectType> _detectType;



        /// <summary>
        /// 唯一编号
        /// </summary>
        public Guid UniqueId
        {
            get { return _uniqueId; }
            private set { _uniqueId = value; }
        }

        /// <summary>
        /// 种类一
        /// </summary>
        public IKind Kind1
        {
            get { return _kind1; }
            // Set comes from MvvmLight's ObservableObject and raises PropertyChanged for Kind1
            // when the new value differs, so bound views refresh.
            set { Set(ref _kind1, value); }
        }

        /// <summary>
        /// 种类二
        /// </summary>
        public IKind Kind2
        {
            get { return _kind2; }
            set { Set(ref _kind2, value); }
        }



        /// <summary>
        /// 规则的唯一标识
        /// </summary>
        [XmlIgnore]
        public Guid RuleId { get; set; }

        /// <summary>
        /// 规则的唯一名称
        /// </summary>
        [XmlIgnore]
        public string RuleName { get; set; }

        /// <summary>
        /// 是否要求具有保温层
        /// </summary>
        [XmlIgnore]
        public bool? Insulation { get; set; }

        /// <summary>
        /// 规则条目的错误消息
        /// </summary>
        [XmlIgnore]
        public RuleRecordErrorInfo ErrorInfo { get { return _errorInfo; } }

        /// <summary>
        /// 通用属性
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }



        /// <summary>
        /// 获取末梢规则记录列表
        /// </summary>
        /// <returns>以IRuleRecord对象为元素的List</returns>
        public abstract IList<IRuleRecord> GetGranuleRecords();

        /// <summary>
        /// 克隆规则记录
        /// </summary>
        /// <param name="cloneId">是否复制唯一标识符</param>
        /// <returns>克隆得到的规则记录</returns>
        public abstract IRuleRecord Clone(bool cloneId);



        /// <summary>
        /// 构造函数
        /// </summary>
        protected RuleRecordBase()
        {
            // The error info object is created here and exposed read-only through ErrorInfo; each
            // constructor makes its own, so clones and deserialized records get separate
            // instances.
            _errorInfo = new RuleRecordErrorInfo();
            // This assigns a fresh id over the one from the field initializer; either way a new
            // record starts with an id of its own.
            UniqueId = Guid.NewGuid();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="other">克隆的目标对象</param>
        /// <param name="cloneId">是否复制唯一标识符</param>
        protected RuleRecordBase(RuleRecordBase other, bool cloneId)
        {
            _errorInfo = new RuleRecordErrorInfo();

            // When cloneId is false, the clone keeps the new Guid from the field initializer and
            // is not Equal to other; when true, the two compare equal by UniqueId.
            if (cloneId)
            {
                UniqueId = other.UniqueId;
            }
            // Kinds are taken through IKind.Clone, not assigned by reference, so both source kinds
            // must be non-null; RuleId and Tag are not carried over.
            Kind1 = other.Kind1.Clone();
            Kind2 = other.Kind2.Clone();
            RuleName = other.RuleName;
            Insulation = other.Insulation;
        }



        /// <summary>
        /// 判断两个种类是否相同
        /// </summary>
        /// <returns>若属性Kind1的值与Kind2的值相同则返回true，否则返回false</returns>
        public bool IsTwoKindsSame()
        {
            // This compares through Kind1's Equals, so Kind1 must not be null.
            return Kind1.Equals(Kind2);
        }



        /// <summary>
        /// This is a plain backing field with no change notification, unlike Kind1 and Kind2;
        /// callers set it, and nothing here computes it.
        /// </summary>
        private bool _isOverlapping;

        /// <summary>
        /// 是否与同类别的检测规则存在部分重叠（不完全相同）关系
        /// </summary>
        public bool IsOverlapping
        {
            get { return _isOverlapping; }
            set { _isOverlapping = value; }
        }


        /// <summary>
        /// 与指定检测规则是否存在重叠（部分重叠和完全重叠）关系
        /// </summary>
        /// <param name="other">指定的检测规则</param>
        /// <returns>返回与指定检测规则是否存在重叠关系</returns>
        public bool Overlaps(IRuleRecord other)
        {
            // Two rules overlap when their kinds share at least one category in either pairing:
            // straight (Kind1 with Kind1, Kind2 with Kind2) or crossed. For example, a rule of
            // Pipes against Ducts overlaps one of Ducts against Pipes through the crossed pairing,
            // although the straight pairing shares nothing.
            return
                (Kind1.Categories.Overlaps(other.Kind1.Categories)
                &&
                Kind2.Categories.Overlaps(other.Kind2.Categories))
                ||
               (Kind1.Categories.Overlaps(other.Kind2.Categories)
                &&
                Kind2.Categories.Overlaps(other.Kind1.Categories));
        }

        /// <summary>
        /// 与指定检测规则是否存在相同关系
        /// </summary>
        /// <param name="other">指定的检测规则</param>
        /// <returns>返回与指定检测规则是否存在相同关系</returns>
        public bool IsSameWith(IRuleRecord other)
        {
            // The order of the two kinds does not matter, so (A, B) is the same as (B, A);
            // GetGranuleRecords relies on this to drop swapped duplicates.
            return
                (Kind1.Equals(other.Kind1) && Kind2.Equals(other.Kind2))
                ||
                (Kind1.Equals(other.Kind2) && Kind2.Equals(other.Kind1));
        }



        /// <summary>
        /// 判断是否是有效的规则条目
        /// </summary>
        /// <param name="errorInfo">若规则条目无效则返回规则条目无效的原因</param>
        /// <returns>如果检测规则条目是有效的则返回true，否则返回false</returns>
        public virtual bool IsValid(out string errorInfo)
        {
            // errorInfo stays null for a valid record; when invalid, it holds the message of each
            // failing kind, Kind1's first, with a line break between them.
            errorInfo = null;
            StringBuilder sb = new StringBuilder();
            bool invalid = false;
            string errMsg;

            if (!Kind1.IsValid(out errMsg))
            {
                if (sb.Length != 0)
                    sb.AppendLine();
                sb.Append(errMsg);
                invalid = true;
            }
            if (!Kind2.IsValid(out errMsg))
            {
                if (sb.Length != 0)
                    sb.AppendLine();
                sb.Append(errMsg);
                invalid = true;
            }
            if (invalid)
            {
                errorInfo = sb.ToString();
            }

            return !invalid;
        }

        /// <summary>
        /// 构件是否满足规则条目中定义的种类
        /// </summary>
        /// <returns>若构件满足规则条目中定义的种类则返回true，否则返回false</returns>
        public bool IsMatchKinds(ElemWrap elem)
        {
            // A match on either kind is enough; Kind1 is tried first, and Kind2 only when Kind1
            // does not match.
            if (Kind1.IsMatch(elem))
                return true;
            if (Kind2.IsMatch(elem))
                return true;
            return false;
        }

        /// <summary>
        /// 构件是否满足规则条目中定义的种类
        /// </summary>
        /// <returns>若构件满足规则条目中定义的种类则返回true，否则返回false</returns>
        public bool IsMatchKinds(Element elem)
        {
            // A cast converts the Revit element to ElemWrap, and the ElemWrap overload does the
            // matching.
            return IsMatchKinds((ElemWrap)elem);
        }

        /// <summary>
        /// 构件是否满足规则条目中定义的种类
        /// </summary>
        /// <param name="elemId">构件Id</param>
        /// <returns>若构件满足规则条目中定义的种类则返回true，否则返回false</returns>
        public bool IsMatchKinds(ElementId elemId, Document doc)
        {
            // The element is looked up in doc, so elemId must belong to that document; Revit's
            // GetElement returns null for an id it cannot find.
            Element elem = doc.GetElement(elemId);
            return IsMatchKinds(elem);
        }

        /// <summary>
        /// 检测类型
        /// </summary>
        public DetectType DetectType
        {
            get
            {
                // The type check runs only on the first read; the result is stored in _detectType,
                // and later reads return it directly.
                if (!Getter.HasValue(_detectType))
                {
                    var type = GetType();
                    DetectType detectType;
                    // The types are compared exactly, so a class derived from one of the four
                    // record types is not recognized and reaches the exception.
                    if (type == typeof(CollisionRuleRecord))
                    {
                        detectType = Detection.DetectType.Collision;
                    }
                    else if (type == typeof(ParallelRuleRecord))
                    {
                        detectType = Detection.DetectType.Parallel;
                    }
                    else if (type == typeof(CrossRuleRecord))
                    {
                        detectType = Detection.DetectType.Cross;
                    }
                    else if (type == typeof(OpeningRuleRecord))
                    {
                        detectType = Detection.DetectType.Opening;
                    }
                    else
                    {
                        throw new InvalidOperationException("不支持的规则条目类别。");
                    }
                    Getter.SetValue(ref _detectType, detectType);
                }
                return _detectType.Value;
            }
        }



        /// <summary>
        /// 复制除种类（Kind1和Kind2）外的内容
        /// </summary>
        /// <param name="other">复制的目标检测规则</param>
        public virtual void CopyWithoutKinds(IRuleRecord other)
        {
            // Only a RuleRecordBase is accepted; any other IRuleRecord, or null, throws
            // InvalidCastException.
            var temp = other as RuleRecordBase;
            if (temp == null)
            {
                throw new InvalidCastException("other");
            }
            // UniqueId is copied as well, so after this call both records share one id;
            // GetGranuleRecords relies on this to give every expanded record its source's id.
            UniqueId = temp.UniqueId;
            RuleName = temp.RuleName;
            Insulation = temp.Insulation;
        }



        /// <summary>
        /// 获取规则记录的叶子种类
        /// </summary>
        /// <returns>若Kind类型是KindGroup则需要展示其包含的叶子结点</returns>
        public ISet<IKind> GetLeafKinds()
        {
            // Only one level of grouping is opened: the group's Kinds are added as they are. The
            // set drops kinds that compare equal, such as the same kind used on both sides.
            var set = new HashSet<IKind>();
            if (Kind1 is KindGroup)
            {
                set.AddRange(((KindGroup)Kind1).Kinds);
            }
            else
            {
                set.Add(Kind1);
            }
            if (Kind2 is KindGroup)
            {
                set.AddRange(((KindGroup)Kind2).Kinds);
            }
            else
            {
                set.Add(Kind2);
            }
            return set;
        }

        /// <summary>
        /// 获取规则记录的构件类型包含范围
        /// </summary>
        /// <returns>包含种类一和种类二的构件类型并集</returns>
        public ISet<BuiltInCategory> GetCategories()
        {
            // The set starts from a copy of Kind1's categories, so the union does not alter either
            // kind's own collection.
            ISet<BuiltInCategory> set = new HashSet<BuiltInCategory>(Kind1.Categories);
            set.UnionWith(Kind2.Categories);
            return set;
        }

        /// <summary>
        /// 获取末梢规则记录列表
        /// </summary>
        /// <typeparam name="T">区分规则记录类型</typeparam>
        /// <param name="ruleRecord">需要展开的原始规则记录</param>
        /// <returns>以IRuleRecord对象为元素的List</returns>
        public static IList<IRuleRecord> GetGranuleRecords<T>(T ruleRecord) where T: IRuleRecord, new()
        {
            // There are four expansion cases. Leaf with leaf returns the record itself, not a
            // copy. Leaf with group, or group with leaf, makes one record per valid group member.
            // Group with group makes the pairwise product. A kind that is neither CategoryKind,
            // FilterKind nor KindGroup throws InvalidOperationException.
            ruleRecord.AssertGenericNotNull("ruleRecord");
            var list = new List<IRuleRecord>();
            string errInfo;

            if (ruleRecord.Kind1 is CategoryKind || ruleRecord.Kind1 is FilterKind)
            {
                // An invalid leaf yields an empty list rather than an error; errInfo only fills
                // the out slot and is discarded.
                if (ruleRecord.Kind1.IsValid(out errInfo))
                {
                    if (ruleRecord.Kind2 is CategoryKind || ruleRecord.Kind2 is FilterKind)
                    {
                        if (ruleRecord.Kind2.IsValid(out errInfo))
                        {
                            list.Add(ruleRecord);
                        }
                    }
                    else if (ruleRecord.Kind2 is KindGroup)
                    {
                        var kindGroup = (KindGroup)ruleRecord.Kind2;
                        foreach (var kind in kindGroup.Kinds)
                        {
                            if (kind.IsValid(out errInfo))
                            {
                                // Kind1 is shared by reference between the new records, not
                                // cloned; CopyWithoutKinds then copies the source's id, name and
                                // insulation.
                                var temp = new T { Kind1 = ruleRecord.Kind1, Kind2 = kind };
                                temp.CopyWithoutKinds(ruleRecord);
                                list.Add(temp);
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("Kind2");
                    }
                }
            }
            else if (ruleRecord.Kind1 is KindGroup)
            {
                var kindGroup1 = (KindGroup)ruleRecord.Kind1;
                if (ruleRecord.Kind2 is CategoryKind || ruleRecord.Kind2 is FilterKind)
                {
                    // Here the leaf is checked before the loop, so an invalid Kind2 skips the
                    // whole group.
                    if (ruleRecord.Kind2.IsValid(out errInfo))
                    {
                        foreach (var kind in kindGroup1.Kinds)
                        {
                            if (kind.IsValid(out errInfo))
                            {
                                var temp = new T { Kind1 = kind, Kind2 = ruleRecord.Kind2 };
                                temp.CopyWithoutKinds(ruleRecord);
                                list.Add(temp);
                            }
                        }
                    }
                }
                else if (ruleRecord.Kind2 is KindGroup)
                {
                    var kindGroup2 = (KindGroup)ruleRecord.Kind2;
                    foreach (var kind1 in kindGroup1.Kinds)
                    {
                        if (kind1.IsValid(out errInfo))
                        {
                            foreach (var kind2 in kindGroup2.Kinds)
                            {
                                if (kind2.IsValid(out errInfo))
                                {
                                    var temp = new T { Kind1 = kind1, Kind2 = kind2 };
                                    temp.CopyWithoutKinds(ruleRecord);
                                    // Only the group-with-group case removes duplicates. For
                                    // example, groups {A, B} and {A, B} give (A, A), (A, B) and
                                    // (B, B). The pair (B, A) is dropped as the same as (A, B),
                                    // leaving three records instead of four.
                                    if (!list.Exists((r) => r.IsSameWith(temp)))
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new InvalidOperationException("Kind2");
                }
            }
            else
            {
                throw new InvalidOperationException("Kind1");
            }
            return list;
        }



        /// <summary>
        /// 确定此实例是否等于另一个对象
        /// </summary>
        /// <param name="obj">另一个对象</param>
        /// <returns>若该实例等于 obj 则为 true，否则为 false。</returns>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // This is a reference comparison; past it, records of different runtime types are
            // unequal even when their ids match.
            if (this == obj)
            {
                return true;
            }
            if (GetType() != obj.GetType())
            {
                return false;
            }
            var temp = (RuleRecordBase)obj;
            // Only UniqueId decides equality; kinds, name and insulation are ignored, so records
            // with different kinds but the same id are equal.
            return UniqueId == temp.UniqueId;
        }

        /// <summary>
        /// 返回此实例的哈希代码。
        /// </summary>
        /// <returns>一个 32 位有符号整数。</returns>
        public override int GetHashCode()
        {
            // This matches Equals, which compares only UniqueId.
            return UniqueId.GetHashCode();
        }



        #region 序列化
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the id, as a string, and the two kinds are written here. RuleName, Insulation,
            // RuleId and Tag are not stored and come back with default values.
            info.AddValue("UniqueId", UniqueId.ToString());
            info.AddValue("Kind1", Kind1);
            info.AddValue("Kind2", Kind2);
        }

        protected RuleRecordBase(SerializationInfo info, StreamingContext context)
        {
            _errorInfo = new RuleRecordErrorInfo();

            // The string written by GetObjectData is parsed back with the Guid constructor,
            // replacing the id from the field initializer.
            UniqueId = new Guid(info.GetString("UniqueId"));
            Kind1 = (IKind)info.GetValue("Kind1", typeof(IKind));
            Kind2 = (IKind)info.GetValue("Kind2", typeof(IKind));
        }
        #endregion
    }

}
