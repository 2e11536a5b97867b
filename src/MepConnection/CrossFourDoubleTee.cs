/*
 * Joins MEP curves that cross or overlap in a Revit document, choosing between tees, taps and a
 * four-way cross by the geometry of the curves. CrossFourDoubleTee and CrossTwoDoubleTapTee copy a
 * slave curve onto the overlap segment and link it to both sides with two connections. CrossThree
 * and CrossTwo first try one strategy inside a nested SubTransaction and roll it back to fall back
 * to another: TapDoubleSides for CrossThree, a break plus CrossFour for CrossTwo. Curves are
 * re-read by id through TryGetMepCurve after each nested step, because breaking or rolling back
 * can replace the objects held earlier. Every Execute opens SubTransactions on Doc, so a Revit
 * transaction must already be open.
 */
using Autodesk.Revit.DB;

using Common;
using RevitCommon;

using System;
using System.Collections.Generic;
using System.Linq;

namespace MepConnection
{
    /// <summary>
    /// 十字四通连接
    /// </summary>
    public class CrossFourDoubleTee : CrossFourConnection
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="elem1">master pipe</param>
        /// <param name="elem2">master pipe</param>
        /// <param name="elem3">slave pipe</param>
        /// <param name="elem4">slave pipe</param>
        /// <exception cref="NotSupportedException">从管1必须是圆管</exception>
        public CrossFourDoubleTee(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3, MEPCurve elem4) : base(elem1, elem2, elem3, elem4)
        {
            // The base constructor has already sorted the four curves into masters and slaves, so
            // the checks here read them back by id instead of trusting the argument order.
            MEPCurve master01 = null;
            MEPCurve slave01 = null;

            TryGetMepCurve(MasterId1, out master01);
            TryGetMepCurve(SlaveId1, out slave01);

            // Throws only when both conditions hold: a rectangular slave is accepted if it is
            // perpendicular to master01 within ANGLE_TOLERANCE, and a round slave is accepted at
            // any angle.
            if (!slave01.IsRound() && !master01.IsCenterPerpendicularTo(slave01, ANGLE_TOLERANCE))
            {
                throw new NotSupportedException("+型四管贯通连接主从管不垂直时，从管1必须是圆管");
            }
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            List<Element> retList = new List<Element>();
            MEPCurve master01 = null, master02 = null;
            TryGetMepCurve(MasterId1, out master01);
            TryGetMepCurve(MasterId2, out master02);
            MEPCurve slave01 = null, slave02 = null, mainBranch = null;
            TryGetMepCurve(SlaveId1, out slave01);
            TryGetMepCurve(SlaveId2, out slave02);

            using (SubTransaction sub = new SubTransaction(Doc))
            {
                sub.Start();
                // The two points GetOverlappedPoints returns for the master01 and slave01 center
                // lines bound the segment that becomes the bridging branch.
                var extra = master01.GetLine().GetOverlappedPoints(slave01.GetLine());
                var partnedSlave = Line.CreateBound(extra.First, extra.Second);
                // The bridging branch is a copy of slave01 laid on that segment, so one tee on
                // each pair can later attach to it.
                mainBranch = slave01.CopyMepCurve(partnedSlave);
                // The direction is captured before any connection so both ValidMepCurve calls
                // below compare against the branch as created.
                var mainBranchDir = mainBranch.GetDirectionVector().Normalize();
                // Resizing is needed only when both curves are rectangular and perpendicular;
                // otherwise the branch keeps the section it copied from slave01.
                if (!master01.IsRound() && !slave01.IsRound() &&
                    master01.IsCenterPerpendicularTo(slave01))
                {
                    var masterWidthDir = master01.GetSelfDirection(RevitOrient.Front);
                    var slaveWidthDir = slave01.GetSelfDirection(RevitOrient.Front);

                    // GetSectionSize is given the other curve's width direction, so each value is
                    // measured along the axis where it must match the branch's opening.
                    var masterWidth = master01.GetSectionSize(slaveWidthDir, mainBranchDir, SizeType.Nominal).Item1;
                    var slaveWidth = slave01.GetSectionSize(masterWidthDir, mainBranchDir, SizeType.Nominal).Item1;

                    // GetWidthOrHeight tells which side of the branch lies along master01's width
                    // direction. That decides whether the master-derived size goes to height or to
                    // width, and the slave-derived size goes to the other side.
                    var sizeS = mainBranch.GetWidthOrHeight(masterWidthDir);
                    if (sizeS == WidthOrHeight.Height)
                    {
                        mainBranch.SetWidth(slaveWidth);
                        mainBranch.SetHeight(masterWidth);
                    }
                    else
                    {
                        mainBranch.SetHeight(slaveWidth);
                        mainBranch.SetWidth(masterWidth);
                    }
                    // Regenerating here lets the tee below see the resized section rather than the
                    // one copied from slave01.
                    Doc.Regenerate();
                }

                // The master pair is the run of the first tee and the bridging branch its
                // 90-degree branch; the slave pair then does the same at the other end of the
                // branch.
                var list1 = new TeeThreeConnection(master01,
                    master02, mainBranch, Math.PI / 2d).Execute();
                // The check uses mainBranchDir, recorded before the tee was made, so it compares
                // against the branch's original direction.
                ValidMepCurve(mainBranch, mainBranchDir);
                retList.AddRange(list1);
                Doc.Regenerate();
                var list2 = new TeeThreeConnection(slave01, slave02, mainBranch, Math.PI / 2d).Execute();
                ValidMepCurve(mainBranch, mainBranchDir);
                retList.AddRange(list2);
                Doc.Regenerate();

                // The branch is added after the commit, so the result holds the fittings from both
                // tees followed by the bridging curve.
                sub.Commit();
                retList.Add(mainBranch);
            }
            return retList;
        }

    }

    /// <summary>
    /// 十字三通连接
    /// </summary>
    public class CrossThree : CrossBase
    {
        /// <summary>
        /// 主管
        /// </summary>
        public ElementId MasterId { get; private set; }

        /// <summary>
        /// 从管1
        /// </summary>
        public ElementId SlaveId1 { get; private set; }

        /// <summary>
        /// 从管2
        /// </summary>
        public ElementId SlaveId2 { get; private set; }

        /// <summary>
        /// 断点
        /// </summary>
        public XYZ BreakPoint { get; private set; }

        /// <summary>
        /// The main and the two branches are sorted out by GetCrossMaster; the main is broken
        /// only when the two branches are parallel, at the point where they meet it.
        /// </summary>
        public CrossThree(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3) : base(elem1, elem2, elem3)
        {
            // GetCrossMaster returns the main first and the two branches second and third,
            // whatever order the curves were passed in.
            var ids = GetCrossMaster(elem1, elem2, elem3);
            MasterId = ids.First;
            SlaveId1 = ids.Second;
            SlaveId2 = ids.Third;
            var elems = new[] { elem1, elem2, elem3 };
            var master = elems.First(a => a.Id == MasterId);
            var slave1 = elems.First(a => a.Id == SlaveId1);
            var slave2 = elems.First(a => a.Id == SlaveId2);
            // BreakPoint stays null when the branches are not parallel, and Execute then skips the
            // four-way attempt and goes straight to taps.
            if (slave1.IsCenterParallelTo(slave2, ANGLE_TOLERANCE))
            {
                BreakPoint = master.GetLine().GetOverlappedPoints(slave1.GetLine()).First;
            }
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            List<Element> ret = new List<Element>();

            MEPCurve master = null, branch01 = null, branch02 = null;
            using (SubTransaction sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId, out master);
                TryGetMepCurve(SlaveId1, out branch01);
                TryGetMepCurve(SlaveId2, out branch02);
                // Directions are taken before anything is broken or connected; they are the
                // reference for the ValidMepCurve checks after the trial cross.
                XYZ master01Dir = master.GetDirectionVector().Normalize();
                XYZ branch01Dir = branch01.GetDirectionVector().Normalize();
                XYZ branch02Dir = branch02.GetDirectionVector().Normalize();

                IEnumerable<Element> tempElem;
                bool shouldTry2 = true;
                // First strategy: break the main at BreakPoint and try a four-way cross, all
                // inside tempSub so it can be undone.
                if (BreakPoint != null)
                {
                    using (SubTransaction tempSub = new SubTransaction(Doc))
                    {
                        tempSub.Start();
                        // Re-read inside tempSub so this attempt starts from the curves as they
                        // are now.
                        TryGetMepCurve(MasterId, out master);
                        TryGetMepCurve(SlaveId1, out branch01);
                        TryGetMepCurve(SlaveId2, out branch02);

                        try
                        {
                            // The two pieces' ids are kept because the cross may change the
                            // pieces, and they are fetched again by id before validation.
                            var mep1 = master.BreakMepCurve(BreakPoint);
                            var master1Id = mep1.First.Id;
                            var master2Id = mep1.Second.Id;
                            var tryCross = new CrossFour(mep1.First, mep1.Second, branch01, branch02);
                            tempElem = tryCross.Execute();

                            // The attempt counts only if CrossFour produced a cross fitting. If it
                            // produced a tee or an elbow, the break is rolled back and the taps
                            // are used instead.
                            if (tempElem.Any(a =>
                            a is FamilyInstance f && f.IsMepCross()))
                            {
                                MEPCurve m1 = null;
                                MEPCurve m2 = null;

                                TryGetMepCurve(master1Id, out m1);
                                TryGetMepCurve(master2Id, out m2);

                                ValidMepCurve(m1, master01Dir);
                                ValidMepCurve(m2, master01Dir);
                                ValidMepCurve(branch01, branch01Dir);
                                ValidMepCurve(branch02, branch02Dir);

                                // If the commit does not return Committed, shouldTry2 keeps its
                                // initial true and the tap fallback still runs.
                                if (tempSub.Commit() == TransactionStatus.Committed)
                                {
                                    ret.AddRange(tempElem);
                                    shouldTry2 = false;
                                }
                            }
                            else if (tempElem.Any(a => a is FamilyInstance f && f.IsMepTee()))
                            {
                                tempSub.RollBack();
                                shouldTry2 = true;
                            }
                            else if (tempElem.Any(a => a is FamilyInstance f && f.IsMepElbow()))
                            {
                                tempSub.RollBack();
                                shouldTry2 = true;
                            }
                        }
                        catch
                        {
                            tempSub.RollBack();
                            ret.Clear();
                            shouldTry2 = true;
                        }
                    }
                }
                else
                {
                    shouldTry2 = true;
                }

                // Fallback: tap both branches into the unbroken main. The curves are fetched again
                // because the rollback above may have removed the objects held earlier.
                if (shouldTry2)
                {
                    //II 正式连接
                    using (SubTransaction sub1 = new SubTransaction(Doc))
                    {
                        sub1.Start();
                        TryGetMepCurve(MasterId, out master);
                        TryGetMepCurve(SlaveId1, out branch01);
                        TryGetMepCurve(SlaveId2, out branch02);

                        var tapArc = new TapDoubleSides(master, branch01, branch02);
                        tempElem = tapArc.Execute();
                        sub1.Commit();
                        ret.AddRange(tempElem);
                        shouldTry2 = false;
                    }
                }
                // The outer commit keeps both paths in one unit, so the caller's transaction sees
                // either the cross result or the tap result.
                sub.Commit();
            }
            return ret;
        }

    }

    /// <summary>
    /// 双管中部重叠贯通.
    /// </summary>
    public sealed class CrossTwo : CrossBase
    {
        /// <summary>
        /// 主管
        /// </summary>
        public ElementId MasterId { get; private set; }

        /// <summary>
        /// 从管
        /// </summary>
        public ElementId SlaveId { get; private set; }

        /// <summary>
        /// The first curve is the master (callers pass the rougher one first).
        /// </summary>
        public CrossTwo(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            // No sorting is done: the first argument is always treated as the master.
            MasterId = master.Id;
            SlaveId = slave.Id;
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            List<Element> retList = new List<Element>();

            MEPCurve pipe1 = null, pipe2 = null;

            TryGetMepCurve(MasterId, out pipe1);
            TryGetMepCurve(SlaveId, out pipe2);
            IEnumerable<Element> tempElem;
            bool isDoubleTap = true;
            using (SubTransaction sub = new SubTransaction(Doc))
            {
                sub.Start();

                // The overlap points are computed in the outer SubTransaction before any attempt,
                // so they stay valid for the fallback even after sub3 is rolled back.
                var extraPoint = pipe1.GetLine().GetOverlappedPoints(pipe2.GetLine());

                // The double tap is tried only when the overlap is longer than twice SHORT_LENGTH
                // and the master is not a cable tray. An overlap of exactly 2×SHORT_LENGTH or less
                // goes straight to breaking both curves.
                if (extraPoint.First.DistanceTo(extraPoint.Second).GreaterThan(SHORT_LENGTH * 2) &&
                    !(pipe1 is Autodesk.Revit.DB.Electrical.CableTray))
                //默认90度。重叠部分不能为0，不能是桥架。
                {
                    //I 先用双开口三通连接尝试
                    using (SubTransaction sub3 = new SubTransaction(Doc))
                    {
                        sub3.Start();
                        try
                        {
                            // On success, isDoubleTap is cleared and the break-and-cross path
                            // below is skipped.
                            var ret = new CrossTwoDoubleTapTee(pipe1, pipe2);
                            tempElem = ret.Execute();
                            sub3.Commit();
                            retList.AddRange(tempElem);
                            isDoubleTap = false;
                        }
                        catch
                        {
                            // On failure, everything CrossTwoDoubleTapTee created is undone and
                            // retList is emptied before the fallback runs.
                            sub3.RollBack();
                            retList.Clear();
                            isDoubleTap = true;
                        }
                    }
                }
                else
                {
                    isDoubleTap = true;
                }

                if (isDoubleTap)
                {
                    //II 打断两管后用四通连接
                    using (SubTransaction sub4 = new SubTransaction(Doc))
                    {
                        sub4.Start();
                        // Re-read after the possible rollback of sub3.
                        TryGetMepCurve(MasterId, out pipe1);
                        TryGetMepCurve(SlaveId, out pipe2);

                        // pipe1 is broken at the first overlap point and pipe2 at the second, and
                        // the four resulting pieces are joined by one four-way cross.
                        var breakP = pipe1.BreakMepCurve(extraPoint.First);
                        var breakB = pipe2.BreakMepCurve(extraPoint.Second);

                        var retry = new CrossFour(breakP.First,
                            breakP.Second, breakB.First, breakB.Second);

                        tempElem = retry.Execute();
                        sub4.Commit();
                        retList.AddRange(tempElem);
                        isDoubleTap = false;
                    }
                }
                sub.Commit();
            }
            return retList;
        }

    }

    /// <summary>
    /// 双管中部重叠贯通(双重保险：利用两个开口连接三通，旁路管弯头赋予方管长宽).
    /// </summary>
    public sealed class CrossTwoDoubleTapTee : CrossBase
    {
        /// <summary>
        /// 主管
        /// </summary>
        public ElementId MasterId { get; private set; }

        /// <summary>
        /// 从管
        /// </summary>
        public ElementId SlaveId { get; private set; }

        /// <summary>
        /// Takes the master first and the slave second. The ids are stored, and Execute reads the
        /// curves back through them.
        /// </summary>
        public CrossTwoDoubleTapTee(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            MasterId = master.Id;
            SlaveId = slave.Id;
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            List<Element> retList = new List<Element>();
            MEPCurve master = null, slave = null, mainBranch = null;

            TryGetMepCurve(MasterId, out master);
            TryGetMepCurve(SlaveId, out slave);
            
            //所有语句块都在一个Sub里面。

            var masterDir = master.GetDirectionVector().Normalize();
            var slaveDir = slave.GetDirectionVector().Normalize();
            using (SubTransaction sub = new SubTransaction(Doc))
            {
                sub.Start();
                // Same bridging step as in CrossFourDoubleTee, but with only one curve on each
                // side: the slave is copied onto the overlap segment between the two center lines.
                var extraPoint = master.GetLine().GetOverlappedPoints(slave.GetLine());
                var partnedSlave =
                    Line.CreateBound(extraPoint.First, extraPoint.Second);
                mainBranch = slave.CopyMepCurve(partnedSlave);
                var mainBranchDir = mainBranch.GetDirectionVector().Normalize();
                // The branch is resized only for two perpendicular rectangular curves. It takes
                // the master's size along the slave's width direction and the slave's size along
                // the master's width direction, on whichever branch side GetWidthOrHeight picks.
                if (!master.IsRound() && !slave.IsRound() &&
                    master.IsCenterPerpendicularTo(slave))
                {
                    var masterWidthDir = master.GetSelfDirection(RevitOrient.Front);
                    var slaveWidthDir = slave.GetSelfDirection(RevitOrient.Front);

                    var masterWidth = master.GetSectionSize(slaveWidthDir, mainBranchDir, SizeType.Nominal).Item1;
                    var slaveWidth = slave.GetSectionSize(masterWidthDir, mainBranchDir, SizeType.Nominal).Item1;

                    var sizeS = mainBranch.GetWidthOrHeight(masterWidthDir);
                    if (sizeS == WidthOrHeight.Height)
                    {
                        mainBranch.SetWidth(slaveWidth);
                        mainBranch.SetHeight(masterWidth);
                    }
                    else
                    {
                        mainBranch.SetHeight(slaveWidth);
                        mainBranch.SetWidth(masterWidth);
                    }
                    Doc.Regenerate();
                }

                //生成两个开口
                IEnumerable<Element> list1;

                // Each side uses either a perpendicular tap or a two-curve tee at 90 degrees, as
                // GetTapOrTee reports for that curve. The master and the slave are decided
                // independently.
                if (master.GetTapOrTee() == TapOrTee.Tap)
                {
                    list1 = new TapPerpendicular(master, mainBranch).Execute();
                }
                else
                {
                    list1 = new TeeTwoConnection(master, mainBranch, Math.PI / 2d).Execute();
                }
                // Compared with the direction taken when the branch was created, so the second
                // connection starts from a branch still matching it.
                ValidMepCurve(mainBranch, mainBranchDir);
                retList.AddRange(list1);
                Doc.Regenerate();

                IEnumerable<Element> list02;
                if (slave.GetTapOrTee() == TapOrTee.Tap)
                {
                    list02 = new TapPerpendicular(slave, mainBranch).Execute();
                }
                else
                {
                    list02 = new TeeTwoConnection(slave, mainBranch, Math.PI / 2d).Execute();
                }

                ValidMepCurve(mainBranch, mainBranchDir);
                retList.AddRange(list02);
                Doc.Regenerate();

                sub.Commit();
                // The bridging branch is appended last, after the fittings from both connections.
                retList.Add(mainBranch);
            }
            return retList;
        }
    }

    /// <summary>
    /// 主管两侧分别开口连接两根从管。
    /// </summary>
    public sealed class TapDoubleSides : CrossBase
    {
        /// <summary>
        /// 主管: 水平方向运行的管
        /// </summary>
        public ElementId MasterId { get; private set; }

        /// <summary>
        /// 从管1: 上方向，方管
        /// </summary>
        public ElementId SlaveId1 { get; private set; }

        /// <summary>
        /// 从管2: 下方向，方管
        /// </summary>
        public ElementId SlaveId2 { get; private set; }

        /// <summary>
        /// 从管1开三通起始位置的Z值，三通干管走方向矢量。
        /// 方管正上方时为正，负下方时为负。
        /// 干管在从管2上方是为正，反之为负
        /// </summary>
        public XYZ SlaveConnZ1 { get; private set; }

        /// <summary>
        /// 从管2开三通起始位置的Z值，三通干管走方向矢量。
        /// 方管正上方时为正，负下方时为负。
        /// 干管在从管2上方是为正，反之为负
        /// </summary>
        public XYZ SlaveConnZ2 { get; private set; }

        /// <summary>
        /// The first curve is the main; each slave connector direction points toward the main.
        /// </summary>
        public TapDoubleSides(MEPCurve master, MEPCurve slave1, MEPCurve slave2) : base(master, slave1, slave2)
        {
            MasterId = master.Id;
            SlaveId1 = slave1.Id;
            SlaveId2 = slave2.Id;
            // GetSlaveConnZ computes one vector per slave from its relation to the main. The
            // vectors are stored at construction so Execute can pick each slave's end connector
            // from them.
            SlaveConnZ1 = GetSlaveConnZ(master, slave1);
            SlaveConnZ2 = GetSlaveConnZ(master, slave2);
        }

        /// <summary>
        /// 执行连接
        /// </summary>
        public override IEnumerable<Element> Execute()
        {
            List<Element> retList = new List<Element>();
            MEPCurve master = null, slave1 = null, slave2 = null;
            Connector sconn1;
            Connector sconn2;
            using (SubTransaction sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId, out master);
                TryGetMepCurve(SlaveId1, out slave1);
                TryGetMepCurve(SlaveId2, out slave2);

                // Each slave's End connector is selected by the vector recorded for it in the
                // constructor.
                sconn1=slave1.GetConnectorByVector(SlaveConnZ1, ConnectorType.End);
                sconn2=slave2.GetConnectorByVector(SlaveConnZ2, ConnectorType.End);

                // The two slaves are tapped into the same main one after the other. The second
                // TapTwo therefore sees the main as left by the first, and the result lists
                // slave1's fittings before slave2's.
                var strat1 = new TapTwo(master, slave1);
                retList.AddRange(strat1.Execute());
                var strat2 = new TapTwo(master, slave2);
                retList.AddRange(strat2.Execute());

                sub.Commit();
            }
            return retList;
        }
    }
}
