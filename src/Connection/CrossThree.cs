/*
 * Joins one main MEP curve to two branch curves inside one sub-transaction, trying two strategies
 * in turn. When BreakPoint is set, the main is split there and CrossFour joins the two halves and
 * both branches in a nested sub-transaction. That outcome is kept only if nothing throws and the
 * returned fittings are not tees or elbows without a cross. Otherwise, or when BreakPoint is null,
 * TapDoubleSides taps both branches onto the main in a second nested sub-transaction. The returned
 * list holds only the elements of the attempt that was committed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using Wintellect.PowerCollections;

namespace Connection
{
    public class CrossThree : CrossBase
    {
        public ElementId MasterId { get; private set; }
        public ElementId SlaveId1 { get; private set; }
        public ElementId SlaveId2 { get; private set; }
        public XYZ BreakPoint { get; private set; }

        /// <summary>
        /// 返回值为所有生成的管件和创建的管段
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();

            MEPCurve masterCurve = null, slaveCurve1 = null, slaveCurve2 = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start(); // 子事务处理能否增加一个单管
                TryGetMepCurve(MasterId, out masterCurve);
                TryGetMepCurve(SlaveId1, out slaveCurve1);
                TryGetMepCurve(SlaveId2, out slaveCurve2);
                // Directions are taken once, before any curve is split, so the checks after
                // CrossFour compare each piece against the direction its source curve had.
                var masterDirection = masterCurve.GetDirectionVector().Normalize();
                var slaveDirection1 = slaveCurve1.GetDirectionVector().Normalize();
                var slaveDirection2 = slaveCurve2.GetDirectionVector().Normalize();

                // True means the tap fallback below still has to run; only a committed four-way
                // attempt sets it to false.
                var canGivenBeCross = true;
                if (BreakPoint == null)
                {
                    canGivenBeCross = true;
                }
                else
                {
                    using (var sub2 = new SubTransaction(Doc))
                    {
                        sub2.Start(); // 子事务处理能否按给定的点打断主管

                        // Curves are looked up again by id inside each nested sub-transaction, so
                        // each attempt works on the elements as they stand in the document at that
                        // point.
                        TryGetMepCurve(MasterId, out masterCurve);
                        TryGetMepCurve(SlaveId1, out slaveCurve1);
                        TryGetMepCurve(SlaveId2, out slaveCurve2);

                        try
                        {
                            var sss = masterCurve.BreakMepCurve(BreakPoint);
                            // The halves' ids are kept so the halves can be reloaded by id before
                            // they are validated.
                            var id1 = sss.First.Id;
                            var id2 = sss.Second.Id;
                            var cross2 = new CrossFour(sss.First, sss.Second, slaveCurve1, slaveCurve2);
                            var ids = cross2.Execute();
                            var rejected = false;
                            // Part types are matched by name in this order. If any returned
                            // fitting is a cross, the attempt is validated, even if a tee is also
                            // present. A tee or elbow with no cross rejects it. A result with none
                            // of these three is committed as it is.
                            if (ids.Any(a =>
                                    a is FamilyInstance &&
                                    (a as FamilyInstance).GetMepPartType().ToString().Contains("Cross")))
                            {
                                MEPCurve mc1 = null, mc2 = null;
                                TryGetMepCurve(id1, out mc1);
                                TryGetMepCurve(id2, out mc2);
                                // 这里是判定三管相交，无须判断主干是否相交于中点
                                ValidMepCurve(mc1, masterDirection, null);
                                ValidMepCurve(mc2, masterDirection, null);
                                ValidMepCurve(slaveCurve1, slaveDirection1, null);
                                ValidMepCurve(slaveCurve2, slaveDirection2, null);
                            }
                            else if (ids.Any(a =>
                                a is FamilyInstance &&
                                (a as FamilyInstance).GetMepPartType().ToString().Contains("Tee")))
                            {
                                // 产生交叉四通件会被视为交叉二通件
                                rejected = true;
                            }
                            else if (ids.Any(a =>
                                a is FamilyInstance &&
                                (a as FamilyInstance).GetMepPartType().ToString().Contains("Elbow")))
                            {
                                // 判断支管是否相交
                                rejected = true;
                            }

                            // Example: CrossFour returns only a fitting whose part type is a tee.
                            // Rejected is true, the split and fitting are rolled back, and the tap
                            // fallback runs on the unsplit main.
                            if (rejected)
                            {
                                sub2.RollBack();
                                elements.Clear();
                                canGivenBeCross = true;
                            }
                            else
                            {
                                sub2.Commit();
                                elements.AddRange(ids);
                                canGivenBeCross = false;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from breaking, joining or validating lands here and
                            // leads to the same fallback as a rejected result.
                            sub2.RollBack();
                            elements.Clear();
                            canGivenBeCross = true;
                        }
                    }
                }
                if (canGivenBeCross) // 三支管相交，没有明确指定相交的点
                {
                    using (var sub2 = new SubTransaction(Doc))
                    {
                        sub2.Start();
                        TryGetMepCurve(MasterId, out masterCurve);
                        TryGetMepCurve(SlaveId1, out slaveCurve1);
                        TryGetMepCurve(SlaveId2, out slaveCurve2);
                        // Unlike the first attempt, this step has no try block, so an exception
                        // here leaves Execute without committing either sub-transaction.
                        var cross3 = new TapDoubleSides(masterCurve, slaveCurve1, slaveCurve2);
                        var ids = cross3.Execute();
                        sub2.Commit();
                        elements.AddRange(ids);
                        canGivenBeCross = false;
                    }
                }
                sub.Commit();
            }
            return elements;
        }
    }
}
