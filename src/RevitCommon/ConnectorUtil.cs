/*
 * Static helpers for Revit MEP connectors. They find an element's connectors by type, position,
 * direction or connection state, follow connections to neighbouring connectors and elements, test
 * whether two run ends line up for joining, and probe whether a fitting's connector size or angle
 * can be changed. Most lookups go through GetMepConnectors, which uses GetConnectorManager to
 * reach a curve's or family instance's ConnectorManager and then filters by a ConnectorType flag
 * mask. The CanSet* probes share one pattern: inside a SubTransaction they place a temporary
 * instance of the fitting's family type and change the matching connector through the paired Set*
 * method. They map CannotModifyConnectorException to false and roll back, so the document is left
 * as it was. CanCombine adds type and system checks on top of CanUnion's geometric match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Common;
using JetBrains.Annotations;
using Wintellect.PowerCollections;

#pragma warning disable 1591

namespace RevitCommon
{
    
    /// <summary>
    /// Holds no state; every method works only from its arguments and the document those belong to.
    /// </summary>
    public static class ConnectorUtil
    {
        
        /// <summary>
        /// Reports whether the connector on a fitting that plays conn's role (primary, secondary or
        /// branch) can take a new angle, by trying the change on a throwaway instance. Returns
        /// false when the owner is not an MEP fitting, its type is not a FamilySymbol, the instance
        /// is not a tee, or SetAngle raises CannotModifyConnectorException; any other exception
        /// from the attempt propagates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        internal static bool CanSetAngle([NotNull][ItemNotNull] Connector conn)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            Document doc = conn.Owner.Document;
            Element elem = doc.GetElement(conn.Owner.Id);
            // The role is read from the real connector before the subtransaction starts, so the
            // temporary instance's connector can be picked by the same role.
            bool isPri = ConnectorExt.IsPrimary(conn);
            bool isSec = ConnectorExt.IsSecondary(conn);
            // The SubTransaction lets the probe create an element and edit it, then discard both
            // through the RollBack in finally, whichever way the try block exits.
            using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
            {
                bool result;
                try
                {
                    trans.Start();
                    if (elem.IsMepFitting())
                    {
                        ElementId symbId = elem.GetTypeId();
                        Element symb = doc.GetElement(symbId);
                        if (symb is FamilySymbol)
                        {
                            FamilySymbol fs = symb as FamilySymbol;
                            // A fresh instance of the same type placed at the origin is probed
                            // instead of elem, so the trial change lands on an element with no
                            // connections of its own.
                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                            PartType pt = fi.GetMepPartType();
                            if (fi.IsMepTee())
                            {
                                // A connector that is neither primary nor secondary is taken to be
                                // the tee's branch.
                                Connector conn2 = null;
                                if (isPri)
                                {
                                    conn2 = FamilyInstanceExt.GetPrimaryConnector(fi);
                                } else if (isSec)
                                {
                                    conn2 = FamilyInstanceExt.GetSecondaryConnector(fi);
                                }
                                else
                                {
                                    conn2 = fi.GetTeeBranchConnector();
                                }
                                // Adds 10 degrees (about 0.1745 rad) to the current angle;
                                // reaching the next line without CannotModifyConnectorException
                                // counts as success.
                                ConnectorExt.SetAngle(conn2, conn2.Angle + 10d.DegToRad());
                                result = true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (CannotModifyConnectorException)
                {
                    result = false;
                }
                finally
                {
                    // Rolled back in every case, so neither the temporary instance nor the edit
                    // stays in the document.
                    trans.RollBack();
                }
                return result;
            }
        }

        
        /// <summary>
        /// Assigns Connector.Angle and turns Revit's InvalidOperationException into
        /// CannotModifyConnectorException only when its message contains the phrase checked below.
        /// An InvalidOperationException with any other message is swallowed, and the method returns
        /// as if the assignment had worked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAngle([NotNull] Connector conn, double ang)
        {
            try
            {
                conn.Angle = ang;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                // Matching is by message text, so this branch depends on the exact wording Revit
                // uses.
                if (ex.Message.Contains("Failed to set angle."))
                {
                    throw new CannotModifyConnectorException();
                }
                else
                {
                    return;
                }
            }
        }

        
        /// <summary>
        /// Same probe as CanSetAngle, but it tries to resize the temporary instance's matching
        /// connector through SetDiameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [NotNull]
        internal static bool CanSetDiameter([NotNull][ItemNotNull] Connector conn)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            Document doc = conn.Owner.Document;
            Element elem = doc.GetElement(conn.Owner.Id);
            bool isPri = ConnectorExt.IsPrimary(conn);
            bool isSec = ConnectorExt.IsSecondary(conn);
            using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
            {
                bool result;
                try
                {
                    trans.Start();
                    if (elem.IsMepFitting())
                    {
                        ElementId symbId = elem.GetTypeId();
                        Element symb = doc.GetElement(symbId);
                        if (symb is FamilySymbol)
                        {
                            FamilySymbol fs = symb as FamilySymbol;
                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                            PartType pt = fi.GetMepPartType();
                            if (fi.IsMepTee())
                            {
                                Connector conn2 = null;
                                if (isPri)
                                {
                                    conn2 = FamilyInstanceExt.GetPrimaryConnector(fi);
                                } else if (isSec)
                                {
                                    conn2 = FamilyInstanceExt.GetSecondaryConnector(fi);
                                }
                                else
                                {
                                    conn2 = fi.GetTeeBranchConnector();
                                }
                                // Round connectors get a new diameter of three times the radius,
                                // which is 1.5 times the current diameter. For example, radius
                                // 0.25 gives 0.75, which SetDiameter turns into radius 0.375.
                                // Other shapes get 0, which SetDiameter ignores, so for them the
                                // probe returns true without a change being tried.
                                ConnectorExt.SetDiameter(conn2, conn2.Shape == ConnectorProfileType.Round ? conn2.Radius * 3d : 0d);
                                result = true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (CannotModifyConnectorException)
                {
                    result = false;
                }
                finally
                {
                    trans.RollBack();
                }
                return result;
            }
        }

        
        /// <summary>
        /// Takes a diameter and writes half of it as Radius, but only for round connectors; other
        /// shapes are left alone. A Revit InvalidOperationException is shown to the user through
        /// ErrorUtil and then rethrown as CannotModifyConnectorException. The CanSet* probes that
        /// catch it therefore still show that message before returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDiameter([ItemNotNull][NotNull] Connector conn, double d)
        {
            try
            {
                if (conn.Shape == ConnectorProfileType.Round)
                {
                    conn.Radius = d / 2d;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                ErrorUtil.ShowExceptionMessage(ex, null);
                throw new CannotModifyConnectorException();
            }
        }
        
        /// <summary>
        /// Same probe pattern as CanSetDiameter, using SetWidth on the temporary instance's
        /// matching connector.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanSetWidth([ItemNotNull][NotNull] Connector conn)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            Document doc = conn.Owner.Document;
            Element elem = doc.GetElement(conn.Owner.Id);
            bool isPri = ConnectorExt.IsPrimary(conn);
            bool isSec = ConnectorExt.IsSecondary(conn);
            using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
            {
                bool result;
                try
                {
                    trans.Start();
                    if (elem.IsMepFitting())
                    {
                        ElementId symbId = elem.GetTypeId();
                        Element symb = doc.GetElement(symbId);
                        if (symb is FamilySymbol)
                        {
                            FamilySymbol fs = symb as FamilySymbol;
                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                            PartType pt = fi.GetMepPartType();
                            if (fi.IsMepTee())
                            {
                                Connector conn2 = null;
                                if (isPri)
                                {
                                    conn2 = FamilyInstanceExt.GetPrimaryConnector(fi);
                                } else if (isSec)
                                {
                                    conn2 = FamilyInstanceExt.GetSecondaryConnector(fi);
                                }
                                else
                                {
                                    conn2 = fi.GetTeeBranchConnector();
                                }
                                // Rectangular and oval connectors are asked to grow by half, for
                                // example width 0.4 becomes 0.6. Round ones get 0, which SetWidth
                                // skips, so the result is true for them.
                                ConnectorExt.SetWidth(conn2, (conn2.Shape == ConnectorProfileType.Rectangular || conn2.Shape == ConnectorProfileType.Oval) ? conn2.Width * 1.5 : 0d);
                                result = true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (CannotModifyConnectorException)
                {
                    result = false;
                }
                finally
                {
                    trans.RollBack();
                }
                return result;
            }
        }
        
        /// <summary>
        /// Writes Width only on rectangular or oval connectors and does nothing for other shapes.
        /// Failure handling matches SetDiameter: the message is shown, then
        /// CannotModifyConnectorException is thrown.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWidth([ItemNotNull][NotNull] Connector conn, double w)
        {
            try
            {
                if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
                {
                    conn.Width = w;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                ErrorUtil.ShowExceptionMessage(ex, null);
                throw new CannotModifyConnectorException();
            }
        }
        
        /// <summary>
        /// Same probe pattern as CanSetWidth, applied to Height through SetHeight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [NotNull]
        internal static bool CanSetHeight([ItemNotNull][NotNull] Connector conn)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            Document doc = conn.Owner.Document;
            Element elem = doc.GetElement(conn.Owner.Id);
            bool isPri = ConnectorExt.IsPrimary(conn);
            bool isSec = ConnectorExt.IsSecondary(conn);
            using (Autodesk.Revit.DB.SubTransaction trans = new Autodesk.Revit.DB.SubTransaction(doc))
            {
                bool result;
                try
                {
                    trans.Start();
                    if (elem.IsMepFitting())
                    {
                        ElementId symbId = elem.GetTypeId();
                        Element symb = doc.GetElement(symbId);
                        if (symb is FamilySymbol)
                        {
                            FamilySymbol fs = symb as FamilySymbol;
                            FamilyInstance fi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                            PartType pt = fi.GetMepPartType();
                            if (fi.IsMepTee())
                            {
                                Connector conn2 = null;
                                if (isPri)
                                {
                                    conn2 = FamilyInstanceExt.GetPrimaryConnector(fi);
                                } else if (isSec)
                                {
                                    conn2 = FamilyInstanceExt.GetSecondaryConnector(fi);
                                }
                                else
                                {
                                    conn2 = fi.GetTeeBranchConnector();
                                }
                                // Height is multiplied by 1.5 for rectangular and oval connectors,
                                // for example 0.2 becomes 0.3; other shapes pass 0, which
                                // SetHeight ignores.
                                ConnectorExt.SetHeight(conn2, (conn2.Shape == ConnectorProfileType.Rectangular || conn2.Shape == ConnectorProfileType.Oval) ? conn2.Height * 1.5 : 0d);
                                result = true;
                            }
                            else if (fi.IsMepCross())
                            {
                                throw new NotImplementedException();
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (CannotModifyConnectorException)
                {
                    result = false;
                }
                finally
                {
                    trans.RollBack();
                }
                return result;
            }
        }
        
        /// <summary>
        /// Height counterpart of SetWidth, with the same shape filter and the same exception
        /// mapping.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHeight([ItemNotNull][NotNull] Connector conn, double h)
        {
            try
            {
                if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
                {
                    conn.Height = h;
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                ErrorUtil.ShowExceptionMessage(ex, null);
                throw new CannotModifyConnectorException();
            }
        }
        
        /// <summary>
        /// Tests whether two connector ends on duct, pipe, cable tray or conduit runs sit face to
        /// face on one axis with matching cross-sections. Every nested check must pass; failing any
        /// level falls through to the final false.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanUnion([NotNull] [ItemNotNull] Connector conn1,[NotNull, ItemNotNull] Connector conn2)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn1, "conn1");
            NaiveArgumentHelperExtensions.AssertValidConnector(conn2, "conn2");
            // Owners must have the same runtime class, so a pipe end never matches a duct end.
            if (conn1.Owner.GetType() == conn2.Owner.GetType())
            {
                if (conn1.Owner is Duct || conn1.Owner is Pipe || conn1.Owner is CableTray || conn1.Owner is Conduit)
                {
                    // Only End connectors qualify; curve or surface connectors return false.
                    if (conn1.ConnectorType == ConnectorType.End && conn2.ConnectorType == ConnectorType.End)
                    {
                        // The Z axes must point against each other, as two ends facing one another
                        // do.
                        if (ConnectorExt.BasisZ(conn1).IsOppositeDirection(ConnectorExt.BasisZ(conn2)))
                        {
                            // conn2's origin has to lie on the unbounded line through conn1 along
                            // its Z axis, which rules out runs that are parallel but offset.
                            if (Line.CreateUnbound(conn1.Origin, ConnectorExt.BasisZ(conn1)).UnboundContains(conn2.Origin))
                            {
                                // The Invalid profile shape is rejected even when both sides share
                                // it.
                                if (conn1.Shape == conn2.Shape && conn1.Shape != ConnectorProfileType.Invalid)
                                {
                                    if (conn1.Shape == ConnectorProfileType.Round)
                                    {
                                        // Round profiles compare only their radii, within the
                                        // AlmostEquals tolerance.
                                        return conn1.Radius.AlmostEquals(conn2.Radius);
                                    }
                                    else if (conn1.Width.AlmostEquals(conn2.Width) && conn1.Height.AlmostEquals(
                                        conn2.Height))
                                    {
                                        // When width and height match in the same order, the
                                        // profiles must also be turned alike, with X parallel to X
                                        // and Y parallel to Y. This branch returns its axis test
                                        // directly, so the swapped case below is not tried once
                                        // both dimensions match.
                                        return ConnectorExt.BasisX(conn1).IsParallelTo(ConnectorExt.BasisX(conn2)) && ConnectorExt.BasisY(conn1)
                                            .IsParallelTo(ConnectorExt.BasisY(conn2));
                                    }
                                    else if (conn1.Width.AlmostEquals(conn2.Height) && conn1.Height.AlmostEquals(
                                        conn2.Width) && ConnectorExt.BasisX(conn1).IsParallelTo(ConnectorExt.BasisY(conn2)) && ConnectorExt.BasisY(conn1)
                                        .IsParallelTo(ConnectorExt.BasisX(conn2)))
                                    {
                                        // Swapped match: a 400 by 200 end against a 200 by 400 end
                                        // passes when each end's X axis is parallel to the other's
                                        // Y axis, meaning the second profile is turned a quarter
                                        // turn.
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached by any failed check, including rectangular or oval ends whose sizes match
            // neither way.
            return false;
        }

        /// <summary>
        /// Stricter than CanUnion: after the geometric match, both owners must share an element
        /// type, and then a per-category rule decides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanCombine([NotNull][ItemNotNull] Connector conn1, [NotNull][ItemNotNull] Connector conn2)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn1, "conn1");
            NaiveArgumentHelperExtensions.AssertValidConnector(conn2, "conn2");
            if (CanUnion(conn1, conn2))
            {
                // A shared type id, for example the same pipe type, is required before the
                // category rules apply.
                if (conn1.Owner.GetTypeId() == conn2.Owner.GetTypeId())
                {
                    if (conn1.Owner is CableTray)
                    {
                        CableTray cableTray = (CableTray) conn1.Owner;
                        CableTray cableTray2 = (CableTray) conn2.Owner;
                        // Cable trays also need the directions GetSelfDirection returns for Top to
                        // agree under IsSameDirectionAs.
                        XYZ dir = cableTray.GetSelfDirection(RevitOrient.Top);
                        XYZ dir2 = cableTray2.GetSelfDirection(RevitOrient.Top);
                        return dir.IsSameDirectionAs(dir2);
                    }
                    else if (conn1.Owner is Conduit)
                    {
                        // Conduits need nothing beyond the shared type.
                        return true;
                    }
                    else
                    {
                        // Only duct and pipe owners reach this branch; both are MEPCurve
                        // subclasses, so these casts hold given CanUnion's owner check.
                        MEPCurve mep1 = (MEPCurve) conn1.Owner;
                        MEPCurve mep2 = (MEPCurve) conn2.Owner;
                        // Both runs being outside any system counts as compatible.
                        if (mep1.MEPSystem == null && mep2.MEPSystem == null)
                        {
                            return true;
                        }
                        else if ((mep1.MEPSystem == null) ^ (mep2.MEPSystem == null))
                        {
                            // Exactly one side belonging to a system means refusal.
                            return false;
                        }
                        else if (mep1.MEPSystem.IsValidObject && mep2.MEPSystem.IsValidObject)
                        {
                            // When both systems are still valid, they must be of the same system
                            // type.
                            return mep1.MEPSystem.GetTypeId() == mep2.MEPSystem.GetTypeId();
                        }
                        else if (mep1.MEPSystem.IsValidObject ^ mep2.MEPSystem.IsValidObject)
                        {
                            // Exactly one system still valid means refusal.
                            return false;
                        }
                        else
                        {
                            // Both system objects being no longer valid is treated like both being
                            // unassigned.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the connectors on other elements that connector is joined to, filtered by the
        /// connectorType mask. The default mask admits End, Curve and MasterSurface connectors and
        /// leaves out others such as Logical. An unconnected connector gives an empty list rather
        /// than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] [NotNull] [ItemNotNull]
        public static IList<Connector> GetConnectedConnectors([NotNull][ItemNotNull] Connector connector, ConnectorType connectorType = ConnectorType.End | ConnectorType.Curve | ConnectorType.MasterSurface)
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");

            List<Connector> result = new List<Autodesk.Revit.DB.Connector>();
            if(!connector.IsConnected)
            {
                return result;
            }
            else
            {
                ElementId connectorHostId = connector.Owner.Id;

                // AllRefs can list connectors that belong to the same owner; those are dropped by
                // comparing owner ids.
                foreach (Connector conn in connector.AllRefs)
                {
                    // HasFlag is true when every bit of the candidate's type is present in the
                    // mask, so a single-type mask such as End keeps only End connectors.
                    if (connectorType.HasFlag(conn.ConnectorType))
                    {
                        Element elem = conn.Owner;
                        ElementId elemId = elem.Id;
                        if (elemId != connectorHostId)
                        {
                            result.Add(conn);
                        }
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Returns the owners of the connectors found by ConnectorExt.GetConnectedConnectors with
        /// the same mask, one entry per connector, in the order those are returned.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IList<Element> GetConnectedElements([ItemNotNull][NotNull] Connector connector, ConnectorType connectorType = ConnectorType.End | ConnectorType.Curve | ConnectorType.MasterSurface )
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");
            List<Element> result = new List<Element>();
            // Exits early with an empty list for an unconnected connector, without querying
            // further.
            if (!connector.IsConnected)
            {
                return result;
            }
            IList<Connector> tmps = ConnectorExt.GetConnectedConnectors(connector, connectorType);
            return tmps.Select(i=>i.Owner).ToList();
        }
        
        /// <summary>
        /// Resolves where an element keeps its connectors: an MEPCurve's own manager, or a family
        /// instance's MEPModel manager. Insulation and lining elements give null, as do elements of
        /// any other kind and family instances without an MEPModel. GetMepConnectors treats null as
        /// meaning no connectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        internal static ConnectorManager GetConnectorManager([NotNull] Element elem)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, "elem");
            MEPCurve mepCur = elem as MEPCurve;
            if (mepCur != null && !(elem is InsulationLiningBase))
            {
                return mepCur.ConnectorManager;
            }
            else
            {
                FamilyInstance fi = elem as FamilyInstance;
                if (fi != null)
                {
                    return fi?.MEPModel?.ConnectorManager;
                }
                else
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Central lookup used by most helpers here: returns the element's connectors whose type
        /// fits the connectorType mask, in manager order. An element without a ConnectorManager
        /// yields an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [NotNull]
        public static IList<Connector> GetMepConnectors([ItemNotNull][NotNull] Element elem, [NotNull] ConnectorType connectorType, bool onlyUsed = false)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(elem, "elem");
            IList<Autodesk.Revit.DB.Connector> result = new List<Autodesk.Revit.DB.Connector>();
            ConnectorManager cm = GetConnectorManager(elem);
            if (cm == null)
            {
                return result;
            }
            else
            {
                List<int> walkedCons = null;
                if (onlyUsed)
                {
                    // With onlyUsed set, the ids of the unused connectors are gathered once so
                    // each can be skipped below, leaving only connected ones. Ids are compared
                    // only within this one manager.
                    walkedCons = cm.UnusedConnectors.Cast<Connector>().Select(i => i.Id).ToList();
                }
                foreach (Connector conn in cm.Connectors)
                {
                    if (connectorType.HasFlag(conn.ConnectorType))
                    {
                        // walkedCons is null when onlyUsed is false, so the mask alone decides.
                        if (onlyUsed && walkedCons != null && walkedCons.Contains(conn.Id))
                        {
                            continue;
                        }
                        else
                        {
                            result.Add(conn);
                        }
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Returns the first End connector whose MEPConnectorInfo marks it primary, or null when
        /// none does; the info object is disposed after each check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        [ItemNotNull]
        internal static Connector GetPrimaryConnector([ItemNotNull][NotNull] FamilyInstance fi)
        {
            NaiveArgumentHelperExtensions.AssertValidElement(fi, "fi");
            foreach (Connector conn in GetMepConnectors(fi, ConnectorType.End))
            {
                using (Autodesk.Revit.DB.MEPConnectorInfo info = conn.GetMEPConnectorInfo())
                {
                    if (info.IsPrimary)
                    {
                        return conn;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Reads the primary flag from a disposable MEPConnectorInfo and releases it before
        /// returning.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsPrimary([NotNull][ItemNotNull] Connector c)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(c, "c");
            using (Autodesk.Revit.DB.MEPConnectorInfo info = c.GetMEPConnectorInfo())
            {
                return info.IsPrimary;
            }
        }
        
        /// <summary>
        /// Same search as GetPrimaryConnector, but for the secondary flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        [ItemNotNull]
        internal static Connector GetSecondaryConnector([ItemNotNull][NotNull] FamilyInstance fi)
        {
            NaiveArgumentHelperExtensions.AssertValidElement(fi, "fi");
            foreach (Connector conn in GetMepConnectors(fi, ConnectorType.End))
            {
                using (Autodesk.Revit.DB.MEPConnectorInfo info = conn.GetMEPConnectorInfo())
                {
                    if (info.IsSecondary)
                    {
                        return conn;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Secondary counterpart of IsPrimary, with the same disposal of the info object.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSecondary([NotNull][ItemNotNull] Connector c)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(c, "c");
            using (Autodesk.Revit.DB.MEPConnectorInfo info = c.GetMEPConnectorInfo())
            {
                return info.IsSecondary;
            }
        }
        
        /// <summary>
        /// Returns the first connector of type ct whose origin coincides with pnt within Revit's
        /// IsAlmostEqualTo tolerance, or null when none does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        [ItemNotNull]
        public static Connector GetConnectorAt([ItemNotNull][NotNull] Element e, [ItemNotNull][NotNull] XYZ pnt, ConnectorType ct)
        {
            return GetMepConnectors(e, ct).Where(conn => conn.Origin.IsAlmostEqualTo(pnt)).FirstOrDefault();
        }
        
        /// <summary>
        /// Returns the connector of type ct nearest to pnt by origin distance, and null only when
        /// the element has no such connectors. OrderBy is stable, so on equal distances the earlier
        /// connector in manager order wins.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorCloseTo([ItemNotNull][NotNull] Element e, [NotNull][ItemNotNull] XYZ pnt, ConnectorType ct)
        {
            return GetMepConnectors(e, ct).OrderBy(conn => conn.Origin.DistanceTo(pnt)).FirstOrDefault();
        }
        
        /// <summary>
        /// Returns the connector whose Z axis makes the smallest angle with vec, with AngleTo
        /// giving values from 0 to π radians. For example, on a straight pipe along +X, vec (1,0,0)
        /// picks the end facing +X. Returns null when no connector of type ct exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [NotNull]
        internal static Connector GetConnectorByVector([ItemNotNull][NotNull] Element e, [ItemNotNull][NotNull] XYZ vec, ConnectorType ct)
        {
            return GetMepConnectors(e, ct).OrderBy(conn => ConnectorExt.BasisZ(conn).AngleTo(vec)).FirstOrDefault();
        }
       
        /// <summary>
        /// Keeps connectors of type ct that currently have a connection, read from IsConnected
        /// rather than from the manager's unused set.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IList<Connector> GetUsedConnectors([NotNull][ItemNotNull] Element e, ConnectorType ct)
        {
            return GetMepConnectors(e, ct).Where(conn => conn.IsConnected).ToList();
        }
        
        /// <summary>
        /// Keeps connectors of type ct without a connection; this is the complement of
        /// GetUsedConnectors for the same ct.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IList<Connector> GetUnusedConnectors([NotNull][ItemNotNull] Element e, ConnectorType ct)
        {
            return GetMepConnectors(e, ct).Where(conn => !conn.IsConnected).ToList();
        }
        
        /// <summary>
        /// Compares every End connector of e1 with every End connector of e2 and returns the pair
        /// with the smallest origin distance; two pipes with two ends each give four distances.
        /// Both items are null when either element has no End connectors.
        /// </summary>
        [ItemNotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        internal static Tuple<Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector> GetClosestConnectors([NotNull][ItemNotNull] Element e1, [ItemNotNull][NotNull] Element e2)
        {
            IList<Connector> conns1 = GetMepConnectors(e1, ConnectorType.End);
            IList<Connector> conns2 = GetMepConnectors(e2, ConnectorType.End);
            double minDist = double.MaxValue;
            Connector resConn1 = null;
            Connector resConn2 = null;
            foreach (Connector c1 in conns1)
            {
                foreach (Connector c2 in conns2)
                {
                    double dist = c1.Origin.DistanceTo(c2.Origin);
                    // Strict less-than keeps the first pair found when distances tie.
                    if (dist < minDist)
                    {
                        minDist = dist;
                        resConn1 = c1;
                        resConn2 = c2;
                    }
                }
            }
            return Tuple.Create(resConn1, resConn2);
        }
        
        /// <summary>
        /// Removes connectors at coinciding origins as judged by ConnectorOriginComparer.Default.
        /// Distinct keeps the first of each group in list order, and the HashSet is then built with
        /// Connector's default equality.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        [ItemNotNull]
        internal static HashSet<Connector> GetDistinctConnectors([NotNull][ItemNotNull] List<Connector> cons)
        {
            return new HashSet<Connector>(cons.Distinct(ConnectorOriginComparer.Default));
        }
        
        /// <summary>
        /// For two parallel runs, returns the pair of End connectors, one from each run, that face
        /// each other and lie closest. Lines that are not parallel throw NotParallelException.
        /// Lines where one lies over the other throw InvalidOperationException, as does finding no
        /// facing pair.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Wintellect.PowerCollections.Pair<Connector, Connector> GetParallelConnectorPair([ItemNotNull][NotNull] MEPCurve x, [ItemNotNull][NotNull] MEPCurve y)
        {
            NaiveArgumentHelperExtensions.AssertRegularMep(x);
            NaiveArgumentHelperExtensions.AssertRegularMep(y);
            Line lineX = x.GetLine();
            Line lineY = y.GetLine();
            if (!lineX.IsParallelTo(lineY))
            {
                throw new NotParallelException();
            }
            else
            {
                if (lineX.IsOver(lineY) || lineY.IsOver(lineX))
                {
                    throw new System.InvalidOperationException(
                        "两个管线交叠，不能求出一对平行相对的连接件");
                }
                else
                {
                    IList<Autodesk.Revit.DB.Connector> consX = GetMepConnectors(x, ConnectorType.End);
                    IList<Autodesk.Revit.DB.Connector> consY = GetMepConnectors(y, ConnectorType.End);
                    List<Pair<Connector, Connector>> varPairs = new List<Pair<Connector, Connector>>();
                    
                    foreach (Connector cx in consX)
                    {
                        foreach (Connector cy in consY)
                        {
                            // A pair qualifies when its two Z axes point opposite ways. Example on
                            // one axis: X has ends at 0 facing −X and at 10 facing +X, and Y has
                            // ends at 12 facing −X and at 20 facing +X. The qualifying pairs are
                            // (0, 20) at distance 20 and (10, 12) at distance 2.
                            if (ConnectorExt.BasisZ(cx).IsOppositeDirection(ConnectorExt.BasisZ(cy)))
                            {
                                varPairs.Add(Pair.Create(cx, cy));
                            }
                        }
                    }
                    if (!varPairs.Any())
                    {
                        throw new System.InvalidOperationException(
                            "Connot find face-to-face connector pair.");
                    }
                    else
                    {
                        // Sorts by origin distance, treating distances within AlmostEquals as
                        // equal, so the first item is the nearest pair, (10, 12) in the example
                        // above. List.Sort is not stable, so among near-equal distances any one
                        // may come first.
                        varPairs.Sort((a, b) =>
                        {
                            var dismod = a.First.Origin.DistanceTo(a.Second.Origin);
                            var dismod2 = b.First.Origin.DistanceTo(b.Second.Origin);
                            if (dismod.AlmostEquals(dismod2))
                            {
                                return 0;
                            }
                            else if (dismod.LessThan(dismod2))
                            {
                                return -1;
                            }
                            else
                            {
                                return 1;
                            }
                        });
                        return varPairs.First();
                    }
                }
            }
        }
        
        /// <summary>
        /// Z axis of the connector's coordinate system, which is the direction the connector faces;
        /// the facing and direction tests above compare these.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        internal static XYZ BasisZ([NotNull] Connector c)
        {
            return c.CoordinateSystem.BasisZ;
        }
        
        /// <summary>
        /// X axis of the connector's coordinate system; together with BasisY it fixes how a
        /// rectangular or oval profile is turned, which CanUnion checks.
        /// </summary>
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ BasisX([NotNull] Connector c)
        {
            return c.CoordinateSystem.BasisX;
        }
        
        /// <summary>
        /// Y axis of the connector's coordinate system, the partner of BasisX in profile
        /// orientation checks.
        /// </summary>
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ BasisY([NotNull] Connector c)
        {
            return c.CoordinateSystem.BasisY;
        }
        
        /// <summary>
        /// Finds the single End connector on a tee that is neither primary nor secondary. Returns
        /// null when the instance has no MEPModel, manager or connector set, or when no such
        /// connector exists; more than one such connector throws System.Exception.
        /// </summary>
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [Obsolete("优化代码缩进")]
        internal static Connector GetTee3rdConnector([ItemNotNull][NotNull] FamilyInstance tee)
        {
            NaiveArgumentHelperExtensions.AssertValidElement(tee, "tee");
            if (tee.MEPModel != null)
            {
                if (tee.MEPModel.ConnectorManager != null)
                {
                    if (tee.MEPModel.ConnectorManager.Connectors != null)
                    {
                        List<Connector> _3rds = new List<Connector>();
                        foreach (Autodesk.Revit.DB.Connector conn in tee.MEPModel.ConnectorManager.Connectors)
                        {
                            if (conn.ConnectorType == ConnectorType.End)
                            {
                                using (Autodesk.Revit.DB.MEPConnectorInfo info = conn.GetMEPConnectorInfo())
                                {
                                    if (!info.IsPrimary && !info.IsSecondary)
                                    {
                                        _3rds.Add(conn);
                                    }
                                }
                            }
                        }
                        if(_3rds.Any())
                        {
                            if (_3rds.Count > 1)
                            {
                                throw new System.Exception("管件存在不止一个主连接件");
                            }
                            else
                            {
                                return _3rds.First();
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Finds the two extreme points of conn's profile along the direction of l, projected into
        /// the connector's plane, and returns them projected onto l, so the pair marks the stretch
        /// of l the connector covers. The extremes are taken per shape, and any shape other than
        /// round, rectangular or oval throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ItemNotNull]
        [NotNull]
        internal static Wintellect.PowerCollections.Pair<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ> Project([ItemNotNull][NotNull] Connector conn, [NotNull] Line l)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            ArgumentHelperExtensions.AssertNotNull<Line>(l, "l");
            Plane plane = GetPlane(conn);
            // dir is l's direction projected into the plane from GetPlane through VectorProject,
            // anchored at the connector origin.
            Line l2 = Line.CreateUnbound(conn.Origin, l.Direction.VectorProject(plane));
            XYZ dir = l2.Direction;
            XYZ ps = null;
            XYZ pd = null;
            // For a round profile, the two points sit one radius either side of the origin along
            // dir.
            if (conn.Shape == ConnectorProfileType.Round)
            {
                ps = conn.Origin + dir * conn.Radius;
                pd = conn.Origin - dir * conn.Radius;
            }
            else if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval)
            {
                XYZ bx = conn.CoordinateSystem.BasisX;
                XYZ by = conn.CoordinateSystem.BasisY;
                if (conn.Shape == ConnectorProfileType.Rectangular)
                {
                    // For a rectangular profile, all four corners are built from half the width
                    // along BasisX and half the height along BasisY. They are then ordered with
                    // PointDirectionComparer along dir, so the first and last are the extremes.
                    List<XYZ> allpts = new List<XYZ>();
                    allpts.Add(conn.Origin - bx * (conn.Width / 2d) - by * (conn.Height / 2d));
                    allpts.Add(conn.Origin - bx * (conn.Width / 2d) + by * (conn.Height / 2d));
                    allpts.Add(conn.Origin + bx * (conn.Width / 2d) - by * (conn.Height / 2d));
                    allpts.Add(conn.Origin + bx * (conn.Width / 2d) + by * (conn.Height / 2d));
                    allpts.Sort(PointDirectionComparer.Create(dir));
                    ps = allpts.First();
                    pd = allpts.Last();
                }
                else if (conn.Shape == ConnectorProfileType.Oval)
                {
                    // An oval profile is modelled as two half circles of radius min/2 whose
                    // centres sit (max − min)/2 either side of the origin along the longer axis.
                    // Example: width 0.6 and height 0.2 give r 0.1 and centres 0.2 from the origin
                    // along BasisX.
                    double max = 0;
                    double min = 0;
                    XYZ dirLong = null;
                    if (conn.Width.LessThan(conn.Height))
                    {
                        max = conn.Height;
                        min = conn.Width;
                        dirLong = by;
                    }
                    else
                    {
                        max = conn.Width;
                        min = conn.Height;
                        dirLong = bx;
                    }
                    double r = min / 2d;
                    double l_2 = max - min;
                    XYZ center1 = conn.Origin + dirLong * (l_2 / 2d);
                    XYZ center2 = conn.Origin - dirLong * (l_2 / 2d);
                    List<XYZ> allpts = new List<XYZ>();
                    // Offsetting each centre by r along dir gives four candidate points, which are
                    // sorted the same way as the rectangle's corners.
                    allpts.Add(center1 + dir * r);
                    allpts.Add(center1 - dir * r);
                    allpts.Add(center2 - dir * r);
                    allpts.Add(center2 + dir * r);
                    allpts.Sort(PointDirectionComparer.Create(dir));
                    ps = allpts.First();
                    pd = allpts.Last();
                }
            }
            else
            {
                throw new System.Exception("连接件的形状错误：" + conn.Shape.ToString());
            }
            
            // Both extremes are projected onto the unbounded line through l via UnboundProject, so
            // points beyond l's ends still land on its extension.
            return new Pair<XYZ, XYZ>(ps.UnboundProject(l), pd.UnboundProject(l));
        }

        /// <summary>
        /// Builds the plane through the connector origin spanned by its X and Y axes, which is the
        /// plane of the connector profile, via PlaneRevit.CreateByOriginAndBasis.
        /// </summary>
        [NotNull] [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Plane GetPlane([NotNull] Connector conn)
        {
            NaiveArgumentHelperExtensions.AssertValidConnector(conn, "conn");
            Plane plane = PlaneRevit.CreateByOriginAndBasis(conn.Origin, conn.CoordinateSystem.BasisX, conn.CoordinateSystem.BasisY);
            return plane;
        }

        /// <summary>
        /// True when the connector's type fits the End, Curve and MasterSurface mask, the same mask
        /// the connection lookups use by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPhysical([NotNull] Connector connector)
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");
            return (Autodesk.Revit.DB.ConnectorType.End | Autodesk.Revit.DB.ConnectorType.Curve | Autodesk.Revit.DB.ConnectorType.MasterSurface).HasFlag(connector.ConnectorType);
        }
        
        /// <summary>
        /// True only for End connectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEnd([NotNull] Connector connector)
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");
            return connector.ConnectorType == ConnectorType.End;
        }
        
        /// <summary>
        /// True for Curve or MasterSurface connectors, the two non-End kinds that IsPhysical also
        /// accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCurveOrSurface([NotNull] Connector connector)
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");
            return connector.ConnectorType == ConnectorType.Curve
                   || connector.ConnectorType == ConnectorType.MasterSurface;
        }
        
        /// <summary>
        /// True for Logical connectors, which the default physical mask leaves out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLogical([NotNull] Connector connector)
        {
            ArgumentHelperExtensions.AssertNotNull<Connector>(connector, "connector");
            return connector.ConnectorType == ConnectorType.Logical;
        }
    }
}
