/*
 * Exposes two helpers as Connector extension methods, so callers can write conn.GetConnected() or
 * conn.ReconnectCurve(curve). Each one forwards to MepAdjacentInfo or MepCurveUtils without adding
 * any logic.
 */
namespace MepConnection
{
    using Autodesk.Revit.DB;

    public static class ConnectorExt
    {
        public static void ReconnectCurve(this Connector oldCurveConn, MEPCurve newElem)
        {
            MepCurveUtils.ReconnectCurve(oldCurveConn, newElem);
        }

        /// <summary>
        /// Forwards to MepAdjacentInfo.GetConnected.
        /// </summary>
        public static Connector GetConnected(this Connector conn)
        {
            return MepAdjacentInfo.GetConnected(conn);
        }
    }
}
