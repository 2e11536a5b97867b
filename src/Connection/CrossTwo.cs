/*
 * Connects two MEP curves that cross each other, choosing between two layouts inside one
 * sub-transaction. When the two points from GetOverlapedPoints are more than twice SHORT_LENGTH
 * apart and the main is not a cable tray, CrossTwoDoubleTapTee is tried in a nested
 * sub-transaction. If it throws, that work is rolled back. Otherwise both curves are broken at
 * their points and CrossFour joins the four halves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;
using RevitCommon;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <summary>
    /// 十字相交分两种逻辑执行，交叉且不端点连接，加交叉一通件
    /// 类型为交叉四通插件
    /// Type.CrossFour
    /// </summary>
    public sealed class CrossTwo : CrossBase
    {
        public ElementId MasterId { get; private set; }
        public ElementId SlaveId { get; private set; }

        /// <summary>
        ///     返回值为所有生成的管件和创建的管段
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();

            // 输入为两组MEPCurve
            MEPCurve masterCurve = null, slaveCurve = null;
            TryGetMepCurve(MasterId, out masterCurve);
            TryGetMepCurve(SlaveId, out slaveCurve);
            IEnumerable<Element> ids;
            var canGivenByOne = true;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start(); // 子事务处理能否按单插生成开口

                // Later, in the fallback, result.First is the point where the main is broken and
                // result.Second the point where the branch is broken.
                var result =
                    ElementExt.GetLine(masterCurve).GetOverlapedPoints(ElementExt.GetLine(slaveCurve));
                // Example: with the points 1.5 × SHORT_LENGTH apart, the gap is not greater than 2
                // × SHORT_LENGTH, so the double-tap layout is skipped and a four-way cross is
                // built directly. Cable trays always take this path.
                if (!result.First.DistanceTo(result.Second).GreaterThan(SHORT_LENGTH*2) || masterCurve is CableTray)
                {
                    canGivenByOne = true;
                }
                else
                {
                    using (var sub2 = new SubTransaction(Doc))
                    {
                        sub2.Start(); // 子事务处理能否按单插生成开口
                        try
                        {
                            var crossTwoDT = new CrossTwoDoubleTapTee(masterCurve, slaveCurve);
                            ids = crossTwoDT.Execute();
                            sub2.Commit();
                            elements.AddRange(ids);
                            canGivenByOne = false;
                        }
                        catch
                        {
                            // The bare catch treats any exception as a failed attempt; the list is
                            // cleared so nothing from the rolled-back work is returned.
                            sub2.RollBack();
                            elements.Clear();
                            canGivenByOne = true;
                        }
                    }
                }
                if (canGivenByOne)
                {
                    using (
                        var sub2 = new SubTransaction(Doc))
                    {
                        sub2.Start();
                        // Curves are reloaded by id because the double-tap attempt may have been
                        // rolled back; no try block guards this path.
                        TryGetMepCurve(MasterId, out masterCurve);
                        TryGetMepCurve(SlaveId, out slaveCurve);
                        var pairMaster = masterCurve.BreakMepCurve(result.First);
                        var pairSlave = slaveCurve.BreakMepCurve(result.Second);
                        var cross4 = new CrossFour(pairMaster.First, pairMaster.Second, pairSlave.First,
                            pairSlave.Second);
                        ids = cross4.Execute();
                        sub2.Commit();
                        elements.AddRange(ids);
                        canGivenByOne = false;
                    }
                }
                sub.Commit();
            }
            return elements;
        }
    }
}
