/*
 * Declares four abstract cable-tray connection types. Each derives directly from ConnectionBase
 * and passes the MEPCurve elements it receives straight to the base constructor, so every
 * behaviour comes from ConnectionBase or from concrete subclasses.
 */
namespace MepConnection
{
    using System;
    using Autodesk.Revit.DB;
    using Common;

    public abstract class CableTrayConnectionBase : ConnectionBase
    {
        protected CableTrayConnectionBase(params MEPCurve[] elems)
            :base(elems){}
    }

    public abstract class CableTrayLConnection : ConnectionBase
    {
        protected CableTrayLConnection(params MEPCurve[] elems)
            : base(elems){ }
    }

    public abstract class CableTrayTConnection : ConnectionBase
    {
        protected CableTrayTConnection(params MEPCurve[] elems)
            : base(elems) { }
    }

    public abstract class CableTrayCrossConnection : ConnectionBase
    {
        protected CableTrayCrossConnection(params MEPCurve[] elems) 
            : base(elems) {}
    }

}
