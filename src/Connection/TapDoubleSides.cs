/*
 * Taps two branch curves onto one main curve inside one sub-transaction, with a separate TapTwo
 * call per branch. The returned list holds the fittings from both joins.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;
using RevitCommon;
using System.Collections.Generic;

namespace Connection
{
    public sealed class TapDoubleSides : CrossBase
    {
        public ElementId MasterId { get; private set; }
        public ElementId SlaveId1 { get; private set; }
        public ElementId SlaveId2 { get; private set; }
        public XYZ SlaveConnZ1 { get; private set; }
        public XYZ SlaveConnZ2 { get; private set; }

        /// <summary>
        /// 返回值为所有生成的管件和创建的管段
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();

            MEPCurve masterCurve = null, slaveCurve1 = null, slaveCurve2 = null;
            Connector c1, c2;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start(); // 子事务处理能否增加一个单管
                TryGetMepCurve(MasterId, out masterCurve);
                TryGetMepCurve(SlaveId1, out slaveCurve1);
                TryGetMepCurve(SlaveId2, out slaveCurve2);
                // 若条件不变，仍使用上下文的
                c1 = slaveCurve1.GetConnectorByVector(SlaveConnZ1, ConnectorType.End);
                c2 = slaveCurve2.GetConnectorByVector(SlaveConnZ2, ConnectorType.End);
                // 两个Tap
                // 原先的处理方式，先统一再判断统一，有个别情况可能导致两边支管调整尺寸
                // 导致主管接不上管件
                // 应该分别尝试，谁在范围内接谁
                var cross31 = new TapTwo(masterCurve, slaveCurve1);
                // The first branch is joined before the second, and its fittings come first in the
                // returned list. The second join runs on the main as the first join left it.
                elements.AddRange(cross31.Execute());

                var cross32 = new TapTwo(masterCurve, slaveCurve2);
                elements.AddRange(cross32.Execute());

                // No try block guards the two joins, so if either throws, this sub-transaction is
                // left without a commit.
                sub.Commit();
            }
            return elements;
        }
    }
}
