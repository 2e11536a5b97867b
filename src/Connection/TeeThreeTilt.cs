/*
 * Builds an oblique tee between two main curves and a branch that meets them at a non-right angle.
 * It first connects the mains to a temporary branch copy laid perpendicular to master1, using
 * TeeThreePerpendicular, and then turns and moves the resulting tee onto the real branch. If that
 * step yields an elbow instead of a tee, the sub-transaction is rolled back and restarted. The
 * main that did not survive is deleted, and the remaining main and the branch are joined by an
 * LConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Wintellect.PowerCollections;
using RevitCommon;
using System.Runtime.CompilerServices;

namespace Connection
{
    public sealed class TeeThreeTilt : TeeThreeBase
    {
        #region constructors
        public TeeThreeTilt(MEPCurve master1, MEPCurve master2, MEPCurve slave)
            : base(master1, master2, slave)
        {
            MEPCurve master1MEP = GetMepCurve(MasterId1);
            MEPCurve master2MEP = GetMepCurve(MasterId2);
            MEPCurve slaveMEP = GetMepCurve(SlaveId);
            // A branch perpendicular to either main is refused here; that case is handled by the
            // perpendicular tee, not by this class.
            if (MEPCurveExt.IsCenterPerpendicularTo(master1MEP, slaveMEP) || MEPCurveExt.IsCenterPerpendicularTo(master2MEP, slaveMEP))
            {
                throw new InvalidOperationException("三管斜三通传入的干管与支管垂直");
            }
        }
        #endregion

        #region methods
        public override IEnumerable<Element> Execute()
        {
            List<Element> newModels = new List<Element>();
            MEPCurve master1MEP = null;
            MEPCurve master2MEP = null;
            MEPCurve slaveMEP = null;
            MEPCurve tempSlaveMEP = null;

            using (var subTrans = new SubTransaction(Doc))
            {
                subTrans.Start();
                TryGetMepCurve(MasterId1, out master1MEP);
                TryGetMepCurve(MasterId2, out master2MEP);
                TryGetMepCurve(SlaveId, out slaveMEP);

                Line master1Line = master1MEP.GetLine();
                Line master2Line = master2MEP.GetLine();
                Line slaveLine = slaveMEP.GetLine();

                // Directions are captured before any fitting changes the curves, and are later
                // passed to ValidMepCurve after each reconnection.
                XYZ master1Dir = master1Line.Direction;
                XYZ master2Dir = master2Line.Direction;
                XYZ slaveDir = slaveLine.Direction;

                //以垂直于干管的临时支管生成正三通
                Pair<XYZ, XYZ> overlapedPoints = LineExtensions.GetOverlapedPoints(master1Line, slaveLine);
                // Round and non-round profiles use different side-vector helpers, both aimed
                // against the branch connector direction.
                XYZ sideVector = MEPCurveExt.IsRound(master1MEP)
                    ? MEPCurveExt.GetRoundSideVector(master1MEP, -SlaveConnZ)
                    : MEPCurveExt.GetSideVector(master1MEP, -SlaveConnZ);
                // The temporary line starts at the second overlap point and runs TEMP_LINE_LENGTH
                // along the side vector, giving a branch perpendicular to master1.
                Line tempLine = Line.CreateBound(overlapedPoints.Second, overlapedPoints.Second + sideVector * TEMP_LINE_LENGTH);
                tempSlaveMEP = MepCurveExt.CopyMepCurve(slaveMEP, tempLine);

                var perpendicularTee = new TeeThreePerpendicular(master1MEP, master2MEP, tempSlaveMEP);
                IEnumerable<Element> teeResults = perpendicularTee.Execute();
                // The temporary copy is needed only to build the tee, so it is deleted right
                // after.
                Doc.Delete(tempSlaveMEP.Id);

                // Fittings are picked by whether their part type name contains "Tee" or "Elbow",
                // taking the first match of each.
                FamilyInstance tee = teeResults
                    .Where(x => x is FamilyInstance)
                    .Where(x => FamilyInstanceExt.GetMepPartType(x as FamilyInstance).ToString().Contains("Tee"))
                    .FirstOrDefault() as FamilyInstance;
                FamilyInstance elbow = teeResults
                    .Where(x => x is FamilyInstance)
                    .Where(x => FamilyInstanceExt.GetMepPartType(x as FamilyInstance).ToString().Contains("Elbow"))
                    .FirstOrDefault() as FamilyInstance;

                // This path runs only when a valid tee exists and no valid elbow does.
                if (tee != null && tee.IsValidObject && (elbow == null || !elbow.IsValidObject))
                {
                    //将三通的支管矫正到斜支管方向并重新连接
                    ConnectionBase.ClearTempFittings(tee);
                    TeeBase.RectifyTeeBranchAngle(tee, MasterConnZ1, SlaveConnZ);
                    TeeBase.RectifyTeeLocation(tee, master1MEP, slaveMEP, SlaveConnZ);
                    // After rectifying, only ends not already connected are reconnected; ends that
                    // are still attached are left as they are.
                    if (!master1MEP.GetConnectorByVector(MasterConnZ1, ConnectorType.End).IsConnected)
                    {
                        TeeBase.ReconnectTee(tee, master1MEP, MasterConnZ1);
                        ConnectionBase.ValidMepCurve(master1MEP, master1Dir, GetType().Name);
                    }
                    if (!master2MEP.GetConnectorByVector(MasterConnZ2, ConnectorType.End).IsConnected)
                    {
                        TeeBase.ReconnectTee(tee, master2MEP, MasterConnZ2);
                        ConnectionBase.ValidMepCurve(master2MEP, master2Dir, GetType().Name);
                    }
                    if (!slaveMEP.GetConnectorByVector(SlaveConnZ, ConnectorType.End).IsConnected)
                    {
                        TeeBase.ReconnectTee(tee, slaveMEP, SlaveConnZ);
                        ConnectionBase.ValidMepCurve(slaveMEP, slaveDir, GetType().Name);
                    }
                    IEnumerable<FamilyInstance> linings;
                    // Insulation and lining follow the branch curve onto the tee, and the lining
                    // instances created are returned to the caller.
                    MepElementExt.CopyInsulationLining(tee, slaveMEP, new Element[] { master1MEP, master2MEP, slaveMEP }, out linings);
                    newModels.AddRange(linings);
                }
                else if (elbow != null && elbow.IsValidObject && (tee == null || !tee.IsValidObject))
                {
                    //正三通生成了弯头，改为用弯头连接剩余的主管与支管
                    TryGetMepCurve(MasterId1, out master1MEP);
                    TryGetMepCurve(MasterId2, out master2MEP);
                    TryGetMepCurve(SlaveId, out slaveMEP);
                    MEPCurve validMaster;
                    ElementId invalidMasterId;
                    // Exactly one valid main is required; if both or neither are valid, the method
                    // throws.
                    if (master1MEP != null && master1MEP.IsValidObject && (master2MEP == null || !master2MEP.IsValidObject))
                    {
                        validMaster = master1MEP;
                        invalidMasterId = MasterId2;
                    }
                    else if (master2MEP != null && master2MEP.IsValidObject && (master1MEP == null || !master1MEP.IsValidObject))
                    {
                        validMaster = master2MEP;
                        invalidMasterId = MasterId1;
                    }
                    else
                    {
                        throw new InvalidOperationException("三管斜三通过程中的三管正三通执行完毕，生成了三通转弯头，但是两个主管图元都获取失败");
                    }

                    // Rolling back discards everything done in this sub-transaction, including the
                    // perpendicular tee. The restart then deletes the main that did not survive,
                    // leaving only the valid main and the branch for the elbow.
                    subTrans.RollBack();
                    subTrans.Start();
                    Doc.Delete(invalidMasterId);

                    // Curves are ordered by MepRoughnessComparer.Outside, then by survey direction
                    // descending, then by element id descending. The last and first entries feed
                    // the elbow vectors and the LConnection.
                    List<MEPCurve> sortedMEPs = new List<MEPCurve>() { validMaster, slaveMEP }
                        .OrderBy(x => x, MepRoughnessComparer.Outside)
                        .ThenByDescending(x => x, MepCurveSurveyDirectionComparer.Default)
                        .ThenBy<MEPCurve, Element>(x => x, ElementIdComparer.Descend)
                        .ToList();
                    Pair<XYZ, XYZ> elbowVectors = ElbowBase.GetElbowVectors(sortedMEPs.Last(), sortedMEPs.First());
                    var lConnection = new LConnection(sortedMEPs.Last(), sortedMEPs.First(), elbowVectors.First, elbowVectors.Second, Math.PI / 2);
                    newModels.AddRange(lConnection.Execute());
                }

                // If neither the tee case nor the elbow case matched, the perpendicular tee's
                // changes are committed as they are and the returned list stays empty.
                subTrans.Commit();
            }

            return newModels;
        }
        #endregion
    }
}
