/*
 * Reports whether a family instance's end connectors reach an MEP transition fitting, either
 * directly or through one plumbing flange. Each End connector's partner is followed to its owning
 * instance. If that owner is a flange, the flange's far connector is followed one more step and
 * its owner is tested as well.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using RevitCommon;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Mechanical;

namespace MepConnection
{
    internal static class FamilyInstanceUtils
    {
        /// <summary>
        /// 连接件是否直接连接了过渡件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasDirectTransition(FamilyInstance fi)
        {
            fi.AssertNotNullAndValid(nameof(fi));
            // Only End-type connectors are walked; connectors of other types on the instance are
            // never examined.
            var connMgr = fi.GetConnectors(ConnectorType.End);
            foreach (Connector conn in connMgr)
            {
                if (conn.IsConnected)
                {
                    var conn2 = conn.GetConnected();
                    if (conn2 != null && conn2.Owner != null)
                    {
                        if (conn2.Owner is FamilyInstance fi2)
                        {
                            // Returns on the first match, so the order in which the manager yields
                            // connectors does not change the result.
                            if (fi2.IsMepTransition())
                                return true;
                            // 中间隔着法兰的情况
                            if (fi2.IsPlumbingFlange())
                            {
                                // The flange connector facing away from fi is found by searching
                                // along the reverse of conn2's direction, because conn2 is the
                                // flange side touching fi.
                                var tee = fi2.GetConnectorByVector(-conn2.BasisZ(), ConnectorType.AllModes);
                                if (tee.IsConnected)
                                {
                                    var te2 = tee.GetConnected();
                                    if (te2 != null && te2.Owner != null)
                                    {
                                        if (te2.Owner is FamilyInstance fi3)
                                        {
                                            if (fi3.IsMepTransition()) return true;
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }
            // False when no end connector reaches a transition within one flange hop; a chain of
            // two flanges in a row is not followed.
            return false;
        }


    }
}
