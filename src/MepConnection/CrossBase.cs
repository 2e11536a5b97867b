/*
 * Base for four-way connections. ConnectionBase takes the curves, and then AssertOrthogonal is
 * called on them before any subclass constructor runs.
 */
using System.Linq.Expressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    ///     四通转换模块
    /// </summary>
    public abstract class CrossBase : ConnectionBase
    {
        protected CrossBase(params MEPCurve[] elems) : base(elems)
        {
            elems.AssertOrthogonal();
        }

        protected static FamilyInstance ReconnectCross(FamilyInstance cross, MEPCurve elem, XYZ elemConnZ)
        {
            var elemConn = elem.GetEndConnector(elemConnZ);
            var crossConn = cross.GetConnectorByVector(-elemConnZ, ConnectorType.End);
            // A transition fitting is created only when the two connectors are not already
            // connected; otherwise the method returns null.
            if (!elemConn.IsConnectedTo(crossConn))
            {
                return elem.Document.Create.NewTransitionFitting(elemConn, crossConn);
            }

            return null;
        }
    }
}
