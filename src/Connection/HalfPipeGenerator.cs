/*
 * Provides abstract bases for cable tray and cross connections, each passing its curves straight
 * to ConnectionBase. CrossBase also asserts that the curves are orthogonal. It offers
 * ReconnectCross, which joins one curve end to the facing connector of a cross fitting, inserting
 * a transition fitting when the two are not yet connected.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using RevitCommon;

namespace Connection
{
    public abstract class CableTrayConnectionBase : ConnectionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CableTrayConnectionBase(params MEPCurve[] elems) : base(elems)
        {
        }
    }

    public abstract class CableTrayCrossConnection : ConnectionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CableTrayCrossConnection(params MEPCurve[] elems) : base(elems)
        {
        }
    }

    public abstract class CableTrayLConnection : ConnectionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CableTrayLConnection(params MEPCurve[] elems) : base(elems)
        {
        }
    }

    public abstract class CableTrayTConnection : ConnectionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CableTrayTConnection(params MEPCurve[] elems) : base(elems)
        {
        }
    }

    public abstract class CrossBase : ConnectionBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CrossBase(params MEPCurve[] elems) : base(elems)
        {
            // Runs after ConnectionBase's constructor has already received elems, because C# runs
            // the base constructor first.
            elems.AssertOrthogonal();
        }

        /// <summary>
        /// 重连Cross
        /// <para>如果有必要，则会自动生成AddNewTransition</para>
        /// </summary>
        /// <param name="cross"></param>
        /// <param name="elem"></param>
        /// <param name="elemConnZ"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static FamilyInstance ReconnectCross(FamilyInstance cross, MEPCurve elem, XYZ elemConnZ)
        {
            // The cross connector faces opposite to the curve end. For elemConnZ (1,0,0), the
            // curve's +X end is paired with the cross connector pointing -X.
            var crossZ = -elemConnZ;
            var elc = elem.GetEndConnector(elemConnZ);
            var fic = cross.GetConnectorByVector(crossZ, ConnectorType.End);
            if (!elc.IsConnectedTo(fic))
            {
                var ntf = elem.Document.Create.NewTransitionFitting(elc, fic);
                return ntf;
            }

            // Null means the two connectors were already connected and nothing was created.
            return null;
        }
    }
}
