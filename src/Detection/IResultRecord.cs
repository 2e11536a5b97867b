/*
 * Contract for one detection record. Each record identifies two elements by element id, unique id,
 * link-instance id and wrapped form. It carries display data: name, index, location, remark, image
 * paths and a screenshot. It also links back to its owning result and to a rule record by id.
 * IsValid and IsHostRelatedWith work on those elements, and GetDetectType reports the record's
 * detection type.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 检测结果记录，对于不同的检测类别有不同的字段
    /// </summary>
    public interface IResultRecord
    {
        #region 基础属性

        Guid UniqueId { get; }

        ElementId LinkInstanceId1 { get; }

        ElementId LinkInstanceId2 { get; }

        ElementId Id1 { get; }

        ElementId Id2 { get; }

        string LinkInstanceUniqueId1 { get; }

        string LinkInstanceUniqueId2 { get; }

        string Name { get; set; }

        int Index { get; set; }

        string UniqueId1 { get; }

        string UniqueId2 { get; }

        ElemWrap ElemWrap1 { get; }

        ElemWrap ElemWrap2 { get; }

        /// <summary>
        /// 是否有效，相关构件至少需要主体有效存在与模型中
        /// </summary>
        bool IsValid { get; }

        #endregion

        #region 公共属性

        /// <summary>
        /// 定位点
        /// </summary>
        XYZ Location { get; set; }

        #endregion

        #region 扩展属性

        /// <summary>
        /// 附注
        /// </summary>
        string Remark { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        List<string> Images { get; }

        /// <summary>
        /// 截图
        /// </summary>
        CapturedImage CapturedImage { get; set; }

        #endregion

        IResult Result { get; set; }

        Guid RuleRecordId { get; set; }

        IRuleRecord GetRuleRecord();

        DetectType GetDetectType();

        /// <summary>
        /// 是否包含指定的构件
        /// </summary>
        bool IsHostRelatedWith(ElementId id);
    }
}
