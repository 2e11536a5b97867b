/*
 * Joins two parallel MEP curves, a master and a slave, with one of several fitting layouts.
 * ParallelBase works out the facing end directions once, at construction. From the offset between
 * the runs it also derives a climb direction and an optional side direction. The subclasses read
 * these values to build one of three layouts: a double elbow around one riser piece, a short side
 * piece plus an L joint, or a single transition fitting. ParallelTwo tries these in turn, each
 * inside its own sub-transaction that is rolled back on failure, and finally falls back to
 * combine, union or transition; every Execute looks the curves up again by stored id.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NLog;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// Holds geometry computed from the curves at construction time; Execute in the subclasses only
    /// reads these values and fetches the curves again through MasterId and SlaveId.
    /// </summary>
    public abstract class ParallelBase : ConnectionBase
    {
        public ElementId MasterId { get; }
        public ElementId SlaveId { get; }
        public XYZ MasterConnZ { get; }
        public XYZ SlaveConnZ { get; }
        public double Short1Angle { get; }
        public XYZ Short1ConnZ { get; }
        public double ClimbAngle { get; }
        public XYZ ClimbConnZ { get; }

        /// <summary>
        /// MasterConnZ and SlaveConnZ are the facing end connectors. ClimbConnZ runs from the
        /// slave end toward the master at the climb angle (90° unless both are round); it is zero
        /// when the runs are collinear. Short1ConnZ is the side part of an offset that has both a
        /// top and a side part, otherwise zero.
        /// </summary>
        protected ParallelBase(MEPCurve master, MEPCurve slave, double angle) : base(master, slave)
        {
            MasterId = master.Id;
            SlaveId = slave.Id;
            // Connector pair whose ends face each other across the gap, matched within
            // ANGLE_TOLERANCE; First belongs to master and Second to slave, and their BasisZ
            // vectors point out of each end.
            var connPair = master.GetParallelConnectorPair(slave, ANGLE_TOLERANCE);
            MasterConnZ = connPair.First.BasisZ();
            SlaveConnZ = connPair.Second.BasisZ();

            var slaveMid = slave.Midpoint();
            // Vector from the slave's midpoint to its foot on the master's unbounded line, so it
            // points from the slave run toward the master run and its length is the distance
            // between the two centre lines.
            var offset = slaveMid.UnboundProject(master.GetLine()) - slaveMid;
            Short1ConnZ = XYZ.Zero;
            ClimbConnZ = XYZ.Zero;
            // Offsets no longer than SHORT_LENGTH count as collinear and leave both directions
            // zero, which ParallelTwo reads as the transition case.
            if (offset.GetLength() > SHORT_LENGTH)
            {
                ClimbAngle = master.IsRound() && slave.IsRound() ? angle : Math.PI / 2;
                ClimbConnZ = SlaveConnZ.RotateTo(offset, ClimbAngle).Normalize();

                var top = master.GetSelfDirection(RevitOrient.Top);
                // Removes the part of the offset along the master's top direction; for example top
                // (0,0,1) and offset (0,3,2) give side (0,3,0) and a top part, offset - side, of
                // (0,0,2).
                var side = offset - top * offset.DotProduct(top);
                // A side direction is kept only when both the side part and the top part exceed
                // SHORT_LENGTH, i.e. a diagonal offset; a purely top-wise or purely sideways
                // offset leaves Short1ConnZ zero.
                if (side.GetLength() > SHORT_LENGTH && (offset - side).GetLength() > SHORT_LENGTH)
                {
                    Short1Angle = Math.PI / 2;
                    // Negated so it points from the master back toward the slave's sideways
                    // position; side (0,3,0) becomes (0,-1,0).
                    Short1ConnZ = -side.Normalize();
                }
            }
        }
    }
    /// <summary>
    /// Joins two offset parallel runs with a riser copied from the slave and an elbow at each end
    /// of that riser.
    /// </summary>
    public sealed class ParallelDoubleElbow : ParallelBase
    {
        public ParallelDoubleElbow(MEPCurve elem1, MEPCurve elem2, double angle = Math.PI / 2)
            : base(elem1, elem2, angle)
        {
            // Collinear centre lines leave no offset to climb, so construction is refused, as it
            // is when ClimbConnZ is zero.
            if (elem1.IsCenterCollinearTo(elem2))
            {
                throw new NotSupportedException("不能用双弯头对接两个中心线共线的管线");
            }
            NaiveArgumentHelperExtensions.AssertNotZeroVector(ClimbConnZ, nameof(ClimbConnZ));
        }

        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve eleMaster = null;
            MEPCurve eleSlave = null;
            MEPCurve eleZ = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId, ref eleMaster);
                TryGetMepCurve(SlaveId, ref eleSlave);
                // Directions are captured before any elbow is placed and passed to ValidMepCurve
                // after each Regenerate.
                var dirMaster = eleMaster.GetDirectionVector().Normalize();
                var dirSlave = eleSlave.GetDirectionVector().Normalize();
                // Plane spanned by the slave's axis and the climb direction, through the slave's
                // midpoint; projecting the master's end connector onto it keeps the riser in the
                // same plane as the slave.
                var plane = PlaneRevit.CreateByNormalAndOrigin(SlaveConnZ.CrossProduct(ClimbConnZ),
                    eleSlave.Midpoint());
                var origin = eleMaster.GetConnectorByVector(MasterConnZ, ConnectorType.End).Origin
                    .Project(plane);
                // The riser line starts at the projected master end and runs along ClimbConnZ; its
                // first overlap with the slave's line gives the riser's other end.
                var generateLine = Line.CreateUnbound(origin, ClimbConnZ);
                var intersection = generateLine.GetOverlappedPoints(eleSlave.GetLine()).First;

                // CopyMepCurve builds the riser from the slave between the slave-line point and
                // the projected master-side point.
                eleZ = eleSlave.CopyMepCurve(intersection, origin);
                var dirZ = eleZ.GetDirectionVector().Normalize();

                // The slave elbow is placed first, pairing the slave's outward end with the riser
                // end that faces back down the climb, hence -ClimbConnZ; Regenerate brings the
                // geometry up to date before the checks.
                var elbowSlave = new ElbowObtuse(eleSlave, eleZ, SlaveConnZ, -ClimbConnZ);
                var resultSlaveElbow = elbowSlave.Execute();
                Doc.Regenerate();
                ValidMepCurve(eleSlave, dirSlave);
                ValidMepCurve(eleZ, dirZ);
                elements.AddRange(resultSlaveElbow);

                // The master elbow then joins the riser's other end, which faces along ClimbConnZ.
                var elbowMaster = new ElbowObtuse(eleMaster, eleZ, MasterConnZ, ClimbConnZ);
                var resultMasterElbow = elbowMaster.Execute();
                Doc.Regenerate();
                ValidMepCurve(eleMaster, dirMaster);
                ValidMepCurve(eleZ, dirZ);
                elements.AddRange(resultMasterElbow);
                // The result holds the elements from both elbows followed by the riser itself.
                elements.Add(eleZ);
                sub.Commit();
            }
            return elements;
        }
    }

    /// <summary>
    /// Joins the two facing ends directly with one transition fitting and no added curve.
    /// </summary>
    public sealed class ParallelTransition : ParallelBase
    {
        public ParallelTransition(MEPCurve master, MEPCurve slave)
            : base(master, slave, Math.PI / 2)
        {
        }

        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve eleMaster = null;
            MEPCurve eleSlave = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId, ref eleMaster);
                TryGetMepCurve(SlaveId, ref eleSlave);
                var connMaster = eleMaster.GetConnectorByVector(MasterConnZ, ConnectorType.End);
                var connSlave = eleSlave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                try
                {
                    // NewTransitionFitting takes the slave connector first; insulation and lining
                    // are copied from the slave onto the fitting, and only those copies go into
                    // the result list.
                    var transition = Doc.Create.NewTransitionFitting(connSlave, connMaster);
                    if (transition == null || !transition.IsValidObject)
                    {
                    }
                    else
                    {
                        transition.CopyInsulationLining(eleSlave, new[] { eleMaster, eleSlave },
                            out IEnumerable<FamilyInstance> oneInsulations);
                        elements.AddRange(oneInsulations);
                    }
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
                {
                    // Revit failures whose lowercased message mentions a failed insert or missing
                    // routing preference are rethrown as FailedInsertMepFittingException; other
                    // exceptions pass through unchanged, and the sub-transaction is disposed
                    // without commit.
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
                {
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                sub.Commit();
            }
            return elements;
        }

    }
    /// <summary>
    /// Joins runs offset both top-wise and sideways: a short piece copied from the slave takes the
    /// side step, an elbow joins it to the master and an LConnection joins it to the slave.
    /// </summary>
    public sealed class ParallelTripleElbow : ParallelBase
    {
        public ParallelTripleElbow(MEPCurve elem1, MEPCurve elem2, double angle = Math.PI / 2)
            : base(elem1, elem2, angle)
        {
            if (elem1.IsCenterCollinearTo(elem2))
            {
                throw new NotSupportedException("不能用三弯头对接两个中心线共线的管线");
            }
            // Both directions must be non-zero, so this layout only accepts the diagonal offsets
            // described in ParallelBase.
            NaiveArgumentHelperExtensions.AssertNotZeroVector(ClimbConnZ, nameof(ClimbConnZ));
            NaiveArgumentHelperExtensions.AssertNotZeroVector(Short1ConnZ, nameof(Short1ConnZ));
        }
        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve eleMaster = null;
            MEPCurve eleSlave = null;
            MEPCurve eleShort = null;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                TryGetMepCurve(MasterId, ref eleMaster);
                TryGetMepCurve(SlaveId, ref eleSlave);
                var dirMaster = eleMaster.GetDirectionVector().Normalize();
                var dirSlave = eleSlave.GetDirectionVector().Normalize();
                // Plane through the slave's midpoint with the side direction as normal; the line
                // from the master's end along Short1ConnZ crosses it where the side step ends.
                var plane = PlaneRevit.CreateByNormalAndOrigin(Short1ConnZ,
                    eleSlave.Midpoint());
                var originMaster = eleMaster.GetConnectorByVector(MasterConnZ, ConnectorType.End).Origin;
                var intersection = plane.Intersect(Line.CreateUnbound(originMaster, Short1ConnZ));

                // The short piece spans from the master's end connector to that crossing, so it
                // starts exactly where the master ends.
                eleShort = eleSlave.CopyMepCurve(originMaster, intersection);
                var dirShort = eleShort.GetDirectionVector().Normalize();

                // The master end meets the short piece's end that faces back toward the master,
                // hence -Short1ConnZ.
                var elbowMaster = new ElbowObtuse(eleMaster, eleShort, MasterConnZ, -Short1ConnZ);
                var resultMasterElbow = elbowMaster.Execute();
                Doc.Regenerate();
                ValidMepCurve(eleMaster, dirMaster);
                ValidMepCurve(eleShort, dirShort);
                elements.AddRange(resultMasterElbow);

                // LConnection then turns from the short piece into the slave at ClimbAngle,
                // covering the remaining step along the top direction.
                var lSlave = new LConnection(eleShort, eleSlave, Short1ConnZ, SlaveConnZ, ClimbAngle);
                var resultSlaveL = lSlave.Execute();
                Doc.Regenerate();
                ValidMepCurve(eleSlave, dirSlave);
                ValidMepCurve(eleShort, dirShort);
                elements.AddRange(resultSlaveL);

                elements.Add(eleShort);
                sub.Commit();
            }
            return elements;
        }
    }

    /// <summary>
    /// Picks and runs a layout for two parallel runs, falling back from more elbows to fewer; valid
    /// stays true while a further attempt is still needed.
    /// </summary>
    public sealed class ParallelTwo : ParallelBase
    {
        public ParallelTwo(MEPCurve master, MEPCurve slave, double angle = Math.PI / 2)
            : base(master, slave, angle)
        {
        }

        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                MEPCurve eleMaster = null;
                MEPCurve eleSlave = null;
                TryGetMepCurve(MasterId, ref eleMaster);
                TryGetMepCurve(SlaveId, ref eleSlave);
                // Directions are recorded once, before any attempt, and every attempt is checked
                // against them.
                var dirMaster = eleMaster.GetDirectionVector().Normalize();
                var dirSlave = eleSlave.GetDirectionVector().Normalize();

                bool valid = true;
                // Climb only goes to the double elbow, neither goes straight to the final
                // transition block, side without climb is rejected, and both send control into the
                // triple attempt.
                if (ClimbConnZ.IsZeroLength() || Short1ConnZ.IsZeroLength())
                {
                    if (!ClimbConnZ.IsZeroLength() && Short1ConnZ.IsZeroLength())
                    {
                        //double
                        valid = true;
                    }
                    else if (ClimbConnZ.IsZeroLength() && Short1ConnZ.IsZeroLength())
                    {
                        //transition
                        valid = true;
                        goto ALL;
                    }
                    else
                    {
                        throw new NotSupportedException("平行对接条件错误");
                    }
                }
                else
                {
                    // triple 
                    using (var sub1 = new SubTransaction(Doc))
                    {
                        // Each attempt runs in its own nested sub-transaction so a failed layout
                        // can be rolled back without undoing the outer one.
                        sub1.Start();
                        TryGetMepCurve(MasterId, ref eleMaster);
                        TryGetMepCurve(SlaveId, ref eleSlave);
                        try
                        {
                            // ClimbAngle is passed on so the nested layout recomputes its geometry
                            // with the same angle from the freshly fetched curves.
                            var connect = new ParallelTripleElbow(eleMaster, eleSlave, ClimbAngle);
                            var connectElements = connect.Execute();
                            Doc.Regenerate();
                            ValidMepCurve(eleMaster, dirMaster);
                            ValidMepCurve(eleSlave, dirSlave);
                            sub1.Commit();
                            valid = false;
                            elements.AddRange(connectElements);
                            goto ALL_END;
                        }
                        catch (MepCurveException)
                        {
                            // A MepCurveException or a failed insertion rolls back the triple
                            // attempt and leaves valid true so the double elbow is tried; other
                            // exceptions propagate out of ParallelTwo.
                            sub1.RollBack();
                            valid = true;
                            goto ALL_END;
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.Contains("failed to insert"))
                        {
                            sub1.RollBack();
                            valid = true;
                            goto ALL_END;
                        }
                    }
                }
                ALL_END:
                if (valid)
                {
                    // Reached with valid true from the climb-only case or after a failed triple,
                    // and governed by the same rollback rule.
                    using (var subDouble = new SubTransaction(Doc))
                    {
                        subDouble.Start();
                        TryGetMepCurve(MasterId, ref eleMaster);
                        TryGetMepCurve(SlaveId, ref eleSlave);
                        try
                        {
                            var doubleElbow = new ParallelDoubleElbow(eleMaster, eleSlave, ClimbAngle);
                            var doubleElements = doubleElbow.Execute();
                            Doc.Regenerate();
                            ValidMepCurve(eleMaster, dirMaster);
                            ValidMepCurve(eleSlave, dirSlave);
                            subDouble.Commit();
                            valid = false;
                            elements.AddRange(doubleElements);
                            goto ALL;
                        }
                        catch (MepCurveException)
                        {
                            subDouble.RollBack();
                            valid = true;
                            goto ALL;

                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.Contains("failed to insert"))
                        {
                            subDouble.RollBack();
                            valid = true;
                            goto ALL;
                        }
                    }

                }
                // Last resort when neither elbow layout applied or succeeded: connectors that
                // CanCombine go to CombineTwo, ones that CanUnion go to UnionTwo, and any others
                // get a ParallelTransition.
                ALL:
                if (valid)
                {
                    using (var subTransition = new SubTransaction(Doc))
                    {
                        subTransition.Start();
                        TryGetMepCurve(MasterId, ref eleMaster);
                        TryGetMepCurve(SlaveId, ref eleSlave);
                        var connMaster = eleMaster.GetConnectorByVector(MasterConnZ, ConnectorType.End);
                        var connSlave = eleSlave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                        try
                        {
                            IEnumerable<Element> transitionElements;
                            if (connMaster.CanCombine(connSlave))
                            {
                                var combine = new CombineTwo(eleMaster, eleSlave);
                                transitionElements = combine.Execute();
                            }
                            else if (connMaster.CanUnion(connSlave))
                            {
                                var union = new UnionTwo(eleMaster, eleSlave);
                                transitionElements = union.Execute();
                            }
                            else
                            {

                                var transition = new ParallelTransition(eleMaster, eleSlave);
                                transitionElements = transition.Execute();
                            }
                            subTransition.Commit();
                            valid = false;
                            elements.AddRange(transitionElements);
                        }
                        catch (Exception e)
                        {
                            subTransition.Commit();
                            // Any failure here is rethrown as a plain Exception carrying the
                            // original as its inner exception.
                            throw new Exception("平行对接最终尝试直接过渡件发生异常", e);
                        }
                    }
                }
                

                // The outer sub-transaction is committed once, whichever strategy produced the
                // elements.
                sub.Commit();
            }

            return elements;

        }
    }
}
