using Autodesk.Revit.DB;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// Two-pipe tee variant that also keeps the id of the input main.
    /// </summary>
    public abstract class TeeTwoBase : TeeBase
    {
        public ElementId InputMasterId { get; protected set; }
    }
    public abstract partial class TeeThreeBase : TeeBase
    {
    }
}
