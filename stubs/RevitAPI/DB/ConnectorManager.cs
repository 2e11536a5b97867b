// Stand-in for the host's Autodesk.Revit.DB.ConnectorManager (RevitAPI): the connectors of an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ConnectorManager : APIObject
    {
        private readonly List<Connector> connectors;

        internal ConnectorManager(Element owner, IEnumerable<Connector> connectors)
        {
            Owner = owner;
            this.connectors = connectors.ToList();
        }

        public Element Owner { get; }

        // A Curve connector (a tap's place on a curve) lasts as long as it is connected.
        private IEnumerable<Connector> Live => connectors.Where(c => c.ConnectorType != ConnectorType.Curve || c.IsConnected);

        public ConnectorSet Connectors => new ConnectorSet(Live);

        public ConnectorSet UnusedConnectors => new ConnectorSet(Live.Where(c => !c.IsConnected));

        internal IList<Connector> All => connectors;

        /// <summary>The connector manager of an MEP curve or of an MEP family instance, or null.</summary>
        internal static ConnectorManager Of(Element element)
        {
            return element is MEPCurve curve && !(element is InsulationLiningBase)
                ? curve.ConnectorManager
                : (element as FamilyInstance)?.MEPModel?.ConnectorManager;
        }

        /// <summary>On the copy of an element copied with others: connects its connectors as the original's were
        /// connected to those others.</summary>
        internal static void CopyConnections(Element original, IDictionary<ElementId, Element> copies)
        {
            var from = Of(original);
            if (from == null || !copies.TryGetValue(original.Id, out var copy) || Of(copy) == null)
            {
                return;
            }
            var to = Of(copy);
            foreach (var c in from.All)
            {
                var mine = to.All.FirstOrDefault(x => x.Id == c.Id);
                foreach (Connector r in c.AllRefs)
                {
                    if (mine != null && copies.TryGetValue(r.Owner.Id, out var other))
                    {
                        var theirs = Of(other)?.All.FirstOrDefault(x => x.Id == r.Id);
                        if (theirs != null && !mine.IsConnectedTo(theirs))
                        {
                            mine.ConnectTo(theirs);
                        }
                    }
                }
            }
        }

        internal void Add(Connector connector)
        {
            connectors.RemoveAll(c => c.ConnectorType == ConnectorType.Curve && !c.IsConnected);
            connectors.Add(connector);
        }
    }
}
