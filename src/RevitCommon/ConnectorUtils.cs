/*
 * Static helpers for Revit MEP connectors. They find connectors on elements through their
 * ConnectorManager and filter them by a ConnectorType bit mask. They read fitting roles (primary,
 * secondary, tee branch), follow connections through AllRefs, and test geometrically whether two
 * ends can join or two curves can merge. GetMepConnectors is the common entry point that most
 * lookups, pairings and used/unused queries build on. The CanSet* probes place a throwaway
 * instance of a fitting's family type inside a SubTransaction, try an edit on the connector with
 * the same role, and roll back in a finally block, so they need a Transaction that is already
 * open. Project and GetPlane turn a connector's profile into a plane and into the span it covers
 * along a line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Common;
using NLog;
using Autodesk.Revit.Exceptions;
using InvalidOperationException = System.InvalidOperationException;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /*
     * 过去的连接件工具类有问题集中在以下几类使用错误
     * 1. 从 GetMepConnectors 方法拿到的连接件无效，我处理了一部分过去“未连接的连接件不可能”的假设
     * 2. GetAdjacent、GetConnectedConnectors、GetConnectedElements 方法的 connectorType 参数没有处理，等于没有参数
     * 
     */

    public static class ConnectorUtils
    {
        /// <summary>
        /// 判断两个连接件是否是相同的。
        /// OwnerId，CoordinateSystem，ConnectorType，ConnectorProfileType，Domain 这个属性都必须相同
        /// 注意：只考虑位置，而不考虑半径宽度什么的。
        /// </summary>
        /// <param name="conn1"></param>
        /// <param name="conn2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSameConnector(Connector conn1, Connector conn2)
        {
            // An absent or no-longer-valid connector on either side gives false instead of an
            // exception, so stale references can be passed straight in.
            if (conn1 == null || !conn1.IsValidObject || conn2 == null || !conn2.IsValidObject)
            {
                return false;
            }

            // Every test must hold: the same connector type, domain and profile shape, origins
            // equal within the default AlmostEquals tolerance, Z axes pointing the same way, and
            // one owning element. Radius, width and height are not compared, so two connectors of
            // different size at one spot on one element still count as the same.
            return
                conn1.ConnectorType == conn2.ConnectorType &&
                conn1.Domain == conn2.Domain &&
                conn1.Shape == conn2.Shape &&
                conn1.Origin.AlmostEquals(conn2.Origin) &&
                conn1.BasisZ().IsSameDirectionAs(conn2.BasisZ()) &&
                conn1.Owner.Id == conn2.Owner.Id;
        }

        #region 设置连接件不超过限度



        /// <summary>
        /// 判断可否设置指定三通件的角度信息
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanSetAngle(Connector conn)
        {
            // The connector must be valid before its owner and document are read; the probe needs
            // both to place a temporary copy of the fitting.
            conn.AssertValidConnector("conn");

            Document doc = conn.Owner.Document;
            Element el = doc.GetElement(conn.Owner.Id);

            // The connector's role is read from the real fitting: primary, secondary, or, when it
            // is neither, the tee branch. That role then picks the matching connector on the
            // temporary copy.
            bool isPrim = conn.IsPrimary();
            bool isSecn = conn.IsSecondary();

            // A SubTransaction can only start inside an already open Transaction. Everything done
            // here, including the new instance, is undone by the RollBack in finally, so the probe
            // leaves the model as it was.
            using (SubTransaction subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    // Only MEP fittings are probed; pipes, ducts and other elements answer false
                    // without anything being created.
                    if (el.IsMepFitting())
                    {
                        ElementId typeId = el.GetTypeId();
                        Element elType = doc.GetElement(typeId);
                        // A type that is not a FamilySymbol cannot be placed as a new family
                        // instance, so it gives false.
                        if (elType is FamilySymbol)
                        {
                            FamilySymbol famSymb = elType as FamilySymbol;

                            // A fresh, unconnected instance of the same family type is placed at
                            // the origin. The edit is then tried on the copy, without touching the
                            // original fitting or anything connected to it.
                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, famSymb, StructuralType.NonStructural);

                            var partType = fi.GetMepPartType();


                            // Tees are probed; a fitting that passes neither of the two shape
                            // checks gives false.
                            if (fi.IsMepTee())
                            {
                                Connector c = null;

                                if (isPrim)
                                {
                                    c = fi.GetPrimaryConnector();
                                }
                                else if (isSecn)
                                {
                                    c = fi.GetSecondaryConnector();
                                }
                                else c = fi.GetTeeBranchConnector();

                                // Tries to turn the connector 10 degrees (about 0.1745 radians)
                                // further. Success means the family lets its angle be driven. A
                                // refusal surfaces as CannotModifyConnectorException and is caught
                                // below as false.
                                c.SetAngle(c.Angle + 10.DegToRad());
                                // The return value is kept while finally rolls the sub-transaction
                                // back, so true reaches the caller only after the temporary
                                // instance is gone.
                                return true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                catch (CannotModifyConnectorException e)
                {
                    // Only the wrapped refusal from a setter counts as a negative answer; other
                    // exceptions leave the method after the rollback in finally has run.
                    return false;
                }
                finally
                {
                    subTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// 设置指定三通件连接件的角度信息，逆时针为正，单位为弧度。
        /// 仅管件的第一连接件可以设置角度。
        /// 如果无法设置，那么抛出异常 CannotModifyConnectorException。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAngle(Connector conn, double ang)
        {
            try
            {
                // Revit reports a refused angle change as its own InvalidOperationException. One
                // whose message contains the failure text is rewrapped as
                // CannotModifyConnectorException, which CanSetAngle reads as a no.
                conn.Angle = ang;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                if (e.Message.Contains("Failed to set angle."))
                {
                    throw new CannotModifyConnectorException();
                }
            }
        }
        /// <summary>
        /// 判断可否设置指定三通件的半径信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanSetDiameter(Connector conn)
        {
            // The same throwaway-instance probe as CanSetAngle, applied to the size of a round
            // connector: validate, read the role, place a copy, try the edit, roll back.
            conn.AssertValidConnector("conn");

            Document doc = conn.Owner.Document;
            Element el = doc.GetElement(conn.Owner.Id);

            bool isPrim = conn.IsPrimary();
            bool isSecn = conn.IsSecondary();

            using (SubTransaction subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    if (el.IsMepFitting())
                    {
                        ElementId typeId = el.GetTypeId();
                        Element elType = doc.GetElement(typeId);
                        if (elType is FamilySymbol)
                        {
                            FamilySymbol famSymb = elType as FamilySymbol;

                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, famSymb, StructuralType.NonStructural);

                            var partType = fi.GetMepPartType();


                            if (fi.IsMepTee())
                            {
                                Connector c = null;

                                if (isPrim)
                                {
                                    c = fi.GetPrimaryConnector();
                                }
                                else if (isSecn)
                                {
                                    c = fi.GetSecondaryConnector();
                                }
                                else c = fi.GetTeeBranchConnector();

                                // SetDiameter takes a diameter, so passing three times the radius
                                // asks for a radius 1.5 times the current one. For example, radius
                                // 0.1 gives SetDiameter(0.3) and a new radius of 0.15. Other
                                // shapes pass 0, and SetDiameter leaves non-round connectors
                                // untouched.
                                c.SetDiameter(c.Shape == ConnectorProfileType.Round ? c.Radius * 3 : 0d);
                                return true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                catch (CannotModifyConnectorException e)
                {
                    return false;
                }
                finally
                {
                    subTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// 设置指定三通件连接件的半径信息，仅当连接件是圆管类（电气除外）或者是圆电缆桥架时才有效
        /// 如果无法设置，那么抛出异常 CannotModifyConnectorException。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDiameter(Connector conn, double d)
        {
            try
            {
                // Only round connectors are written; for other shapes the call does nothing and
                // throws nothing. The argument is a diameter, halved into Radius: d = 0.5 sets
                // Radius to 0.25.
                if (conn.Shape == ConnectorProfileType.Round)
                {
                    conn.Radius = d / 2;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                // Revit's refusal is wrapped with the original as the inner exception, so the
                // CanSet probes only have to catch one exception type.
                throw new CannotModifyConnectorException(e);
            }
        }
        /// <summary>
        /// 判断可否设置指定三通件的宽度信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanSetWidth(Connector conn)
        {
            // The same throwaway-instance probe as CanSetAngle, this time trying to widen the
            // connector on the temporary copy.
            conn.AssertValidConnector("conn");

            Document doc = conn.Owner.Document;
            Element el = doc.GetElement(conn.Owner.Id);

            bool isPrim = conn.IsPrimary();
            bool isSecn = conn.IsSecondary();

            using (SubTransaction subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    if (el.IsMepFitting())
                    {
                        ElementId typeId = el.GetTypeId();
                        Element elType = doc.GetElement(typeId);
                        if (elType is FamilySymbol)
                        {
                            FamilySymbol famSymb = elType as FamilySymbol;

                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, famSymb, StructuralType.NonStructural);

                            var partType = fi.GetMepPartType();


                            if (fi.IsMepTee())
                            {
                                Connector c = null;

                                if (isPrim)
                                {
                                    c = fi.GetPrimaryConnector();
                                }
                                else if (isSecn)
                                {
                                    c = fi.GetSecondaryConnector();
                                }
                                else c = fi.GetTeeBranchConnector();

                                // Rectangular and oval connectors are asked for 1.5 times their
                                // width, so 0.4 becomes 0.6. Other shapes get 0, which SetWidth
                                // ignores for them.
                                c.SetWidth((c.Shape == ConnectorProfileType.Rectangular || c.Shape == ConnectorProfileType.Oval) ? c.Width * 1.5 : 0d);
                                return true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                catch (CannotModifyConnectorException e)
                {
                    return false;
                }
                finally
                {
                    subTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// 设置指定三通件连接件的宽度信息，仅当连接件是方管类（电气除外）或者是方电缆桥架时才有效
        /// 如果无法设置，那么抛出异常 CannotModifyConnectorException。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWidth(Connector conn, double w)
        {
            try
            {
                // Width applies only to rectangular and oval profiles; a round connector is left
                // as it is, without error.
                if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
                {
                    conn.Width = w;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                throw new CannotModifyConnectorException(e);
            }
        }
        /// <summary>
        /// 判断可否设置指定三通件的高度信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanSetHeight(Connector conn)
        {
            // The same throwaway-instance probe as CanSetAngle, this time trying to raise the
            // connector's height on the temporary copy.
            conn.AssertValidConnector("conn");

            Document doc = conn.Owner.Document;
            Element el = doc.GetElement(conn.Owner.Id);

            bool isPrim = conn.IsPrimary();
            bool isSecn = conn.IsSecondary();

            using (SubTransaction subTransaction = new SubTransaction(doc))
            {
                try
                {
                    subTransaction.Start();
                    if (el.IsMepFitting())
                    {
                        ElementId typeId = el.GetTypeId();
                        Element elType = doc.GetElement(typeId);
                        if (elType is FamilySymbol)
                        {
                            FamilySymbol famSymb = elType as FamilySymbol;

                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, famSymb, StructuralType.NonStructural);

                            var partType = fi.GetMepPartType();


                            if (fi.IsMepTee())
                            {
                                Connector c = null;

                                if (isPrim)
                                {
                                    c = fi.GetPrimaryConnector();
                                }
                                else if (isSecn)
                                {
                                    c = fi.GetSecondaryConnector();
                                }
                                else c = fi.GetTeeBranchConnector();

                                // Height grows by half for rectangular and oval profiles, so 0.2
                                // becomes 0.3; other shapes pass 0, which SetHeight ignores.
                                c.SetHeight((c.Shape == ConnectorProfileType.Rectangular || c.Shape == ConnectorProfileType.Oval) ? c.Height * 1.5 : 0d);
                                return true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
                catch (CannotModifyConnectorException e)
                {
                    return false;
                }
                finally
                {
                    subTransaction.RollBack();
                }
            }
        }

        /// <summary>
        /// 设置指定三通件连接件的高度信息，仅当连接件是方管类（电气除外）或者是方电缆桥架时才有效
        /// 如果无法设置，那么抛出异常 CannotModifyConnectorException。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHeight(Connector conn, double h)
        {
            try
            {
                // The same shape gate as SetWidth; a refusal from Revit comes back as
                // CannotModifyConnectorException carrying the original exception.
                if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
                {
                    conn.Height = h;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                throw new CannotModifyConnectorException(e);
            }
        }

        #endregion#

        #region 判断是否连接

        /// <summary>
        /// 
        /// 参考文档： http://help.autodesk.com/view/RVT/2019/CHS/?guid=GUID-1E787BC9-8E8C-4A89-BCEC-12110ACF2605
        /// 
        /// conn1 和 conn2 连接件相连需满足以下部分条件：
        /// 1 两个连接件所属的 MEP 图元的类型要相同，即 conn1.Owner.GetType() == conn2.Owner.GetType()
        /// 2 两个连接件的连接件类型要相同，
        /// 3 相对方向，即两个连接件的朝向矢量（图中的红色箭头向量）不能在一条直线上
        /// 4 相对位置，连接件在空间的位置要能连接起来
        /// 5 形状大小要相同
        /// 
        /// 
        /// Connections between Parent and Child Connectors
        /// Two connected connectors must have the same Shape.
        /// Two connected cylinder (round) connectors must have the same Radius within the Tolerance (generally 0.007 inches = 0.0017 mm).
        /// Two connected rectangular connectors must have the same Width and Height within the Tolerance.
        /// Two connected oval connectors must have the Width equal to a Height and the Height equal to a Width.
        /// Connected connectors must be parallel, that is, their BasisX, BasisY and BasisZ vectors must be parallel within the Tolerance defined as the angle (i.e. 1 degree).
        /// Connected connectors BasisZ vectors must have opposite directions (i.e. 180 degrees).
        /// Connected connectors must be located in proximity of each other, that is within the Tolerance defined as the corresponding distance (i.e. 0.007 inches = 0.0017 mm).
        /// Connected connectors directions are such that the one located downstream direct to upstream, that is, flow direction of one end conveyed to the other end = true.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanUnion(Connector conn1, Connector conn2)
        {
            // Both connectors must be valid. The checks below then form a chain in which the first
            // failed condition returns false.
            conn1.AssertValidConnector("conn1");
            conn2.AssertValidConnector("conn2");

            // Owners must be of the same runtime class, and only Duct, Pipe, CableTray and Conduit
            // owners go further. Owners of any other class fall through to the final false.
            if (conn1.Owner.GetType() == conn2.Owner.GetType())
            {
                if (conn1.Owner is Autodesk.Revit.DB.Mechanical.Duct ||
                   conn1.Owner is Autodesk.Revit.DB.Plumbing.Pipe ||
                   conn1.Owner is Autodesk.Revit.DB.Electrical.CableTray ||
                   conn1.Owner is Autodesk.Revit.DB.Electrical.Conduit)
                {
                    // Only End connectors can join here; curve, surface and logical connectors are
                    // rejected.
                    if (conn1.ConnectorType == ConnectorType.End &&
                   conn2.ConnectorType == ConnectorType.End)
                    {
                        // Facing each other means the Z axes point in opposite directions, as at
                        // the meeting ends of two straight runs.
                        if (conn1.BasisZ().IsOppositeDirection(conn2.BasisZ()))
                        {
                            // The second origin must lie on the infinite line through the first
                            // origin along its Z axis. The two ends are then collinear, though
                            // they may still be apart along that line.
                            if (Line.CreateUnbound(conn1.Origin, conn1.BasisZ()).UnboundContains(conn2.Origin))
                            {
                                // Shapes must match and be a real profile; Invalid on both sides
                                // does not count as a match.
                                if (conn1.Shape == conn2.Shape && conn1.Shape != ConnectorProfileType.Invalid)
                                {
                                    if (conn1.Shape == ConnectorProfileType.Round)
                                    {
                                        // Round profiles compare radius only, within the default
                                        // tolerance. Their X and Y axes are not checked, since a
                                        // circle looks the same when turned.
                                        return conn1.Radius.AlmostEquals(conn2.Radius);
                                    }
                                    else
                                    {
                                        // Rectangular and oval profiles may match in two ways: the
                                        // same width and height with parallel X and Y axes, or the
                                        // sizes swapped with each X parallel to the other's Y. For
                                        // example, 0.4 by 0.2 against 0.2 by 0.4 fits when one
                                        // connector's X lies along the other's Y.
                                        if (conn1.Width.AlmostEquals(conn2.Width) && conn1.Height.AlmostEquals(conn2.Height))
                                        {
                                            return
                                                conn1.BasisX().IsParallelTo(conn2.BasisX()) &&
                                                conn1.BasisY().IsParallelTo(conn2.BasisY());
                                        }
                                        else if (conn1.Width.AlmostEquals(conn2.Height) && conn1.Height.AlmostEquals(conn2.Width))
                                        {
                                            return
                                           conn1.BasisX().IsParallelTo(conn2.BasisY()) &&
                                           conn1.BasisY().IsParallelTo(conn2.BasisX());
                                        }
                                        else return false;
                                    }
                                }
                                else return false;
                            }
                            else return false;
                        }
                        else return false;
                    }
                    else return false;
                }
            }
            // Owners of different classes, or of classes outside the four curve types, end here.
            return false;
        }

        #endregion

        #region 融合管线

        /// <summary>
        /// Merging asks more than joining: the ends must pass CanUnion, both owners must share one
        /// element type, and then a per-category rule decides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanCombine(Connector conn1, Connector conn2)
        {
            conn1.AssertValidConnector("conn1");
            conn2.AssertValidConnector("conn2");

            if (CanUnion(conn1, conn2))
            {
                if (conn1.Owner.GetTypeId() == conn2.Owner.GetTypeId())
                {
                    // Two cable trays combine only when their top directions from GetSelfDirection
                    // agree, so a tray that is turned about its axis is not merged with one that
                    // is not.
                    if (conn1.Owner is Autodesk.Revit.DB.Electrical.CableTray)
                    {
                        var ct1 = (Autodesk.Revit.DB.Electrical.CableTray)conn1.Owner;
                        var ct2 = (Autodesk.Revit.DB.Electrical.CableTray)conn2.Owner;

                        var v1 = ct1.GetSelfDirection(RevitOrient.Top);
                        var v2 = ct2.GetSelfDirection(RevitOrient.Top);

                        return v1.IsSameDirectionAs(v2);


                    }
                    else if (conn1.Owner is Autodesk.Revit.DB.Electrical.Conduit)
                    {
                        // Conduits of one type combine with no further check.
                        return true;
                    }
                    else
                    {
                        // CanUnion lets only four owner classes through. With trays and conduits
                        // handled above, the remaining ducts and pipes are both MEPCurve, which
                        // this cast relies on.
                        var m1 = (Autodesk.Revit.DB.MEPCurve)conn1.Owner;
                        var m2 = (Autodesk.Revit.DB.MEPCurve)conn2.Owner;

                        // System membership decides the result. Neither in a system: combine. Only
                        // one in a system: do not combine. Both in valid systems: the system types
                        // must match. One valid and one invalid system: fail. Two invalid systems:
                        // combine.
                        if (m1.MEPSystem == null && m2.MEPSystem == null) return true;
                        if ((m1.MEPSystem == null) ^ (m2.MEPSystem == null)) return false;
                        if (m1.MEPSystem.IsValidObject && m2.MEPSystem.IsValidObject)
                        {
                            return m1.MEPSystem.GetTypeId() == m2.MEPSystem.GetTypeId();
                        }
                        else if (m1.MEPSystem.IsValidObject ^ m2.MEPSystem.IsValidObject)
                        {
                            return false;
                        }
                        else return true;
                    }
                }
                return false;
            }
            return false;
        }

        #endregion

        #region 获取已连接的连接件#

        /// <summary>
        /// 获取已连接的连接件，而这些连接件不属于同一个图元
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connectorType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetConnectedConnectors(Connector connector, ConnectorType connectorType)
        {
            // Only null is rejected here, not an invalid connector, unlike the validity assertions
            // used elsewhere.
            connector.AssertNotNull("connector");

            List<Connector> ret = new List<Connector>();
            // An unconnected connector gives an empty list, never null; GetAdjacent returns null
            // in that case.
            if (!connector.IsConnected)
            {
                return ret;
            }

            Autodesk.Revit.DB.ElementId idOwener = connector.Owner.Id;
            // AllRefs lists the connectors this one is joined to and may include connectors of the
            // same element. Those are dropped by comparing owner ids, so the result holds only
            // partners on other elements.
            foreach (Connector c in connector.AllRefs)
            {
                // HasFlag tests whether every bit of the partner's type is set in connectorType,
                // so a composite mask admits each type it contains.
                if (connectorType.HasFlag(c.ConnectorType))
                {
                    Autodesk.Revit.DB.Element e = c.Owner;
                    Autodesk.Revit.DB.ElementId id = e.Id;

                    if (id != idOwener)
                    {
                        ret.Add(c);
                    }
                }
            }
            return ret;
        }


        /// <summary>
        /// 获取与指定连接件相连接的连接件所属的图元
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connectorType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IList<Element> GetConnectedElements(Connector connector, ConnectorType connectorType)
        {
            connector.AssertNotNull("connector");

            List<Element> ret = new List<Element>();

            // An unconnected connector yields an empty list rather than null.
            if (!connector.IsConnected)
            {
                return ret;
            }

            IList<Connector> conns = connector.GetConnectedConnectors(ConnectorType.Physical);
            // Owners are taken one per partner connector with no de-duplication, so an element
            // linked through two connectors appears twice.
            return conns.Select(a => a.Owner).ToList();
        }


        #endregion

        #region 获取连接件

        /// <summary>
        /// 给出一个元素，这个元素应该是图元对象。
        /// 考虑管线，机械管道（FamilyInstance）、弯头（FamilyInstance）、阀门（FamilyInstance）、
        /// 人防（FamilyInstance）、电气（FamilyInstance）、卫生设备等等。
        /// 考虑它们能提供的连接件。
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConnectorManager GetConnectorManager(Element elem)
        {
            // Straight MEP curves carry their own ConnectorManager. Family instances reach theirs
            // through MEPModel, which may be null, and then null is returned. Any other element
            // also yields null.
            elem.AssertNotNull("elem");

            MEPCurve mepcurve = elem as MEPCurve;
            // Elements that are InsulationLiningBase are kept out of this branch even when they
            // match the MEPCurve cast.
            if (mepcurve != null && !(elem is InsulationLiningBase))
            {
                ConnectorManager connMgr = mepcurve.ConnectorManager;
                return connMgr;
            }

            FamilyInstance famInstance = elem as FamilyInstance;
            if (famInstance != null)
            {
                MEPModel mepModel = famInstance.MEPModel;
                ConnectorManager connMgr = mepModel?.ConnectorManager;
                return connMgr;
            }

            return null;
        }

        /// <summary>
        /// 给出一个元素，比如一段管线或一个管件，获取这个元素的某一类的可用连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="connectorType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetMepConnectors(this Element elem, ConnectorType connectorType)
        {
            // A null manager becomes an empty list, so callers can enumerate without a null check.
            // Each call returns a new list in the manager's enumeration order.
            elem.AssertNotNull("elem");

            ConnectorManager mgr = GetConnectorManager(elem);
            if (mgr == null) return new List<Connector>();

            // Filtering uses HasFlag on the mask: End keeps end connectors only, while a composite
            // value keeps each connector whose type bits all lie inside it.
            return mgr.Connectors.Cast<Connector>().Where(a => connectorType.HasFlag(a.ConnectorType)).ToList();
        }

        /// <summary>
        /// 获取管件上的主连接件
        /// </summary>
        /// <param name="famInstance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetPrimaryConnector(FamilyInstance famInstance)
        {
            // Scans End connectors in manager order and returns the first whose MEPConnectorInfo
            // marks it primary; null comes back when none does.
            famInstance.AssertValidElement("famInstance");

            IList<Connector> conns = GetMepConnectors(famInstance, ConnectorType.End);
            foreach (Connector c in conns)
            {
                // MEPConnectorInfo is disposable; the using block releases it on every iteration,
                // including on the early return.
                using (MEPConnectorInfo info = c.GetMEPConnectorInfo())
                {
                    if (info.IsPrimary == true)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 判断一个连接件是否为管件的第一连接件
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPrimary(Connector conn)
        {
            // Unlike GetPrimaryConnector, this asks the connector's own info and does not restrict
            // the answer to End connectors.
            conn.AssertValidConnector("conn");

            using (MEPConnectorInfo info = conn.GetMEPConnectorInfo())
            {
                return info.IsPrimary;
            }
        }

        /// <summary>
        /// 获取管件上的次连接件
        /// </summary>
        /// <param name="famInstance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetSecondaryConnector(FamilyInstance famInstance)
        {
            // Mirrors GetPrimaryConnector with the secondary flag: first End connector in manager
            // order marked secondary, or null.
            famInstance.AssertValidElement("famInstance");

            IList<Connector> conns = GetMepConnectors(famInstance, ConnectorType.End);
            foreach (Connector c in conns)
            {
                using (MEPConnectorInfo info = c.GetMEPConnectorInfo())
                {
                    if (info.IsSecondary == true)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 判断一个连接件是否为管件的第二连接件
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSecondary(Connector conn)
        {
            // Reads the connector's own MEPConnectorInfo and disposes it before returning the
            // flag.
            conn.AssertValidConnector("conn");

            using (MEPConnectorInfo info = conn.GetMEPConnectorInfo())
            {
                return info.IsSecondary;
            }
        }


        /// <summary>
        /// 给出一个元素和某一点，以及一个接受一定误差的参数，判断是否存在一个连接件在这一点或与这一点极为靠近。
        /// 如果有，则返回这个连接件，如果没有则返回 null
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="point"></param>
        /// <param name="connectorType"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorAt(Element elem, XYZ point, ConnectorType connectorType, double tolerance)
        {
            // Returns the first connector, in manager order, whose origin lies within tolerance of
            // point, or null when none does. When several lie within tolerance, the nearest is not
            // preferred over the first.
            return GetMepConnectors(elem, connectorType).FirstOrDefault(a => a.Origin.AlmostEquals(point, tolerance));
        }

        /// <summary>
        /// 给出一个元素和指定位置，找到靠近指定位置的一个连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="point"></param>
        /// <param name="connectorType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorCloseTo(Element elem, XYZ point, ConnectorType connectorType)
        {
            point.AssertNotNull("point");
            // Of several connectors at equal distance the first is taken (the sort is stable), and
            // null comes back when the element has no connectors of that type.
            return (from conn in GetMepConnectors(elem, connectorType) select conn).OrderBy(a => a.Origin.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>
        /// 给出一个元素和指定向量，找到一个最接近指定向量的连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="vector"></param>
        /// <param name="connType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorByVector(Element elem, XYZ vector, ConnectorType connType)
        {
            // A zero vector has no direction to measure angles against, so it is rejected before
            // any connector is examined.
            vector.AssertNotZeroVector("vector");

            // Connectors are ranked by the angle between their Z axis and vector, from 0 to pi.
            // With vector +X, a connector facing +X (angle 0) beats one facing -X (angle pi). An
            // element with no connectors of that type gives null.
            return (from conn in GetMepConnectors(elem, connType) select conn).OrderBy(a => a.BasisZ().AngleTo(vector)).FirstOrDefault();
        }

        #endregion

        #region 获取当前已使用或未使用的连接件

        /// <summary>
        /// 获取一个图元上的指定类型的已经使用的连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="connType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetUsedConnectors(Element elem, ConnectorType connType)
        {
            // Splits the GetMepConnectors result by IsConnected; together with GetUnusedConnectors
            // it covers every connector of the given type exactly once.
            return GetMepConnectors(elem, connType).Where(a => a.IsConnected).ToList();
        }

        /// <summary>
        /// 获取一个图元上的指定类型的尚未使用的连接件
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="connType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Connector> GetUnusedConnectors(Element elem, ConnectorType connType)
        {
            // The complement of GetUsedConnectors: connectors of the given type whose IsConnected
            // is false.
            return GetMepConnectors(elem, connType).Where(a => !a.IsConnected).ToList();
        }


        #endregion

        #region 获取属于两个构件的互相最接近的连接件

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Tuple<Connector, Connector> GetClosestConnectors(Element elem1, Element elem2)
        {
            // Every End connector of one element is tried against every End connector of the
            // other, so n by m distance checks are made.
            IList<Connector> conns1 = ConnectorUtils.GetMepConnectors(elem1, ConnectorType.End);
            IList<Connector> conns2 = ConnectorUtils.GetMepConnectors(elem2, ConnectorType.End);

            double minDist = double.MaxValue;
            Connector conn1_ClosestOne = null;
            Connector conn2_ClosestOne = null;

            foreach (var conn1 in conns1)
            {
                foreach (var conn2 in conns2)
                {
                    double d = conn1.Origin.DistanceTo(conn2.Origin);
                    // Strict less-than keeps the first pair found on an exact tie. If either
                    // element has no End connectors, both tuple items stay null.
                    if (d < minDist)
                    {
                        minDist = d;
                        conn1_ClosestOne = conn1;
                        conn2_ClosestOne = conn2;
                    }
                }
            }
            // Item1 always comes from elem1 and Item2 from elem2, whatever the distances.
            return Tuple.Create(conn1_ClosestOne, conn2_ClosestOne);
        }

        #endregion

        #region 能够计算两个平行管线之间最接近的对应连接件

        /// <summary>
        /// 给出两个管线，找到这两个管线之间距离最近的
        /// 两个相向连接件。
        /// 
        /// 此方法应该尽量少用，因为这两个连接件因为夹角不确定而距离非最近
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <param name="angleTolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Pair<Connector, Connector> GetParallelConnectorPair(MEPCurve elem1, MEPCurve elem2, double angleTolerance)
        {
            elem1.AssertRegularMep();
            elem2.AssertRegularMep();

            Line line1 = elem1.GetLine();
            Line line2 = elem2.GetLine();
            // Lines that are not parallel within angleTolerance raise NotParallelException.
            // Overlapping lines raise InvalidOperationException, since facing ends cannot be
            // chosen there.
            if (!line1.IsParallelTo(line2, angleTolerance))
            {
                throw new NotParallelException();
            }
            if (line1.IsOver(line2) || line2.IsOver(line1))
            {
                throw new InvalidOperationException("两个管线交叠，不能求出一对平行相对的连接件");
            }
            var conns1 = GetMepConnectors(elem1, ConnectorType.End);
            var conns2 = GetMepConnectors(elem2, ConnectorType.End);
            List<Pair<Connector, Connector>> passed = new List<Pair<Connector, Connector>>();
            foreach (var conn1 in conns1)
            {
                foreach (var conn2 in conns2)
                {
                    // Pairs whose Z axes are opposite within angleTolerance are candidates. For
                    // two collinear pipes along X, from 0 to 10 and from 12 to 20, the ends at 10
                    // and 12 face each other at distance 2, and so do the ends at 0 and 20 at
                    // distance 20.
                    if (conn1.BasisZ().IsOppositeDirection(conn2.BasisZ(), angleTolerance))
                    {
                        passed.Add(new Pair<Connector, Connector>(conn1, conn2));
                    }
                }
            }
            // No facing pair at all is reported as an exception, not as null.
            if (!passed.Any())
            {
                throw new InvalidOperationException("Connot find face-to-face connector pair.");
            }

            // Distances within tolerance compare equal, and List.Sort is not stable, so near-ties
            // may come out in either order. In the example above, the pair at distance 2 sorts
            // first.
            passed.Sort((a, b) =>
            {
                double l1 = a.First.Origin.DistanceTo(a.Second.Origin);
                double l2 = b.First.Origin.DistanceTo(b.Second.Origin);
                if (l1.AlmostEquals(l2))
                {
                    return 0;
                }
                else if (l1.LessThan(l2))
                {
                    return -1;
                }
                else
                {
                    return 1;
                }

            });

            // The closest facing pair is returned with the connector of elem1 first and that of
            // elem2 second.
            return passed.First();
        }

        #endregion

        #region 获取连接件属性的扩展方法

        /// <summary>
        /// 获取连接件的 Z 轴方向向量
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ BasisZ(Connector c)
        {
            // The connector's Z axis. CanUnion and GetParallelConnectorPair rely on facing ends
            // having opposite Z axes.
            return c.CoordinateSystem.BasisZ;
        }

        /// <summary>
        /// 获取连接件的 X 轴方向向量
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ BasisX(Connector c)
        {
            // X and Y span the profile plane. CanUnion matches rectangular sizes against them, and
            // GetPlane builds its plane from them.
            return c.CoordinateSystem.BasisX;
        }

        /// <summary>
        /// 获取连接件的 Y 轴方向向量
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ BasisY(Connector c)
        {
            // Together with BasisX, this axis fixes the orientation of rectangular and oval
            // profiles, which Project uses to place corners.
            return c.CoordinateSystem.BasisY;
        }



        #endregion#

        #region 获取三通件的第三个支路连接件

        /// <summary>
        /// 获取三通管件的第三个支路连接件，可能为空
        /// </summary>
        /// <param name="tee"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Connector GetTee3rdConnector(FamilyInstance tee)
        {
            tee.AssertValidElement("tee");

            // The null-safe chain guards against a family without an MEPModel or connector
            // manager; in that case null is returned.
            if (tee?.MEPModel?.ConnectorManager?.Connectors != null)
            {
                List<Connector> sixth = new List<Connector>();
                foreach (Connector conn in tee.MEPModel.ConnectorManager.Connectors)
                {
                    if (conn.ConnectorType == ConnectorType.End)
                    {
                        using (var info = conn.GetMEPConnectorInfo())
                        {
                            // The branch is the End connector flagged neither primary nor
                            // secondary.
                            if (info.IsPrimary == false && info.IsSecondary == false)
                            {
                                sixth.Add(conn);
                            }
                        }
                    }
                }
                // More than one such connector is treated as an error instead of guessing; none
                // gives null.
                if (sixth.Count > 1) throw new Exception("三通管件存在不止一个支路连接件");

                return sixth.FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// 给出一个连接件和一条直线，由连接件形成一个圆形平面或矩形形状的平面，计算出由这个连接件投影到这条直线的投影长度
        /// 返回的点，第一个是投影到直线上较小值点，第二个点是较大值点
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> Project(Connector conn, Line l)
        {
            conn.AssertValidConnector("conn");
            l.AssertNotNull("l");

            // The extreme points of the profile along the line's direction are found in the
            // profile plane and then dropped onto the line, giving the stretch of the line the
            // profile covers.
            Plane plane = GetPlane(conn);

            // The line direction is projected into the profile plane, so dir is the in-plane
            // direction along which the profile's extent is measured.
            Line ll = Line.CreateUnbound(conn.Origin, l.Direction.VectorProject(plane));
            XYZ dir = ll.Direction;


            XYZ p1 = null, p2 = null;

            if (conn.Shape == ConnectorProfileType.Round)
            {
                // A circle reaches furthest along dir at the origin plus and minus the radius
                // times dir.
                p1 = conn.Origin + dir * conn.Radius;
                p2 = conn.Origin - dir * conn.Radius;
            }
            else if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
            {
                XYZ basisX = conn.CoordinateSystem.BasisX;
                XYZ basisY = conn.CoordinateSystem.BasisY;

                if (conn.Shape == ConnectorProfileType.Rectangular)
                {
                    var passed = new List<XYZ>();
                    // For a rectangle, the extremes along any direction are corners. All four are
                    // built and sorted along dir, and the first and last are the two ends.
                    passed.Add(conn.Origin - basisX * conn.Width / 2 - basisY * conn.Height / 2);
                    passed.Add(conn.Origin - basisX * conn.Width / 2 + basisY * conn.Height / 2);
                    passed.Add(conn.Origin + basisX * conn.Width / 2 - basisY * conn.Height / 2);
                    passed.Add(conn.Origin + basisX * conn.Width / 2 + basisY * conn.Height / 2);

                    passed.Sort(PointDirectionComparer.Create(dir));

                    p1 = passed.First();
                    p2 = passed.Last();
                }
                else if (conn.Shape == ConnectorProfileType.Oval)
                {
                    double w, h;
                    XYZ dirToWH = null;
                    // If the height is larger, the long axis is BasisY and the roles swap, so w
                    // always holds the larger size and h the smaller.
                    if (conn.Width.LessThan(conn.Height))
                    {
                        w = conn.Height;
                        h = conn.Width;
                        dirToWH = basisY;
                    }
                    else
                    {
                        w = conn.Width;
                        h = conn.Height;
                        dirToWH = basisX;
                    }
                    // The oval is treated as a stadium. Width 0.3 and height 0.1 give r = 0.05,
                    // extralen = 0.2, and arc centres 0.1 either side of the origin along BasisX.
                    // Equal sides give extralen 0, and both centres meet at the origin like a
                    // circle.
                    double r = h / 2;
                    double extralen = w - h;
                    XYZ extraPoint1 = conn.Origin + dirToWH * extralen / 2;
                    XYZ extraPoint2 = conn.Origin - dirToWH * extralen / 2;

                    var passed = new List<XYZ>();
                    // Each arc centre is offset by r both ways along dir. The stadium's extremes
                    // in that direction are among these four points, so sorting along dir picks
                    // them out.
                    passed.Add(extraPoint1 + dir * r);
                    passed.Add(extraPoint1 - dir * r);
                    passed.Add(extraPoint2 - dir * r);
                    passed.Add(extraPoint2 + dir * r);


                    passed.Sort(PointDirectionComparer.Create(dir));

                    p1 = passed.First();
                    p2 = passed.Last();
                }
            }
            else
            {
                // Invalid and any other shapes have no profile to project, so a plain exception
                // naming the shape is thrown.
                throw new Exception("连接件的形状错误：" + conn.Shape.ToString());
            }

            // Both extremes go through UnboundProject onto l. Their order follows the sort along
            // dir, not the order along l.
            return new Pair<XYZ, XYZ>(p1.UnboundProject(l), p2.UnboundProject(l));
        }

        /// <summary>
        /// 如果连接件的形状大小类型是圆形或矩形或椭圆，则由这个连接件的 Origin BasisX BasisY 虚拟出一个平面
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Plane GetPlane(Connector conn)
        {
            conn.AssertValidConnector("conn");
            // A plane through the connector origin spanned by its X and Y axes, so its normal is
            // perpendicular to both and lies along the connector's facing axis.
            Plane plane = PlaneRevit.CreateByOriginAndBasis(conn.Origin, conn.CoordinateSystem.BasisX, conn.CoordinateSystem.BasisY);

            return plane;
        }


        /// <summary>
        /// 判断一个连接件是否为实际物理存在的连接件
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPhysical(Connector connector)
        {
            connector.AssertNotNull("connector");

            // True when the connector's type bits all lie within the Physical mask, so each single
            // type that Physical includes passes.
            return ConnectorType.Physical.HasFlag(connector.ConnectorType);
        }

        /// <summary>
        /// 判断一个连接件是否为末端连接件
        /// 只有端面的可以用来与其它管线相连的连接件，才是实际物理存在的连接件。
        /// 虽然管线本身是物理元素，但它本身是不能连接的，能连接的只有它的两个端面上的连接件
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEnd(Connector connector)
        {
            connector.AssertNotNull("connector");

            // An exact comparison, so a connector whose type carries other flags besides End does
            // not count.
            return ConnectorType.End == connector.ConnectorType;
        }

        /// <summary>
        /// 判断一个连接件是否为曲面连接件类型
        /// 虽然可以和管线等类型相连，但是不存在物理管线的形状，所以肯定是由某个族包围而成的曲面。
        /// 此时，不可以使用这连接件的截面形状信息，而应该去使用它所附属的元素的截面形状信息。
        /// 因此，结合IsEnd方法，判断实际起作用的连接件类型，应该先 if(IsEnd) ... else if(IsCurvature)
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCurveOrSurface(Connector connector)
        {
            connector.AssertNotNull("connector");

            // Exact matches only; a type value that combines these flags with others will not
            // match either test.
            return ConnectorType.Curve == connector.ConnectorType || ConnectorType.MasterSurface == connector.ConnectorType;
        }



        /// <summary>
        /// 判断一个连接件是否为逻辑类型连接件
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLogical(Connector connector)
        {
            connector.AssertNotNull("connector");

            // Exact comparison against Logical, with no mask semantics.
            return ConnectorType.Logical == connector.ConnectorType;
        }


        /// <summary>
        /// 假设这是一个连接件，那么这个连接件可能会和其它图元上的连接件连接。
        /// 这里返回的是所有与本连接件连接的所有其它连接件（可能来自不同图元）的所属图元。
        /// 如果连接件本身未连接，那么返回 null。
        /// 注意：本连接件所属的构件可能返回到这个集合里面去
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="connectorType"></param>
        /// <returns>返回 Item1 是与本连接件相连的连接件的所属构件，
        /// Item2 是与本连接件本身形成连接的连接件，即可理解为参考自身的连接件</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Tuple<Element, Connector>> GetAdjacent(Connector connector, ConnectorType connectorType =
            ConnectorType.Physical) //两个物理连接件的类型都为末端。而逻辑和自由度类型的连接件的 AllRefs 属性似乎没有意义
        {
            connector.AssertNotNull("connector");

            // Returns null, not an empty list, for an unconnected connector. Unlike
            // GetConnectedConnectors, partners on the connector's own element are kept.
            if (!connector.IsConnected) return null;
            List<Tuple<Element, Connector>> retList = new List<Tuple<Element, Connector>>();
            foreach (Connector mayBeADjacentConn in connector.AllRefs)
            {
                // With the default Physical mask, each partner whose type bits all fall inside
                // Physical is kept, paired with its owner.
                if (connectorType.HasFlag(mayBeADjacentConn.ConnectorType))
                {
                    retList.Add(Tuple.Create(mayBeADjacentConn.Owner, mayBeADjacentConn));
                }
            }
            return retList;
        }

        /// <summary>
        /// 给出一个连接件，推断它应该是属于哪一类域的连接件
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NorneRixDomain GetNaiveDomain(Connector conn)
        {
            conn.AssertValidConnector("conn");
            Domain dom = conn.Domain;
            // HVAC, piping and electrical domains map straight across. The shared cable tray and
            // conduit domain needs the owner, and failing that its first physical neighbour, to
            // tell the two apart.
            switch (dom)
            {
                case Domain.DomainHvac:
                    return NorneRixDomain.Mechanical;
                case Domain.DomainPiping:
                    return NorneRixDomain.Plumbing;
                case Domain.DomainElectrical:
                    return NorneRixDomain.Electrical;
                case Domain.DomainCableTrayConduit:
                    // Cable tray and conduit share this domain, so the connector alone cannot say
                    // which it belongs to.
                    Element el = conn.Owner;
                    if (el != null && el.IsValidObject)
                    {
                        if (el.IsOfCableTray())
                        {
                            return NorneRixDomain.CableTray;
                        }
                        else if (el.IsOfConduit())
                        {
                            return NorneRixDomain.Conduit;
                        }
                        else // 当桥架没有族类型的时候，查找与自己相连的桥架或线管来判断自己有没有资格访问其结构特有的连接件
                        {
                            if (conn.IsConnected)
                            {
                                // Only the first connected element is checked. If it is neither
                                // tray nor conduit, the answer is Undefined with a diagnostic
                                // message, and the other neighbours are not tried.
                                var elConnedTo = conn.GetConnectedElements(ConnectorType.Physical).FirstOrDefault();
                                if (elConnedTo != null && elConnedTo.IsValidObject)
                                {
                                    if (elConnedTo.IsOfCableTray())
                                    {
                                        return NorneRixDomain.CableTray;
                                    }
                                    else if (elConnedTo.IsOfConduit())
                                    {
                                        return NorneRixDomain.Conduit;
                                    }
                                    else
                                    {
                                        DiagnosticUtils.Diagnostic("DomainCableTrayConduit 连接件的 Owner 图元不能判断桥架或线管，并且这个连接件相连的另一端的图元也不能判断。");
                                        return NorneRixDomain.Undefined;
                                    }

                                }
                                else
                                {
                                    DiagnosticUtils.Diagnostic("DomainCableTrayConduit 连接件的 Owner 图元不能判断桥架或线管，连接件虽然已连接，但是另一端的图元为空或无效。");
                                    return NorneRixDomain.Undefined;
                                }
                            }
                            else
                            {
                                DiagnosticUtils.Diagnostic("DomainCableTrayConduit 连接件的 Owner 图元不能判断桥架或线管，并且这个连接件未连接。");
                                return NorneRixDomain.Undefined;
                            }
                        }
                    }
                    else
                    {
                        DiagnosticUtils.Diagnostic("DomainCableTrayConduit 连接件的 Owner 图元为空或无效。");
                        return NorneRixDomain.Undefined;
                    }
                // Any other domain maps to Undefined without a diagnostic message.
                default:
                    return NorneRixDomain.Undefined;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetSelfRoughness(Connector conn)
        {
            conn.AssertValidConnector("conn");

            // The result is the profile's largest dimension: the diameter for round, otherwise the
            // larger of width and height. A 0.4 by 0.25 rectangle gives 0.4; radius 0.1 gives 0.2.
            switch (conn.Shape)
            {
                case ConnectorProfileType.Round:
                    return conn.Radius * 2;
                case ConnectorProfileType.Rectangular:
                case ConnectorProfileType.Oval:
                    if (conn.Width.GreaterOrEqual(conn.Height))
                    {
                        return conn.Width;
                    }
                    else
                    {
                        return conn.Height;
                    }
                default:
                    // Any other profile shape raises an argument-out-of-range error that names the
                    // shape.
                    throw Common.ExceptionHelper.ArgumentOutOfRange("conn.Shape", conn.Shape.ToString());
            }
        }
    }
}
