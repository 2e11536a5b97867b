/*
 * Declares the shared vocabulary of the detection module. It covers the four detect types, the
 * scopes a check can cover, element kinds built from Revit categories, rule-side ranks and
 * families, and the opening classifications. IDetect takes an IResult and returns result records
 * from a full run, with incremental forms for added, modified and deleted elements. IDetectOne is
 * the per-element counterpart that checks one element against another under a rule record. The
 * MainUi.Detection enums copy KindRank, DetectType and NumericEvaluator with an extra first value,
 * so their numbers are shifted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 检测类别
    /// </summary>
    [Serializable]
    public enum DetectType
    {
        [Description("碰撞检查")]
        Collision,
        [Description("平行净距")]
        Parallel,
        [Description("交叉净距")]
        Cross,
        [Description("套管和洞口")]
        Opening
    }

    /// <summary>
    /// 检测范围
    /// </summary>
    public enum DetectRange
    {
        /// <summary>
        /// 临时选择
        /// </summary>
        [Description("临时选择")]
        Selection,

        /// <summary>
        /// 过滤器
        /// </summary>
        [Description("选择过滤器")]
        Filter,

        /// <summary>
        /// 可见项
        /// </summary>
        [Description("视图可见")]
        View,

        /// <summary>
        /// 项目文档
        /// </summary>
        [Description("整个项目")]
        Document,
    }

    /// <summary>
    /// XmlInclude names the three concrete kind classes for XML serialization.
    /// </summary>
    [XmlInclude(typeof(FilterKind))]
    [XmlInclude(typeof(CategoryKind))]
    [XmlInclude(typeof(KindGroup))]
    public interface IKind
    {
        string Name { get; }

        KindType KindType { get; }

        /// <summary>
        /// A set, so each built-in category appears at most once per kind.
        /// </summary>
        ISet<BuiltInCategory> Categories { get; }

        /// <summary>
        ///     此种类是否有效，以及错误原因
        /// </summary>
        bool IsValid(out string errorInfo);

        /// <summary>
        ///     是否符合条件
        /// </summary>
        bool IsMatch(ElemWrap elem);

        /// <summary>
        /// Same test as the ElemWrap overload, but taking a raw Revit element.
        /// </summary>
        bool IsMatch(Element elem);

        /// <summary>
        /// Takes an id together with the document it belongs to, for callers that hold only ids.
        /// </summary>
        bool IsMatch(ElementId elemId, Document doc);

        /// <summary>
        ///     是否有交集
        /// </summary>
        bool Overlaps(IKind other);

        IKind Clone();
    }

    public enum KindRank
    {
        [Description("主体")]
        Primary,

        [Description("对象")]
        Secondary
    }

    /// <summary>
    ///     规则种类族
    /// </summary>
    public enum RuleKindFamily
    {
        // 碰撞左主体
        CollisionPrimary,

        // 碰撞右主体
        CollisionSecondary,

        // 平行左主体
        ParallelPrimary,

        // 平行右主体
        ParallelSecondary,

        // 交叉左主体
        CrossPrimary,

        // 交叉右主体
        CrossSecondary,

        // 开洞左主体
        OpeningPrimary,

        // 开洞右主体
        OpeningSecondary
    }

    [Serializable]
    public enum KindType
    {
        [Description("类别")]
        Category,

        [Description("过滤器")]
        Filter,

        [Description("Kind组")]
        Group
    }

    #region 开洞检查相关

    /// <summary>
    /// In this enum and the next three, None is 0, so a field that was never assigned reads as
    /// None.
    /// </summary>
    public enum OpeningGenus
    {
        None,

        LineWall,

        ArcWall,

        Solid
    }

    public enum OpeningSpecies
    {
        None,

        RectDuct,

        RoundDuct,

        Pipe,

        CableTray,

        Conduit
    }

    /// <summary>
    /// Unlike OpeningSpecies, ducts share a single Duct value, so the numbers stop lining up after
    /// None. Duct is 1 here and RectDuct is 1 there, but Pipe is 2 here and 3 there.
    /// </summary>
    public enum OpeningPipeType
    {
        None,

        Duct,

        Pipe,

        CableTray,

        Conduit
    }

    public enum LookupTableType
    {
        None,

        Pipe,

        Conduit
    }

    public enum OpeningParameterType
    {
        // 开洞参数名称
        Diameter,

        Width,

        Height,

        Length,

        // 套管参数名称
        OpeningWidth,

        OpeningHeight,

        OpeningOutsideDiameter,

        CasingWidth,

        CasingHeight,

        CasingOutsideDiameter,

        CenterLine,

        SystemAbbreviation,

        OpeningType
    }

    #endregion

    public interface IDetect
    {
        Document Doc { get; }

        Guid DocGuid { get; }

        /// <summary>
        /// 当前项目的原生视图
        /// </summary>
        View View { get; set; }

        /// <summary>
        /// 检测要使用的视图
        /// </summary>
        View DetectView { get; set; }

        IRule Rule { get; set; }

        DetectRange DetectRange { get; set; }

        /// <summary>
        /// 临时选择的构件
        /// </summary>
        ICollection<ElemWrap> SelectedElements { get; set; }

        /// <summary>
        /// 选择集的类别过滤器名称
        /// </summary>
        string SelectionFilterName { get; set; }

        /// <summary>
        /// 是否包含链接
        /// </summary>
        bool RevitLink { get; set; }

        /// <summary>
        /// Full detection. The three methods below are its incremental forms, each taking the set
        /// of wrapped elements that were added, modified or deleted.
        /// </summary>
        IList<IResultRecord> Detect(IResult result);

        IList<IResultRecord> DetectAddRelated(IResult result, ISet<ElemWrap> addRelated);

        IList<IResultRecord> DetectModifyRelated(IResult result, ISet<ElemWrap> modifyRelated);

        /// <summary>
        /// Unlike the add and modify forms, the delete form returns no records.
        /// </summary>
        void DetectDeleteRelated(ISet<ElemWrap> deleteSet);

        /// <summary>
        /// 碰撞器缓存。若不为 null，则大多数方法应从缓存中获取碰撞器而不让此类重建碰撞器。
        /// </summary>
        ColliderCache ColliderCache { get; }

        /// <summary>
        /// 过滤器管理器是否已启用自动刷新功能
        /// </summary>
        bool AutoDetecting { get; set; }
    }

    /// <summary>
    /// Internal, so it is implemented and used only inside this assembly.
    /// </summary>
    internal interface IDetectOne
    {
        ElemWrap Elem { get; }

        /// <summary>
        /// Read-only on the interface; SetRuleRecord is the only way to change it.
        /// </summary>
        IRuleRecord RuleRecord { get; }

        void SetRuleRecord(IRuleRecord ruleRecord);

        IDetect Detect { get; }

        bool Check(ElemWrap other);

        ResultAppendage ResultAppendage { get; }
    }
}

namespace MainUi.Detection
{
    /// <summary>
    /// All takes 0, so Primary is 1 here but 0 in KindRank, and Secondary is 2 here but 1 there.
    /// Map by name or subtract one.
    /// </summary>
    public enum KindRank_ShowInFilterManager
    {
        [Description("全部")]
        All,

        [Description("主体")]
        Primary,

        [Description("对象")]
        Secondary
    }

    /// <summary>
    /// All takes 0, so each detect type is one higher than in DetectType, for example Opening is 4
    /// here and 3 there.
    /// </summary>
    public enum DetectType_ShowInFilterManager
    {
        [Description("全部")]
        All,

        [Description("碰撞检查")]
        Collision,

        [Description("平行净距")]
        Parallel,

        [Description("交叉净距")]
        Cross,

        [Description("套管和洞口")]
        Opening
    }

    /// <summary>
    /// None takes 0, so each comparison is one higher than in NumericEvaluator: Equals is 1 here
    /// and 0 there, LessOrEqual 5 here and 4 there.
    /// </summary>
    public enum DisplayNumericEvaluator
    {
        [Description("无")]
        None,

        [Description("＝")]
        Equals,

        [Description("＞")]
        Greater,

        [Description("≥")]
        GreaterOrEqual,

        [Description("＜")]
        Less,

        [Description("≤")]
        LessOrEqual
    }
}
