/*
 * Splits straight MEP curves at a point and provides the connector helpers that work needs. Ducts
 * and pipes go to Revit's own break utilities. Other curves are split by copying the curve with
 * the fittings on one side, disconnecting the original from that side, moving the facing ends of
 * both curves to the break point and rewiring the neighbours to the copy. OutOutlet sorts what is
 * connected on one side into fittings and other elements, and GetFittingOppositeConnectors finds
 * where each fitting leads away. The work edits the document, so it needs an open transaction.
 */
namespace RevitCommon
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Wintellect.PowerCollections;

    public static class MepUtils
    {
        /// <summary>
        /// Holder for the curve type list, built on the first call to GetRegularMepTypes.
        /// </summary>
        private static Getter<IList<Type>> _regularMepTypes;

        public static ElementId BreakCurve(Autodesk.Revit.DB.Document document, ElementId elemId, XYZ ptBreak)
        {
            document.AssertNotNull(nameof(document));
            elemId.AssertNotNull(nameof(elemId));
            ptBreak.AssertNotNull(nameof(ptBreak));
            var elem = document.GetElement(elemId);
            // Ducts and pipes go to the Revit utilities by id. Any other element is handed to the
            // MEPCurve overload, and a null result there becomes a null id.
            if (elem is Duct)
            {
                return MechanicalUtils.BreakCurve(document, elemId, ptBreak);
            }
            if (elem is Pipe)
            {
                return PlumbingUtils.BreakCurve(document, elemId, ptBreak);
            }
            var newCurve = BreakCurve(elem as MEPCurve, ptBreak);
            return newCurve?.Id;
        }

        /// <summary>
        /// 按照给定点断开MEP构件（管道、风道、CableTray）。
        /// </summary>
        /// <param name="elem">要断开的构件<see cref="MEPCurve"/>，不允许为空值，允许为<see cref="Duct"/>或<see cref="Conduit"/>，<see cref="Conduit"/>会被不同方式处理，详见注解。</param>
        /// <param name="ptBreak">要断开构件的参考点，该点需在构件的基线（<see cref="LocationCurve"/>）上。</param>
        /// <returns>新的构件，如果无管件替换则返回 null。</returns>
        public static MEPCurve BreakCurve(MEPCurve elem, XYZ ptBreak)
        {
            ptBreak.AssertNotNull(nameof(ptBreak));
            NaiveArgumentHelperExtensions.AssertRegularMep(elem);
            // The break point is projected onto the curve's line, and the projection must land
            // inside its bounds. For example, on a line from (0,0,0) to (10,0,0), the point
            // (4,2,0) breaks at (4,0,0), while (12,0,0) throws.
            var line = elem.GetLine();
            var ptProj = line.UnboundProject(ptBreak);
            if (!line.BoundContains(ptProj, false))
            {
                throw new ArgumentException("给定的打断点投影不在管线内。");
            }
            var doc = elem.Document;
            IList<Tuple<Connector, Connector, Element, Connector, Connector>> goodAdjs;
            IList<Tuple<Connector, Connector, Element>> badAdjs;
            IList<Tuple<Connector, Connector, Element, Connector, Connector>> goodAdjs2;
            IList<Tuple<Connector, Connector, Element>> badAdjs2;
            if (elem is Duct)
            {
                // Ducts and pipes are split at the projected point, not the raw one. An invalid
                // returned id becomes null.
                var newDuctId = MechanicalUtils.BreakCurve(doc, elem.Id, ptProj);
                return newDuctId.IsInvalid() ? (null) : (doc.GetElement(newDuctId) as MEPCurve);
            }
            if (elem is Pipe)
            {
                var newPipeId = PlumbingUtils.BreakCurve(elem.Document, elem.Id, ptProj);
                return newPipeId.IsInvalid() ? (null) : (doc.GetElement(newPipeId) as MEPCurve);
            }
            // Side 0 runs from the point to end point 0, and side 1 runs to end point 1. On each
            // side, connected fittings go into the good list and any other connected element into
            // the bad list.
            goodAdjs = OutOutlet(elem, out badAdjs, ptProj, 0);
            goodAdjs2 = OutOutlet(elem, out badAdjs2, ptProj, 1);
            int index;
            int oppoIndex;
            IList<Tuple<Connector, Connector, Element>> effectiveBadAdjacents;
            IList<Tuple<Connector, Connector, Element, Connector, Connector>> effectiveGoodAdjs;
            // The first branch runs when side 0 has fewer non-fitting neighbours, the second when
            // both sides have as many and side 0 has fewer fittings. Both copy the side-0 fittings
            // and keep end 1 as the new curve's start.
            if (badAdjs.Count < badAdjs2.Count)
            {
                index = 1;
                oppoIndex = 0;
                effectiveBadAdjacents = badAdjs;
                effectiveGoodAdjs = goodAdjs;
            }
            else if (badAdjs.Count == badAdjs2.Count && goodAdjs.Count < goodAdjs2.Count)
            {
                index = 1;
                oppoIndex = 0;
                effectiveBadAdjacents = badAdjs;
                effectiveGoodAdjs = goodAdjs;
            }
            else
            {
                // Side 1 is chosen when it has fewer non-fittings, or when both counts tie. For
                // example, bad counts 1 and 1 with good counts 2 and 2 land here, while bad counts
                // 0 and 1 take the first branch.
                index = 0;
                oppoIndex = 1;
                effectiveBadAdjacents = badAdjs2;
                effectiveGoodAdjs = goodAdjs2;
            }
            var idsToCopy = new List<ElementId> { elem.Id };
            foreach (var item in effectiveGoodAdjs)
            {
                idsToCopy.Add(item.Item3.Id);
            }
            // Copying with a zero offset duplicates the curve and its good fittings in place. The
            // copied ids come back in no set order, so the copied curve is looked up among them.
            var newIds = ElementTransformUtils.CopyElements
                (elem.Document, idsToCopy, XYZ.Zero).ToList();
            var startingAdjs = new List<Tuple<XYZ, Element, Connector, Connector>>();
            foreach (var item in effectiveGoodAdjs)
            {
                // For each fitting, this keeps the origin of the original curve's connector, the
                // fitting itself, the fitting's outward connector and the neighbour connector
                // beyond it. That neighbour connector is null when it is logical.
                startingAdjs.Add(Tuple.Create(item.Item1.Origin, item.Item3, item.Item4, item.Item5));
            }
            // The original keeps end index and the copy takes over end oppoIndex, so the copy
            // becomes the segment on the chosen side.
            var newEndpoint = line.GetEndPoint(index);
            var newOpposite = line.GetEndPoint(oppoIndex);
            var newElemId = newIds.First(id => elem.Document.GetElement(id) is MEPCurve);
            var newElem = elem.Document.GetElement(newElemId) as MEPCurve;
            var startingConnector = newElem.GetConnectorAt(newEndpoint, ConnectorType.End);
            var oppositeConnector = newElem.GetConnectorAt(newOpposite, ConnectorType.End);
            // The original's neighbour at that end is looked up before anything is disconnected.
            // Its Item2 is the connector moved to the break point below, and Item3 is the
            // neighbour's connector to reattach.
            var adjacent = MepElementUtil.GetAdjacentAt(elem, newOpposite);
            var connectorsToDisconnect = effectiveGoodAdjs.Select(t => t.Item1).ToList();
            connectorsToDisconnect.Add(adjacent.Item2);
            // The original is cut loose from the chosen side: the fittings and the end neighbour
            // here, then the non-fittings. This method does not reconnect the non-fittings.
            DisconnectConnectors(connectorsToDisconnect);
            var connectorsOnDel = effectiveBadAdjacents.Select(t => t.Item1).ToList();
            DisconnectConnectors(connectorsOnDel);
            // Moving both connectors to the break point trims the original to run from end index
            // to the point. The copy runs from the point to end oppoIndex, so together they span
            // the old length.
            adjacent.Item2.Origin = ptProj;
            startingConnector.Origin = ptProj;
            if (adjacent.Item3 != null)
            {
                var gonnabedisconnected = adjacent.Item3;
                // If the neighbour's connector went stale after disconnection, one is found again
                // on the neighbouring curve, facing against the copy's end.
                if (!gonnabedisconnected.IsValidObject)
                {
                    var adjacentElem = adjacent.Item1 as MEPCurve;
                    gonnabedisconnected = adjacentElem.GetConnectorByVector(-oppositeConnector.BasisZ(), ConnectorType.End);
                }
                oppositeConnector.ConnectTo(gonnabedisconnected);
            }
            // Each copied fitting is found next to the copy at the stored origin, and its
            // connector nearest that origin faces the copy. The original fitting is then deleted.
            // The copied fitting's far connector is joined to the neighbour the original led to,
            // when there was one.
            foreach (var item in startingAdjs)
            {
                var oxyz = item.Item1;
                var odd = MepElementUtil.GetAdjacentAt(newElem, oxyz);
                var cons = GetConnectorsOnAdjacent(odd.Item1, oxyz);
                doc.Delete(item.Item2.Id);
                if (item.Item4 != null)
                {
                    cons.Item3.ConnectTo(item.Item4);
                }
            }
            return newElem;
        }

        private static IList<Tuple<Connector, Connector, Element, Connector, Connector>> OutOutlet
            (MEPCurve mepElem, out IList<Tuple<Connector, Connector, Element>> badAdjs, XYZ point, int endPointIndex)
        {
            mepElem.AssertNotNull(nameof(mepElem));
            point.AssertNotNull(nameof(point));
            // A bound line has only end points 0 and 1.
            if (endPointIndex != 0 && endPointIndex != 1)
            {
                throw Common.ExceptionHelper.ArgumentOutOfRange(nameof(endPointIndex), endPointIndex);
            }
            var line = mepElem.GetLine();
            if (!line.BoundContains(point, false))
            {
                throw new ArgumentException("给定点不在管线构件的基线内部。", nameof(point));
            }
            var goodAdjs = new List<Tuple<Connector, Connector, Element, Connector, Connector>>();
            badAdjs = new List<Tuple<Connector, Connector, Element>>();
            var cons = ConnectorUtil.GetMepConnectors(mepElem, (ConnectorType)18, true);
            var mepElemId = mepElem.Id;
            // A connector belongs to this side when its origin, projected onto the line, falls
            // within the segment from the point to the chosen end.
            var breaker = Line.CreateBound(point, line.GetEndPoint(endPointIndex));
            foreach (var item in cons)
            {
                var proj = line.UnboundProject(item.Origin);
                if (breaker.BoundContains(proj, false))
                {
                    var references = item.AllRefs;
                    foreach (Connector rc in references)
                    {
                        // Only connected End connectors owned by another element count. A
                        // FamilyInstance is treated as a fitting, and anything else is recorded as
                        // a bad neighbour.
                        if (rc.ConnectorType == ConnectorType.End && rc.IsConnected)
                        {
                            var elem = rc.Owner;
                            if (elem.Id != mepElemId)
                            {
                                if (elem is FamilyInstance)
                                {
                                    var adjs = GetFittingOppositeConnectors(elem, mepElem);

                                    goodAdjs.Add(Tuple.Create(item, rc, elem, adjs.First, adjs.Second));
                                }
                                else
                                {
                                    badAdjs.Add(Tuple.Create(item, rc, elem));
                                }
                            }
                        }
                    }
                }
            }
            return goodAdjs;
        }

        private static Pair<Connector, Connector> GetFittingOppositeConnectors(Element fitting, MEPCurve host)
        {
            ArgumentHelperExtensions.AssertNotNullAndValid(host, "host");
            ArgumentHelperExtensions.AssertNotNullAndValid(fitting, "fitting");
            var cons = ConnectorUtil.GetMepConnectors(fitting, ConnectorType.End, false);
            var hostId = host.Id;
            var fittingId = fitting.Id;
            // The first End connector also referenced by an element other than the host and the
            // fitting gives the outward pair. Enumeration order decides which one is used.
            foreach (var con in cons)
            {
                foreach (Connector rc in con.AllRefs)
                {
                    var ownerId = rc.Owner.Id;
                    if (ownerId != hostId && ownerId != fittingId)
                    {
                        var opposite = rc.IsLogical() ? null : rc;
                        return Common.Pair.Create(con, opposite);
                    }
                }
            }
            // A fitting that leads nowhere else yields the default pair.
            return Common.Pair.CreateDefault<Connector, Connector>();
        }

        /// <summary>
        /// 断开构件构件的连接。
        /// </summary>
        public static void DisconnectConnector(Connector connector)
        {
            connector.AssertNotNull(nameof(connector));
            var owner = connector.Owner;

            if (null == owner)
            {
                return;
            }

            foreach (Connector c in connector.AllRefs)
            {
                // Only physical, connected links to other elements are broken.
                if (c.Owner.Id != owner.Id && c.IsPhysical() && c.IsConnected)
                {
                    connector.DisconnectFrom(c);
                }
            }
        }
        /// <summary>
        /// 断开构件与附件的连接。
        /// </summary>
        /// <param name="connectors">要断开的连接件</param>
        public static void DisconnectConnectors(ICollection<Connector> connectors)
        {
            connectors.AssertNotNull(nameof(connectors));
            foreach (var item in connectors)
            {
                DisconnectConnector(item);
            }
        }

        internal static Tuple<Connector, Element, Connector> GetConnectorsOnAdjacent(Element elem, XYZ point)
        {
            elem.AssertNotNull(nameof(elem));
            point.AssertNotNull(nameof(point));
            var cons = ConnectorUtil.GetMepConnectors(elem, ConnectorType.End, false);
            var cons2 = cons.ToList();
            Connector good, bad;
            // Only the first two End connectors are compared. The one nearer the point is returned
            // first, and ties go to connector 0. For example, distances 0.2 and 1.5 pick connector
            // 0. With fewer than two connectors, the indexing throws.
            var d1 = cons2[0].Origin.DistanceTo(point);
            var d2 = cons2[1].Origin.DistanceTo(point);
            if (d1 <= d2)
            {
                good = cons2[0];
                bad = cons2[1];
            }
            else
            {
                good = cons2[1];
                bad = cons2[0];
            }
            return Tuple.Create(good, good.Owner, bad);
        }

        public static IList<Type> GetRegularMepTypes()
        {
            // The four types are built on the first call, and later calls return that same list.
            if (!Getter.HasValue(_regularMepTypes))
            {
                var types = new List<Type>();
                types.Add(typeof(Duct));
                types.Add(typeof(Pipe));
                types.Add(typeof(CableTray));
                types.Add(typeof(Conduit));
                Getter.SetValue(ref _regularMepTypes, types);
            }
            return _regularMepTypes.Value;
        }
    }
}
