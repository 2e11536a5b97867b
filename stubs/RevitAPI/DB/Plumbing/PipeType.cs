// Stand-in for the host's Autodesk.Revit.DB.Plumbing.PipeType (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        internal PipeType()
        {
        }

        /// <summary>The system family of pipe types, as the host names it (Chinese).</summary>
        public override string FamilyName => "管道类型";
    }
}
