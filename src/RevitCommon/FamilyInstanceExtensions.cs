/*
 * Extension helpers for Revit family instances, mainly duct and pipe fittings, that read, remove
 * and copy insulation and lining, find adjacent transitions, and look up connectors. Most helpers
 * first cast the instance's category id to BuiltInCategory and branch on duct fitting versus pipe
 * fitting, returning false or null for any other category. The create-by-reference methods call
 * the has and remove helpers before creating, so they change the document and run inside an open
 * Revit transaction. The connector lookups pass straight through to ConnectorUtils, and the tee
 * and transition helpers build on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Common;
using Common.Collections;

namespace RevitCommon
{
    using Mep;

    public static class FamilyInstanceExtensions
    {
        /// <summary>
        /// Only duct and pipe fittings can report insulation; it counts as present when the
        /// instance insulation type parameter exists and holds a value, rather than by searching
        /// for insulation elements.
        /// </summary>
        public static bool HasInsulation(FamilyInstance instance)
        {
            BuiltInCategory categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_PipeFitting:
                    var p = instance.get_Parameter(BuiltInParameter.RBS_INSTANCE_INSULATION_TYPE);
                    return p != null && p.HasValue;
                default:
                    return false;
            }
        }       
        /// <summary>
        /// Returns null, not an empty sequence, for categories other than duct or pipe fittings.
        /// The Select is lazy, so elements are looked up in the document only when the caller
        /// enumerates, and any id that is not an InsulationLiningBase yields a null item.
        /// </summary>
        public static IEnumerable<InsulationLiningBase> GetInsulations(this FamilyInstance instance)
        {
            BuiltInCategory categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_PipeFitting:
                    var insulationIds = InsulationLiningBase.GetInsulationIds(instance.Document, instance.Id);
                    return insulationIds.Select(id => instance.Document.GetElement(id) as InsulationLiningBase);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Takes only the first insulation id; the validity check covers the case where the fitting
        /// has no insulation and FirstOrDefault gives no usable id.
        /// </summary>
        public static InsulationLiningBase GetInsulation(FamilyInstance instance)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_PipeFitting:
                    var insulationIds = InsulationLiningBase.GetInsulationIds(instance.Document, instance.Id);
                    var ins_id = insulationIds.FirstOrDefault();
                    if (!ins_id.IsValid()) return null;
                    return instance.Document.GetElement(ins_id) as InsulationLiningBase;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Deletes only the first insulation element found; a fitting with no insulation, or of
        /// another category, is left untouched.
        /// </summary>
        public static void RemoveInsulation(FamilyInstance instance)
        {
            var insu = instance.GetInsulation();
            if (insu == null) return;
            instance.Document.Delete(insu.Id);
        }
        /// <summary>
        /// Copies the insulation type and thickness of the reference curve onto this fitting,
        /// replacing any insulation it already has. The reference must match the fitting kind: a
        /// duct fitting needs a Duct and a pipe fitting a Pipe, otherwise ArgumentException is
        /// thrown before anything is changed.
        /// </summary>
        public static InsulationLiningBase CreateInsulationRefer(this FamilyInstance instance, MEPCurve other)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            InsulationLiningBase otherInsu = null;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    var otherDuct = other as Duct;
                    if (otherDuct == null)
                        throw new ArgumentException("配件与参照管段类型不符。");
                    otherInsu = otherDuct.GetDuctInsulation();                                                          
                    break;
                case BuiltInCategory.OST_PipeFitting:
                    var otherPipe = other as Pipe;
                    if (otherPipe == null)
                        throw new ArgumentException("配件与参照管段类型不符。");
                    otherInsu = otherPipe.GetPipeInsulation();
                    break;
                default:
                    return null;
            }
            // Existing insulation is removed before checking the reference, so if the reference
            // pipe has no insulation the fitting ends up with none and null is returned.
            if (instance.HasInsulation())
                instance.RemoveInsulation();
            if (otherInsu == null) return null;
            // Only duct and pipe fittings reach this point, so the default branch is only taken by
            // pipe fittings.
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    return DuctInsulation.Create(instance.Document, instance.Id, otherInsu.GetTypeId(), otherInsu.Thickness);
                case BuiltInCategory.OST_PipeFitting:
                default:
                    return PipeInsulation.Create(instance.Document, instance.Id, otherInsu.GetTypeId(), otherInsu.Thickness);
            }
        }

        /// <summary>
        /// Only duct fittings can carry lining; pipe fittings and other categories always report
        /// false.
        /// </summary>
        public static bool HasLining(FamilyInstance instance)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    var liningIds = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);
                    return !liningIds.IsEmpty();
                default:
                    return false;
            }
        }        
        /// <summary>
        /// Like GetInsulations, this returns null for non-duct fittings and resolves the ids
        /// lazily, so items may be null when an id is not a DuctLining.
        /// </summary>
        public static IEnumerable<DuctLining> GetLinings(this FamilyInstance instance)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    var liningIds = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);
                    return liningIds.Select(id => instance.Document.GetElement(id) as DuctLining);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns the first lining only, or null when the fitting is not a duct fitting or the id
        /// list is empty.
        /// </summary>
        public static DuctLining GetLining(FamilyInstance instance)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    var liningIds = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);
                    var lin_id = liningIds.FirstOrDefault();
                    if (!lin_id.IsValid()) return null;
                    return instance.Document.GetElement(lin_id) as DuctLining;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Unlike RemoveInsulation, a null instance is rejected up front with
        /// ArgumentNullException.
        /// </summary>
        public static void RemoveLining(FamilyInstance instance)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            var lining = instance.GetLining();
            if (lining == null) return;
            instance.Document.Delete(lining.Id);
        }
        /// <summary>
        /// Mirrors CreateInsulationRefer for duct lining: a duct fitting takes the lining type and
        /// thickness of the reference Duct, any other category returns null, and a non-duct
        /// reference throws.
        /// </summary>
        public static DuctLining CreateLiningRefer(this FamilyInstance instance, MEPCurve other)
        {
            var categoryId = (BuiltInCategory)instance.Category.Id.IntegerValue;
            DuctLining otherLining = null;
            switch (categoryId)
            {
                case BuiltInCategory.OST_DuctFitting:
                    var otherDuct = other as Duct;
                    if (otherDuct == null)
                        throw new ArgumentException("配件与参照管段类型不符。");
                    otherLining = otherDuct.GetLining();
                    break;
                default:
                    return null;
            }
            // The old lining is deleted even when the reference duct has none, leaving the fitting
            // unlined and returning null.
            if (instance.HasLining())
                instance.RemoveLining();
            if (otherLining == null) return null;
            return DuctLining.Create(
                instance.Document,
                instance.Id,
                otherLining.GetTypeId(),
                otherLining.Thickness);
        }

        /// <summary>
        /// Walks each connected end connector and inspects the owner of the first connector joined
        /// to it. Owners that are family instances with a transition part type, including the
        /// channel and ladder cable tray transitions, are collected. A transition joined on two
        /// ends is added twice, because nothing removes duplicates.
        /// </summary>
        public static IEnumerable<Element> GetFittingTransitions(this FamilyInstance fi)
        {
            var result = new List<Element>();
            var connectors = fi.GetConnectors(ConnectorType.End)
                .Where(x => x.IsConnected);
            foreach (var connector in connectors)
            {
                var owner = connector.GetConnectedConnectors(ConnectorType.AllRefs).FirstOrDefault()?.Owner;
                if (owner is FamilyInstance)
                {
                    var partType = ((FamilyInstance)(connector.GetConnectedConnectors(ConnectorType.AllRefs).FirstOrDefault()?.Owner)).GetMepPartType();
                    switch (partType)
                    {
                        case PartType.Transition:
                        case PartType.ChannelCableTrayTransition:
                        case PartType.LadderCableTrayTransition:
                            result.Add(connector.GetConnectedConnectors(ConnectorType.AllRefs).FirstOrDefault()?.Owner);
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a local frame for the instance: when its line is not parallel to the transform's
        /// Z axis, the whole basis is rotated about Z cross line direction by the angle between
        /// them, so Z follows the line. Then the requested orientation picks an axis: Front and
        /// Back use Z, Top and Bottom use Y, Right and Left use X, negated for the second of each
        /// pair.
        /// </summary>
        [Obsolete("实现内容暂时没有通过检验，也没有完全设计好")]
        public static XYZ GetSelfDirection(this FamilyInstance fi, RevitOrient orient)
        {
            fi.AssertNotNull(nameof(fi));
            var t = fi.GetTransform();
            XYZ selfBaseZ = t.BasisZ;
            var h = fi.GetLine();
            XYZ lineDir = h?.Direction;
            XYZ lineBaseX, lineBaseY, lineBaseZ;
            //非平型
            if (h != null && !lineDir.IsParallelTo(selfBaseZ, 0.0001745329251994328))
            {
                var angleDiff = selfBaseZ.AngleTo(lineDir);
                Transform r = angleDiff.GreaterOrEqual(0) ? Transform.CreateRotation(selfBaseZ.CrossProduct(lineDir), selfBaseZ.AngleTo(lineDir))
                    : Transform.CreateRotation(selfBaseZ.CrossProduct(-lineDir), selfBaseZ.AngleTo(-lineDir));
                //三个基础标架基于y,z相对旋转
                lineBaseZ = r.OfVector(selfBaseZ);
                lineBaseY = r.OfVector(t.BasisY);
                lineBaseX = r.OfVector(t.BasisX);
            }
            else
            {
                // With no line, or a line already parallel to Z, the transform's own basis is used
                // unrotated.
                lineBaseZ = selfBaseZ;
                lineBaseY = t.BasisY;
                lineBaseX = t.BasisX;
            }
            XYZ result;
            switch (orient)
            {
                case RevitOrient.Front:
                    result = lineBaseZ;
                    break;
                case RevitOrient.Back:
                    result = -lineBaseZ;
                    break;
                case RevitOrient.Top:
                    result = lineBaseY;
                    break;
                case RevitOrient.Bottom:
                    result = -lineBaseY;
                    break;
                case RevitOrient.Right:
                    result = lineBaseX;
                    break;
                case RevitOrient.Left:
                    result = -lineBaseX;
                    break;
                default:
                    throw Common.ExceptionHelper.ArgumentOutOfRange(nameof(orient), orient.ToString());
            }
            return result;
        }

        /// <summary>
        /// Finds the branch of a tee by comparing connector Z axes with the primary connector's.
        /// Connectors whose origin coincides with the primary one are dropped first. When exactly
        /// one of the rest is parallel to the primary axis, that one is taken as the run, and the
        /// first non-parallel connector is returned as the branch. Any other count, or a non-tee,
        /// yields null.
        /// </summary>
        public static Connector GetTeeBranchConnector(this FamilyInstance fi)
        {
            fi.AssertValidElement(nameof(fi));
            if (fi.IsMepTee())
            {
                var primaryConn = fi.GetPrimaryConnector();
                #region 造轮子找到与非主连接件Z轴平行的连接件
                var allConns = fi.GetConnectors(ConnectorType.End);
                var notPrimaryConns = new List<Connector>();
                foreach (var c in allConns)
                {
                    if (!c.Origin.IsAlmostEqualTo(primaryConn.Origin))
                        notPrimaryConns.Add(c);
                }
                // For example, a tee with primary along +X, run end along −X and branch along +Y
                // gives a count of one, so the +Y connector is returned.
                if (notPrimaryConns.Count(conn => conn.BasisZ().IsParallelTo(primaryConn.BasisZ(), Constants.AngleTolerance)) == 1)
                    return notPrimaryConns.First(conn => !conn.BasisZ().IsParallelTo(primaryConn.BasisZ(), Constants.AngleTolerance));
                return null;
                #endregion
            }
            return null;
        }
        /// <summary>
        /// An instance without a symbol is reported as UndefinedPartType; otherwise the part type
        /// comes from the symbol.
        /// </summary>
        public static PartType GetMepPartType(this FamilyInstance famInstance)
        {
            if (famInstance.Symbol == null) return PartType.UndefinedPartType;
            return famInstance.Symbol.GetMepPartType();
        }
        public static Connector GetPrimaryConnector(this FamilyInstance famInstance)
        {
            return ConnectorUtils.GetPrimaryConnector(famInstance);
        }
        public static Connector GetSecondaryConnector(this FamilyInstance famInstance)
        {
            return ConnectorUtils.GetSecondaryConnector(famInstance);
        }
        public static IList<Connector> GetConnectors(this FamilyInstance famInstance, ConnectorType connType = ConnectorType.AllModes)
        {
            return ConnectorUtils.GetMepConnectors(famInstance, connType);
        }
        /// <summary>
        /// 忘记指定<paramref name="tolerance"/>容易导致求出<c>null</c>，可以用<see cref="GetConnectorCloseTo(FamilyInstance, XYZ, ConnectorType)"/>替代。
        /// </summary>
        [Obsolete("忘记指定tolerance容易导致求出null，可以用GetConnectorCloseTo替代")]
        public static Connector GetConnectorAt(this FamilyInstance famInstance, XYZ point, ConnectorType connType = ConnectorType.AllRefs, double tolerance = Constants.Epsilon)
        {
            return ConnectorUtils.GetConnectorAt(famInstance, point, connType, tolerance);
        }
        /// <summary>
        /// 获取位置离<paramref name="point"/>最近的一个连接件。
        /// </summary>
        public static Connector GetConnectorCloseTo(this FamilyInstance famInstance, XYZ point, ConnectorType connType = ConnectorType.AllRefs)
        {
            // Unlike GetConnectorAt, there is no tolerance, so a connector is found by nearness
            // instead of an exact match.
            return ConnectorUtils.GetConnectorCloseTo(famInstance, point, connType);
        }
        public static Connector GetConnectorByVector(this FamilyInstance famInstance, XYZ vector, ConnectorType connType = ConnectorType.AllRefs)
        {
            // Selects a connector by a direction vector instead of a position, using the same
            // AllRefs default as the point lookups.
            return ConnectorUtils.GetConnectorByVector(famInstance, vector, connType);
        }
    }
}
