/*
 * Models one link between two connected MEP connectors in a Revit document: a parent connector and
 * the adjacent connector it joins on another element. GetAdjacents reads the connector set of an
 * MEP curve, fitting or accessory. For each connected End or Curve connector, it finds the partner
 * on another element through GetConnected and builds one record per link. GenNetworkStart instead
 * wraps a single element that has no parent connector. Elements, ids and basis-Z vectors are
 * resolved lazily from the connectors on first read and kept in the private fields at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// 邻接信息
    /// </summary>
    /// <remarks>
    /// 反映两个连接件的连接性，需要两者都处于合法状态
    /// </remarks>
    [DebuggerDisplay("{ToString()}")]
    public sealed class MepAdjacentInfo
    {
        Document Doc { get; set; }

        public Connector ParentConn { get; private set; }
        public Connector AdjacentConn { get; private set; }

        /// <summary>
        /// The owner is looked up through the document only while the connector is still valid. A
        /// found element is cached, but a null result is not, so a later read repeats the lookup.
        /// </summary>
        public Element ParentElem => parentElem ?? (parentElem = ParentConn != null && ParentConn.IsValidObject ? Doc.GetElement(ParentConn.Owner.Id) : null);
        public Element AdjacentElem => adjacentElem ?? (adjacentElem = AdjacentConn != null && AdjacentConn.IsValidObject ? Doc.GetElement(AdjacentConn.Owner.Id) : null);
        /// <summary>
        /// For a network-start record, AdjacentElem comes from the field set in the constructor, so
        /// this id is available even though AdjacentConn is null.
        /// </summary>
        public ElementId AdjacentId => adjacentId ?? (adjacentId = AdjacentElem?.Id);
        public XYZ AdjacentConnZ => adjacentConnZ ?? (adjacentConnZ = AdjacentConn?.BasisZ());
        /// <summary>
        /// Stays null for a network-start record, because ParentConn is never set there.
        /// </summary>
        public ElementId ParentId => parentId ?? (parentId = ParentElem?.Id);
        public XYZ ParentConnZ => parentConnZ ?? (parentConnZ = ParentConn?.BasisZ());
        #region Constructor
        /// <summary>
        /// 以一个无父节点的管段或管件构造一个"起始"结构的信息
        /// </summary>
        /// <param name="elem"></param>
        MepAdjacentInfo(Element elem)
        {
            elem.AssertNotNullAndValid(nameof(elem));
            // Rejects any element for which neither IsMepMainElem nor IsMepFitting holds.
            if (!elem.IsMepMainElem() && !elem.IsMepFitting())
                throw ExceptionHelper.ArgumentWrongType("elem 既不是管线，也不是管件");
            Doc = elem.Document;
            // Seeding the cache field makes AdjacentElem return this element without any
            // connector, while both connector properties stay null.
            adjacentElem = elem;
        }

        /// <summary>
        /// 以两个确定存在邻接关系的连接实件构造对象
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="prtConn"></param>
        /// <param name="adjctConn"></param>
        MepAdjacentInfo(Document doc, Connector prtConn, Connector adjctConn, bool suppressEx = false)
        {
            doc.AssertNotNullAndValid(nameof(doc));
            prtConn.AssertValidConnector(nameof(prtConn));
            adjctConn.AssertValidConnector(nameof(adjctConn));
            // Both connectors must report being connected and must be linked to each other, or
            // construction throws InvalidOperationException; GetAdjacents catches that exception
            // type.
            if (!prtConn.IsConnected || !adjctConn.IsConnected)
            {
                throw new InvalidOperationException("传入的连接件尚未连接");
            }
            if (!prtConn.IsConnectedTo(adjctConn))
            {
                throw new InvalidOperationException("传入的两个连接件没有相连");
            }
            this.suppressEx = suppressEx;
            Doc = doc;
            ParentConn = prtConn;
            AdjacentConn = adjctConn;
        }
        #endregion
        #region Instance Method
        /// <summary>
        /// 以一个管段或管件生成网络起点的邻接信息
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static MepAdjacentInfo GenNetworkStart(Element elem)
        {
            return new MepAdjacentInfo(elem);
        }

        /// <summary>
        /// 获取<see cref="Element"/>对象各已连接的连接件的邻接信息
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static IList<MepAdjacentInfo> GetAdjacents(Element elem, bool suppressEx = false)
        {
            ConnectorSet connSet;
            // MEP curves other than InsulationLiningBase use their own connector manager, while
            // fittings and accessories use the one on their MEPModel. Any other element throws,
            // naming its built-in category.
            if (elem is MEPCurve curve && !(elem is InsulationLiningBase))
                connSet = curve?.ConnectorManager?.Connectors;
            else if (elem.IsMepFitting() || elem.IsMepAccessory())
                connSet = (elem as FamilyInstance)?.MEPModel?.ConnectorManager?.Connectors;
            else
                throw ExceptionHelper.ArgumentOutOfRange(nameof(elem), elem.GetBuiltInCategory().ToString());
            var infoList = new List<MepAdjacentInfo>();
            // A null set, such as a family instance without an MEPModel, gives an empty list.
            if (connSet != null)
            {
                foreach (Connector conn in connSet)
                {
                    ConnectorType connType = conn.ConnectorType;
                    // Only connected End or Curve connectors produce a record. For example, a pipe
                    // with both ends connected yields two records, each with one of the pipe's
                    // connectors as parent.
                    if (conn.IsConnected)
                        if (connType == ConnectorType.End || connType == ConnectorType.Curve)
                        {
                            var prt = conn;
                            var adj = GetConnected(prt);
                            try
                            {
                                MepAdjacentInfo info = new MepAdjacentInfo(elem.Document, prt, adj, suppressEx: suppressEx);
                                infoList.Add(info);
                            }
                            catch (InvalidOperationException e) when (e.Message.Contains("连接件"))
                            {
                                e.Diagnostic(null);
                                throw;
                            }
                        }
                }
            }
            return infoList;
        }

        /// <summary>
        /// 获取连接件所连接的另一图元上的首个端点或曲线连接件，没有则返回null
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static Connector GetConnected(Connector conn)
        {
            // Connectors owned by the same element as conn are skipped by comparing owner ids. The
            // first End or Curve connector on another element is returned, or null if none
            // qualifies.
            var secConnSet = conn.AllRefs;
            foreach (Connector item in secConnSet)
            {
                if (item != null && item.IsValidObject && item.Owner.Id != conn.Owner.Id)
                {
                    if (item.ConnectorType == ConnectorType.End || item.ConnectorType == ConnectorType.Curve) return item;
                }
            }
            return null;
        }

        private string ToString(Connector a, Connector b)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("父:");
            sb.Append(a.ToString2(2));
            sb.Append(" <=> ");
            sb.Append("子:");
            sb.Append(b.ToString2(2));
            // Angle between the two basis-Z axes, converted from radians to degrees; for example,
            // exactly opposite axes give 180.
            sb.Append($" 连接件Z轴夹角：{a.BasisZ().AngleTo(b.BasisZ()).UnitRadToDeg()}度");
            return sb.ToString();
        }
        /// <summary>
        /// Also supplies the text the DebuggerDisplay attribute shows.
        /// </summary>
        public override string ToString()
        {
            return ToString(ParentConn, AdjacentConn);
        }
        #endregion
        #region In Placeholder
        /// <summary>
        /// The fields below back the lazily computed properties above.
        /// </summary>
        private readonly bool suppressEx;
        private readonly string identText;
        private Element parentElem;
        private Element adjacentElem;
        private ElementId adjacentId;
        private XYZ adjacentConnZ;
        private ElementId parentId;
        private XYZ parentConnZ;
        #endregion
    }
}
