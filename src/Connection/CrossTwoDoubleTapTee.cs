/*
 * Joins two crossing MEP curves with a short connecting segment between them, fitted at each end.
 * The segment is a copy of the branch laid along the line between the two overlap points. For
 * rectangular curves crossing at right angles, its section is resized to the outer sizes of the
 * two curves. The main is then joined to the segment, and then the branch, each with a tap or a
 * 90-degree tee as GetTapOrTee decides. Exceptions are not caught here.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using RevitCommon;
using System;
using System.Collections.Generic;
using Wintellect.PowerCollections;

namespace Connection
{
    /// <summary>
    ///     十字相交 B 形式: 连续两插生成开口
    /// </summary>
    public sealed class CrossTwoDoubleTapTee : CrossBase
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

            MEPCurve masterCurve = null, slaveCurve = null, sizedSlaveCurve = null;
            TryGetMepCurve(MasterId, out masterCurve);
            TryGetMepCurve(SlaveId, out slaveCurve);
            var masterDirection = masterCurve.GetDirectionVector().Normalize();
            var slaveDirection = slaveCurve.GetDirectionVector().Normalize();

            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                // 构造二十字相交的line
                var overlap = ElementExt.GetLine(masterCurve).GetOverlapedPoints(ElementExt.GetLine(slaveCurve));
                // Line.CreateBound needs two distinct points; CrossTwo only calls this class when
                // they are more than twice SHORT_LENGTH apart.
                var line = Line.CreateBound(overlap.First, overlap.Second);
                // 支管不要求有连接偏移
                sizedSlaveCurve = slaveCurve.CopyMepCurve(line);
                var sizedSlaveDirection = sizedSlaveCurve.GetDirectionVector().Normalize();
                if (!masterCurve.IsRound() && !slaveCurve.IsRound() && masterCurve.IsCenterPerpendicularTo(slaveCurve))
                {
                    // 不能依靠这种笼统的方式调整尺寸，要先区分，支管、支管有方向度理，有方向的默认长边为方向确定边 
                    // 横向管道两侧尺寸值可能不同
                    // 结果集为外侧尺寸
                    var masterDir = masterCurve.GetSelfDirection(RevitOrient.Front);
                    var slaveDir = slaveCurve.GetSelfDirection(RevitOrient.Front);

                    // Outside sizes are read using the other curve's front direction, and the
                    // first value of each result is used.
                    var masterW = masterCurve.GetSectionSize(slaveDir, sizedSlaveDirection, SizeType.Outside).First.First;
                    var slaveH = slaveCurve.GetSectionSize(masterDir, sizedSlaveDirection, SizeType.Outside).First.First;

                    // The check of the segment against the main's front direction decides the
                    // assignment. If it returns CalDirectin.MEP, width takes the branch size and
                    // height the main size; otherwise the two are swapped.
                    if (sizedSlaveCurve.GetWidthOrHeight(masterDir) == CalDirectin.MEP)
                    {
                        sizedSlaveCurve.SetWidth(slaveH);
                        sizedSlaveCurve.SetHeight(masterW);
                    }
                    else
                    {
                        sizedSlaveCurve.SetHeight(slaveH);
                        sizedSlaveCurve.SetWidth(masterW);
                    }
                    // Regenerating here lets the fittings below see the new section size.
                    Doc.Regenerate();
                }
                IEnumerable<Element> ids;
                // 对平行主管
                if (masterCurve.GetTapOrTee() == DoubleTap.Tap)
                {
                    // 第一个Tap
                    var tp = new TapPerpendicular(masterCurve, sizedSlaveCurve);
                    ids = tp.Execute();
                }
                else
                {
                    // 加Tee三通
                    var tt = new TeeTwoConnection(masterCurve, sizedSlaveCurve, Math.PI / 2);
                    ids = tt.Execute();
                }
                // 第二次不需要计算是否过中点，只要确定管件能放得下即可
                ValidMepCurve(sizedSlaveCurve, sizedSlaveDirection, null);
                elements.AddRange(ids);
                // Regenerate before the second join so it starts from the geometry left by the
                // first.
                Doc.Regenerate();
                // 对平行支管，主要是为了确定有几个开口
                if (slaveCurve.GetTapOrTee() == DoubleTap.Tap)
                {
                    var tp = new TapPerpendicular(slaveCurve, sizedSlaveCurve);
                    ids = tp.Execute();
                }
                else
                {
                    var tt = new TeeTwoConnection(slaveCurve, sizedSlaveCurve, Math.PI / 2);
                    ids = tt.Execute();
                }
                // 第二次不需要计算是否过中点，只要确定管件能放得下即可
                ValidMepCurve(sizedSlaveCurve, sizedSlaveDirection, null);
                elements.AddRange(ids);
                Doc.Regenerate();
                sub.Commit();
                // The segment is added after the fittings of both joins, so it is the last element
                // returned.
                elements.Add(sizedSlaveCurve);
            }
            return elements;
        }
    }
}
