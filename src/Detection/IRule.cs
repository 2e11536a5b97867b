/*
 * Contract for a detection rule. It holds a named list of rule records, each with two kinds, and
 * its concrete class is one of the four XmlInclude types, written under the root element Rule.
 * Records can be found by kind pair or by id, and they can be added, inserted, removed, or broken
 * down into granule records. The rule can also group identical or category-overlapping records,
 * list unique records, and collect leaf kinds and categories. It builds a Revit selection filter
 * and element filter and matches elements against its kinds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    [XmlRoot("Rule")]
    [XmlInclude(typeof(CollisionRule))]
    [XmlInclude(typeof(ParallelRule))]
    [XmlInclude(typeof(CrossRule))]
    [XmlInclude(typeof(OpeningRule))]
    public interface IRule : IXmlSerialize
    {
        string Name { get; set; }

        /// <summary>
        /// XmlIgnore keeps the id out of the XML file.
        /// </summary>
        [XmlIgnore]
        Guid UniqueId { get; }

        DetectType RuleType { get; }

        /// <summary>
        /// 是否内置规则
        /// </summary>
        [XmlIgnore]
        bool IsSystem { get; }

        /// <summary>
        /// A plain bool at rule level, while IRuleRecord.Insulation is nullable.
        /// </summary>
        bool Insulation { get; set; }

        /// <summary>
        /// 开洞深度要使用哪种Revit单位类型
        /// 开洞深度的旧版本为以米为单位的double，直接序列化为XML时单位转换不会自动进行
        /// </summary>
        DisplayUnitType UnitType { get; }

        /// <summary>
        /// 垂直开洞时需要的垂直管道筛选条件
        /// </summary>
        PipingCriterion PipingCriterion { get; set; }

        #region 规则相关

        /// <summary>
        /// 两种族规则是否已存在
        /// </summary>
        int IndexOf(IKind kind1, IKind kind2);

        bool Exists(IKind kind1, IKind kind2);

        /// <summary>
        /// 规则包含的规则记录
        /// </summary>
        List<IRuleRecord> Records { get; }

        /// <summary>
        /// 获取颗粒级（不可继续分解）规则记录
        /// </summary>
        IList<IRuleRecord> GetGranuleRecords();

        /// <summary>
        /// Lookup by kind pair; the overload below looks up by the record's UniqueId.
        /// </summary>
        IRuleRecord FindRecord(IKind kind1, IKind kind2);

        IRuleRecord FindRecord(Guid uniqueId);

        bool IsRecordTypeMatch(IRuleRecord record);

        IRuleRecord CreateEmptyRecord();

        /// <summary>
        /// Add, Insert and Remove return bool instead of void.
        /// </summary>
        bool Add(IRuleRecord record);

        bool Insert(int index, IRuleRecord record);

        bool Remove(IRuleRecord record);

        #endregion

        /// <summary>
        /// 筛选器
        /// </summary>
        SelectionFilter CreateSelectionFilter();

        /// <summary>
        /// 筛选器
        /// </summary>
        ElementFilter CreateElementFilter();

        /// <summary>
        /// 更新子记录的父记录
        /// </summary>
        void RefreshChildrenParent();

        /// <summary>
        /// 标记重复的规则记录，将重复的所有记录聚合成一个集合
        /// </summary>
        IList<IList<IRuleRecord>> GetIdenticalRecords();

        /// <summary>
        /// 标记类别重叠的规则记录，将类别重叠的所有记录聚合成一个集合
        /// </summary>
        IList<IList<IRuleRecord>> GetCategoryOverlappedRecords();

        /// <summary>
        /// 获取无重复的规则记录列表，只检测区分kind，不区分参数
        /// </summary>
        IList<IRuleRecord> GetUniqueRecords();

        /// <summary>
        /// 获取叶子级的kind集合
        /// </summary>
        ISet<IKind> GetLeafKinds();

        /// <summary>
        /// 规则包含的规则记录涉及的类别合集
        /// </summary>
        ISet<BuiltInCategory> GetCategories();

        /// <summary>
        /// The three IsMatchKinds overloads take the same argument forms as IKind.IsMatch: wrapped
        /// element, raw element, or id with its document.
        /// </summary>
        bool IsMatchKinds(ElemWrap elem);

        bool IsMatchKinds(Element elem);

        bool IsMatchKinds(ElementId elemId, Document doc);

        IRule Clone(bool cloneId);
    }
}
