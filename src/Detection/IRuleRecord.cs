/*
 * Contract for one entry of a rule: two settable kinds, Kind1 and Kind2, with one concrete record
 * class per detection type chosen through XmlInclude. A record can be broken down into granule
 * records, compared with another record for sameness or category overlap, validated, and matched
 * against elements. RuleName, Insulation, ErrorInfo and Tag are marked XmlIgnore and are left out
 * of the XML.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RevitCommon;

namespace Detection
{
    [XmlInclude(typeof(CollisionRuleRecord))]
    [XmlInclude(typeof(OpeningRuleRecord))]
    [XmlInclude(typeof(CrossRuleRecord))]
    [XmlInclude(typeof(ParallelRuleRecord))]
    public interface IRuleRecord
    {
        Guid UniqueId { get; }

        IKind Kind1 { get; set; }

        IKind Kind2 { get; set; }

        [XmlIgnore]
        string RuleName { get; set; }

        /// <summary>
        /// 是否绝缘，仅碰撞检测和开洞时有效
        /// </summary>
        [XmlIgnore]
        bool? Insulation { get; set; }

        /// <summary>
        /// 获取颗粒级规则记录，若自身即为颗粒级，则返回自身
        /// </summary>
        IList<IRuleRecord> GetGranuleRecords();

        void CopyWithoutKinds(IRuleRecord other);

        /// <summary>
        /// 获取种类的叶子级集合
        /// </summary>
        ISet<IKind> GetLeafKinds();

        /// <summary>
        /// 获取种类类别集合
        /// </summary>
        ISet<BuiltInCategory> GetCategories();

        /// <summary>
        /// 错误信息
        /// </summary>
        [XmlIgnore]
        RuleRecordErrorInfo ErrorInfo { get; }

        /// <summary>
        /// 标记项
        /// </summary>
        [XmlIgnore]
        object Tag { get; set; }

        bool IsTwoKindsSame();

        /// <summary>
        /// 标记重叠项
        /// </summary>
        bool IsOverlapping { get; set; }

        /// <summary>
        /// 判断和另一个记录的涉及的类别是否有重叠
        /// </summary>
        bool Overlaps(IRuleRecord other);

        /// <summary>
        /// 两种族规则记录是否重复
        /// </summary>
        bool IsSameWith(IRuleRecord other);

        /// <summary>
        /// Same shape as IKind.IsValid: returns the verdict and passes the reason out through
        /// errorInfo.
        /// </summary>
        bool IsValid(out string errorInfo);

        bool IsMatchKinds(ElemWrap elem);

        bool IsMatchKinds(Element elem);

        /// <summary>
        /// Same three argument forms as IRule.IsMatchKinds.
        /// </summary>
        bool IsMatchKinds(ElementId elemId, Document doc);
               
        DetectType DetectType { get; }

        IRuleRecord Clone(bool cloneId);
    }
}
