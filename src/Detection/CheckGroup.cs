using System.Collections.Generic;
using Common;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// Groups the rule records that apply to one element kind, with a count of checks made.
    /// </summary>
    public class CheckGroup
    {
        /// <summary>
        /// 构件类型
        /// </summary>
        public IKind Kind { get; set; }

        /// <summary>
        /// 任务涉及的规则条目中类型与构件类型相同的规则条目
        /// </summary>
        public IRuleRecord SameKindRecord { get; set; }

        /// <summary>
        /// 与构件类型相同的规则条目列表
        /// </summary>
        public IList<IRuleRecord> Records { get; }
        = new List<IRuleRecord>();

        /// <summary>
        /// 检查次数
        /// </summary>
        public int CheckCount { get; set; }
    }
}
