/*
 * Connects a branch curve (slave) to a main curve (master) with a takeoff fitting placed on the
 * master at the slave's end. TapPerpendicular accepts only perpendicular centre lines and TapTilt
 * only non-perpendicular ones, so any pair fits exactly one of the two classes. Both run the same
 * steps inside a sub-transaction: they fetch the curves by id, pick the slave end through
 * SlaveConnZ, create the takeoff, then copy the slave's insulation and lining onto it.
 */
using System;
using System.Collections.Generic;
using NLog;
using RevitCommon;
using Autodesk.Revit.DB;


namespace MepConnection
{
    public sealed class TapPerpendicular : TapTwoBase
    {
        public TapPerpendicular(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            // The perpendicular check runs on the curves at construction and throws
            // NotSupportedException, whereas TapTilt throws InvalidOperationException, so callers
            // catching by type must handle both.
            if (!master.IsCenterPerpendicularTo(slave))
            {
                throw new NotSupportedException("垂直接头连接只支持相互垂直的管线");
            }
        }

        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve eleMaster = null;
            MEPCurve eleSlave = null;
            Connector connSlave;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                try
                {
                    TryGetMepCurve(MasterId, ref eleMaster);
                    TryGetMepCurve(SlaveId, ref eleSlave);
                    // SlaveConnZ, set by TapTwoBase, selects which end connector of the slave
                    // receives the takeoff.
                    connSlave = eleSlave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                    // NewTakeoffFitting attaches the slave connector to the master curve itself
                    // rather than to one of the master's connectors.
                    var takeoffFitting = Doc.Create.NewTakeoffFitting(connSlave, eleMaster);
                    if (takeoffFitting == null || !takeoffFitting.IsValidObject)
                    {

                    }
                    else
                    {
                        // Only the copied insulation and lining instances go into the result list;
                        // the takeoff fitting itself is not added.
                        takeoffFitting.CopyInsulationLining(eleSlave, new[] { eleMaster, eleSlave },
                            out IEnumerable<FamilyInstance> oneInsulations);
                        elements.AddRange(oneInsulations);
                    }
                    sub.Commit();
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
                {
                    // Placement failures and missing routing preferences, matched on the
                    // lowercased message, become FailedInsertMepFittingException, and the
                    // sub-transaction is then disposed without commit.
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
                {
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                catch
                {
                    throw;
                }
            }
            return elements;
        }
    }


    public sealed class TapTilt : TapTwoBase
    {
        public TapTilt(MEPCurve master, MEPCurve slave) : base(master, slave)
        {
            // Perpendicular pairs are refused here because TapPerpendicular handles them.
            if (master.IsCenterPerpendicularTo(slave))
            {
                throw new InvalidOperationException("斜接头连接的干管与支管不可以垂直");
            }
        }

        public override IEnumerable<Element> Execute()
        {
            var elements = new List<Element>();
            MEPCurve eleMaster = null;
            MEPCurve eleSlave = null;
            Connector connSlave;
            using (var sub = new SubTransaction(Doc))
            {
                sub.Start();
                try
                {
                    TryGetMepCurve(MasterId, ref eleMaster);
                    TryGetMepCurve(SlaveId, ref eleSlave);
                    // The slave direction is recorded before the takeoff so ValidMepCurve can
                    // check it right after insertion, tagged "TapTilt", before any insulation is
                    // copied.
                    var dirSlave = eleSlave.GetDirectionVector();
                    connSlave = eleSlave.GetConnectorByVector(SlaveConnZ, ConnectorType.End);
                    var takeoffFitting = Doc.Create.NewTakeoffFitting(connSlave, eleMaster);
                    ValidMepCurve(eleSlave, dirSlave, "TapTilt");
                    if (takeoffFitting == null || !takeoffFitting.IsValidObject)
                    {

                    }
                    else
                    {
                        takeoffFitting.CopyInsulationLining(eleSlave,
                            new[] { eleMaster, eleSlave },
                            out IEnumerable<FamilyInstance> oneInsulations);
                        elements.AddRange(oneInsulations);
                    }
                    sub.Commit();
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert"))
                {
                    // Same exception mapping as TapPerpendicular.
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer"))
                {
                    throw new RevitCommon.FailedInsertMepFittingException(e);
                }
                catch
                {
                    throw;
                }
            }
            return elements;
        }
    }
}
