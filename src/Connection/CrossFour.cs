/*
 * Builds a four-way cross fitting where two main MEP curves meet two branch curves, and falls back
 * to a tee with an elbow, or to a single elbow, when the real curves do not fit the cross. Execute
 * first places the fitting on short temporary copies of the four curves, then reconnects the real
 * curves to it and checks each one against the direction it had at the start. The pattern of those
 * four checks decides whether the cross is kept or replaced by a TeeThreePerpendicular or
 * ElbowObtuse run. Each stage runs in its own SubTransaction nested in one outer SubTransaction.
 * Curves are fetched again by id before each later stage, because earlier stages can change or
 * delete them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using RevitCommon;

namespace Connection
{
    /// <summary>
    /// Execute reads all eight properties below without checking them for null, so all of them must
    /// be set before it is called.
    /// </summary>
    public sealed class CrossFour : CrossBase
    {
        #region 属性

        /// <summary>
        /// Ids of the two main curves. Execute fetches them again by id at every stage, so they
        /// must name live elements until a stage deletes one of them.
        /// </summary>
        public ElementId MasterId1 { get; private set; }
        public ElementId MasterId2 { get; private set; }
        /// <summary>
        /// Ids of the two branch curves, fetched again by id at every stage in the same way as the
        /// main ones.
        /// </summary>
        public ElementId SlaveId1 { get; private set; }
        public ElementId SlaveId2 { get; private set; }
        /// <summary>
        /// Connector vectors, one per curve in the same order as the ids. Each temporary segment
        /// runs from its start point against this vector, the temporary copy's connector is picked
        /// by it, and ReconnectCross joins the real curve with it.
        /// </summary>
        public XYZ MasterConnZ1 { get; private set; }
        public XYZ MasterConnZ2 { get; private set; }
        public XYZ SlaveConnZ1 { get; private set; }
        public XYZ SlaveConnZ2 { get; private set; }

        #endregion

        #region 方法

        #region public

        /// <summary>
        /// Returns the lining or insulation instances copied onto a kept cross, or the elements
        /// returned by the tee or elbow fallback.
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            var retDucts = new List<Element>();
            MEPCurve master1 = null, master2 = null, slave1 = null, slave2 = null;
            FamilyInstance tfitting = null;
            using (var stDoc = new SubTransaction(Doc))
            {
                stDoc.Start();
                TryGetMepCurve(MasterId1, ref master1);
                TryGetMepCurve(MasterId2, ref master2);
                TryGetMepCurve(SlaveId1, ref slave1);
                TryGetMepCurve(SlaveId2, ref slave2);
                // Directions are captured before anything is moved, so that the reconnect stage
                // can compare each curve against where it pointed originally.
                var tDir = master1.GetDirectionVector().Normalize();
                var cDir = master2.GetDirectionVector().Normalize();
                var dDir = slave1.GetDirectionVector().Normalize();
                var eDir = slave2.GetDirectionVector().Normalize();
                {
                    #region 需要考虑的情况：高度不一致，且都有管件时：

                    #region 空间关系考虑

                    // Both attempts use this point pair. The first attempt projects First onto the
                    // main lines and Second onto the branch lines; the second attempt uses First
                    // alone.
                    var result = master1.GetLine().GetOverlapedPoints(slave1.GetLine());
                    var fiCreateNew = true;
                    using (var stDoc1 = new SubTransaction(Doc))
                    {
                        stDoc1.Start();
                        // When the two centre lines are at different heights, the main points and
                        // the branch points differ, so this attempt lets the cross bridge a height
                        // offset.
                        var tPoint = result.First.UnboundProject(master1.GetLine());
                        var cPoint = result.First.UnboundProject(master2.GetLine());
                        var dPoint = result.Second.UnboundProject(slave1.GetLine());
                        var ePoint = result.Second.UnboundProject(slave2.GetLine());
                        // Worked example: with MasterConnZ1 = (1,0,0), the segment runs from
                        // tPoint to tPoint minus TEMP_LINE_LENGTH along X, so the copy lies on the
                        // side opposite its connector vector.
                        var tLine = Line.CreateBound(tPoint, tPoint - MasterConnZ1 * TEMP_LINE_LENGTH);
                        var cLine = Line.CreateBound(cPoint, cPoint - MasterConnZ2 * TEMP_LINE_LENGTH);
                        var dLine = Line.CreateBound(dPoint, dPoint - SlaveConnZ1 * TEMP_LINE_LENGTH);
                        var eLine = Line.CreateBound(ePoint, ePoint - SlaveConnZ2 * TEMP_LINE_LENGTH);
                        var tTempDuct = master1.CopyMepCurve(tLine);
                        var cTempDuct = master2.CopyMepCurve(cLine);
                        var dTempDuct = slave1.CopyMepCurve(dLine);
                        var eTempDuct = slave2.CopyMepCurve(eLine);
                        var tempDucts = new List<ElementId>
                        {
                            tTempDuct.Id,
                            cTempDuct.Id,
                            dTempDuct.Id,
                            eTempDuct.Id
                        };
                        var connT = tTempDuct.GetConnectorByVector(MasterConnZ1);
                        var connC = cTempDuct.GetConnectorByVector(MasterConnZ2);
                        var connD = dTempDuct.GetConnectorByVector(SlaveConnZ1);
                        var connE = eTempDuct.GetConnectorByVector(SlaveConnZ2);
                        try
                        {
                            // The fitting is built on the temporary copies rather than the real
                            // curves, so a failure here can be undone by rolling back this inner
                            // SubTransaction alone.
                            tfitting = Doc.Create.NewCrossFitting(connT, connC, connD, connE);
                            if (tfitting == null || !tfitting.IsValidObject) throw new Exception("容许中心线高低差的四通生成操作没有生成有效的管件");
                            // Each temporary copy is checked against the direction of its own
                            // segment after the fitting is placed; a failed check lands in the
                            // catch like a failed creation.
                            ValidMepCurve(tTempDuct, tLine.Direction);
                            ValidMepCurve(cTempDuct, cLine.Direction);
                            ValidMepCurve(dTempDuct, dLine.Direction);
                            ValidMepCurve(eTempDuct, eLine.Direction);
                            ClearTempFittings(tfitting);
                            stDoc1.Commit();
                            fiCreateNew = false;
                        }
                        catch
                        {
                            // Rolling back also removes the fitting just created, and fiCreateNew
                            // sends control to the single-point attempt below.
                            stDoc1.RollBack();
                            retDucts.Clear();
                            fiCreateNew = true;
                        }
                        finally
                        {
                            // The finally block runs after either Commit or RollBack. After a
                            // rollback the copies are no longer valid and are skipped. After a
                            // commit they are deleted in the outer SubTransaction, and the fitting
                            // stays.
                            foreach (var item in tempDucts)
                            {
                                var temp = Doc.GetElement(item);
                                if (temp != null && temp.IsValidObject) Doc.Delete(item);
                            }
                        }
                    }
                    // Second attempt: all four temporary segments start at the same point,
                    // result.First, so the fitting is placed without any height offset.
                    if (fiCreateNew)
                    {
                        using (var stDoc1 = new SubTransaction(Doc))
                        {
                            stDoc1.Start();
                            var tPoint = result.First;
                            var cPoint = result.First;
                            var dPoint = result.First;
                            var ePoint = result.First;
                            var tLine = Line.CreateBound(tPoint, tPoint - MasterConnZ1 * TEMP_LINE_LENGTH);
                            var cLine = Line.CreateBound(cPoint, cPoint - MasterConnZ2 * TEMP_LINE_LENGTH);
                            var dLine = Line.CreateBound(dPoint, dPoint - SlaveConnZ1 * TEMP_LINE_LENGTH);
                            var eLine = Line.CreateBound(ePoint, ePoint - SlaveConnZ2 * TEMP_LINE_LENGTH);
                            var tTempDuct = master1.CopyMepCurve(tLine);
                            var cTempDuct = master2.CopyMepCurve(cLine);
                            var dTempDuct = slave1.CopyMepCurve(dLine);
                            var eTempDuct = slave2.CopyMepCurve(eLine);
                            var tempDucts = new List<ElementId>
                            {
                                tTempDuct.Id,
                                cTempDuct.Id,
                                dTempDuct.Id,
                                eTempDuct.Id
                            };
                            var connT = tTempDuct.GetConnectorByVector(MasterConnZ1);
                            var connC = cTempDuct.GetConnectorByVector(MasterConnZ2);
                            var connD = dTempDuct.GetConnectorByVector(SlaveConnZ1);
                            var connE = eTempDuct.GetConnectorByVector(SlaveConnZ2);
                            // This attempt has no catch, so an exception from creation or
                            // validation leaves Execute after the finally block has deleted the
                            // temporary copies.
                            try
                            {
                                tfitting = Doc.Create.NewCrossFitting(connT, connC, connD, connE);
                                if (tfitting == null || !tfitting.IsValidObject) throw new Exception("容许中心线高低差的四通生成操作没有生成有效的管件");
                                ValidMepCurve(tTempDuct, tLine.Direction);
                                ValidMepCurve(cTempDuct, cLine.Direction);
                                ValidMepCurve(dTempDuct, dLine.Direction);
                                ValidMepCurve(eTempDuct, eLine.Direction);
                                ClearTempFittings(tfitting);
                                stDoc1.Commit();
                                fiCreateNew = false;
                            }
                            finally
                            {
                                foreach (var item in tempDucts)
                                {
                                    var temp = Doc.GetElement(item);
                                    if (temp != null && temp.IsValidObject) Doc.Delete(item);
                                }
                            }
                        }
                    }

                    #endregion

                    var tCreateWithRePosition = false;
                    var cCreateWithRePosition = false;
                    var dCreateWithRePosition = false;
                    var eCreateWithRePosition = false;
                    var createElbowOnly = false;
                    // Third stage: attaches the real curves to the fitting that was committed
                    // above, and records after each reconnect whether that curve still passes
                    // IsMepCurveValid against its original direction.
                    using (var stDoc1 = new SubTransaction(Doc))
                    {
                        stDoc1.Start();
                        TryGetMepCurve(MasterId1, ref master1);
                        TryGetMepCurve(MasterId2, ref master2);
                        TryGetMepCurve(SlaveId1, ref slave1);
                        TryGetMepCurve(SlaveId2, ref slave2);
                        // The fitting is checked here because a rolled-back first attempt can
                        // leave tfitting pointing at an object that is no longer valid.
                        if (tfitting != null && tfitting.IsValidObject)
                        {
                            ReconnectCross(tfitting, master1, MasterConnZ1);
                            tCreateWithRePosition = IsMepCurveValid(master1, tDir);
                            ReconnectCross(tfitting, master2, MasterConnZ2);
                            cCreateWithRePosition = IsMepCurveValid(master2, cDir);
                            ReconnectCross(tfitting, slave1, SlaveConnZ1);
                            dCreateWithRePosition = IsMepCurveValid(slave1, dDir);
                            ReconnectCross(tfitting, slave2, SlaveConnZ2);
                            eCreateWithRePosition = IsMepCurveValid(slave2, eDir);
                            // ^ binds tighter than &&, so this reads (t xor c) and (d and e), or
                            // (t and c) and (d xor e). It means exactly one curve of one pair
                            // fails while the other pair passes entirely, and it leads to the tee
                            // fallback.
                            if (tCreateWithRePosition ^ cCreateWithRePosition && dCreateWithRePosition & eCreateWithRePosition ||
                                tCreateWithRePosition & cCreateWithRePosition && dCreateWithRePosition ^ eCreateWithRePosition)
                            {
                                // Rollback undoes only the reconnections. The fitting was
                                // committed in an earlier SubTransaction, so it has to be deleted
                                // explicitly.
                                stDoc1.RollBack();
                                retDucts.Clear();
                                Doc.Delete(tfitting.Id);
                                fiCreateNew = true;
                            }
                            else if (tCreateWithRePosition ^ cCreateWithRePosition && dCreateWithRePosition ^ eCreateWithRePosition)
                            {
                                stDoc1.RollBack();
                                retDucts.Clear();
                                Doc.Delete(tfitting.Id);
                                fiCreateNew = true;
                                createElbowOnly = true;
                            }
                            else
                            {
                                // Any other combination, including all four passing, keeps the
                                // cross and copies insulation and lining from slave1 onto it.
                                IEnumerable<FamilyInstance> linings;
                                tfitting.CopyInsulationLining(slave1, new Element[] { master1, master2, slave1, slave2 }, out linings);
                                stDoc1.Commit();
                                retDucts.AddRange(linings);
                                fiCreateNew = false;
                            }
                        }
                    }
                    #endregion

                    #region 需要考虑的情况：高度不一致，或高度一致，有管件移动后变成其他的情况

                    // Tee fallback. It clears fiCreateNew itself, so the elbow stage below runs
                    // only when createElbowOnly was set.
                    if (fiCreateNew && !createElbowOnly)
                    {
                        using (var stDoc1 = new SubTransaction(Doc))
                        {
                            stDoc1.Start();
                            fiCreateNew = false;
                            TryGetMepCurve(MasterId1, ref master1);
                            TryGetMepCurve(MasterId2, ref master2);
                            TryGetMepCurve(SlaveId1, ref slave1);
                            TryGetMepCurve(SlaveId2, ref slave2);
                            MEPCurve reTee = null, tee = null, myElbow = null, erElbow = null;
                            // Example: t=true, c=false, d=true, e=true makes slave1 and slave2 the
                            // through pair. master1 becomes the branch and master2 is deleted. The
                            // else branch mirrors this when both main curves pass.
                            if (tCreateWithRePosition ^ cCreateWithRePosition &&
                                dCreateWithRePosition & eCreateWithRePosition)
                            {
                                reTee = slave1;
                                tee = slave2;
                                myElbow = tCreateWithRePosition ? master1 : master2;
                                erElbow = tCreateWithRePosition ? master2 : master1;
                            }
                            else
                            {
                                reTee = master1;
                                tee = master2;
                                myElbow = dCreateWithRePosition ? slave1 : slave2;
                                erElbow = dCreateWithRePosition ? slave2 : slave1;
                            }
                            // The failing curve is removed before the tee is built, so only three
                            // curves remain for TeeThreePerpendicular.
                            Doc.Delete(erElbow.Id);
                            var retList = new TeeThreePerpendicular(reTee, tee, myElbow).Execute();
                            stDoc1.Commit();
                            retDucts.AddRange(retList);
                        }
                    }

                    #region 弯头+直线（斜）

                    if (fiCreateNew)
                    {
                        using (var stDoc1 = new SubTransaction(Doc))
                        {
                            stDoc1.Start();
                            fiCreateNew = false;
                            TryGetMepCurve(MasterId1, ref master1);
                            TryGetMepCurve(MasterId2, ref master2);
                            TryGetMepCurve(SlaveId1, ref slave1);
                            TryGetMepCurve(SlaveId2, ref slave2);
                            // Keeps the passing curve of each pair. With t=true, c=false, d=false,
                            // e=true this holds master1 and slave2, and deleteList holds master2
                            // and slave1.
                            var outerList = new List<MEPCurve>
                            {
                                tCreateWithRePosition ? master1 : master2,
                                dCreateWithRePosition ? slave1 : slave2
                            };
                            var deleteList = new List<MEPCurve> { master1, master2, slave1, slave2 }
                                .Except(outerList).ToList();
                            // The three comparers fix a deterministic order for the two curves,
                            // which decides which curve ElbowObtuse receives first.
                            outerList = outerList
                                .OrderBy(x => x, MepRoughnessComparer.Outside)
                                .ThenByDescending(x => x, MepCurveSurveyDirectionComparer.Default)
                                .ThenBy(x => x, ElementIdComparer.Descend)
                                .ToList();
                            var lastElbow = outerList.Last();
                            var fistElbow = outerList.First();
                            // The elbow vectors are taken with the last curve first, the same
                            // order in which they are passed to ElbowObtuse.
                            var angelVectors = ElbowBase.GetElbowVectors(lastElbow, fistElbow);
                            var reList = new ElbowObtuse(lastElbow, fistElbow, angelVectors.First,
                                angelVectors.Second)
                                .Execute();
                            // The two unused curves are deleted only after the elbow has been
                            // built from the remaining pair.
                            Doc.Delete(deleteList.Select(x => x.Id).ToList());
                            stDoc1.Commit();
                            retDucts.AddRange(reList);
                        }
                    }

                    #endregion

                    #endregion
                }
                // Commits the outer SubTransaction, which keeps whichever inner stages committed.
                // The inner stages that rolled back leave no changes behind.
                stDoc.Commit();
            }
            // Stays empty when the cross was kept without linings, or when the third stage found
            // no valid fitting.
            return retDucts;
        }

        #endregion

        #endregion
    }
}
