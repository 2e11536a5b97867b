// Stand-in for the host's Autodesk.Revit.DB.RoutingPreferenceManager (RevitAPI): the routing preferences of an
// MEP curve type (here: its preferred junction).
namespace Autodesk.Revit.DB
{
    public class RoutingPreferenceManager : APIObject
    {
        private readonly MEPCurveType owner;

        internal RoutingPreferenceManager(MEPCurveType owner)
        {
            this.owner = owner;
        }

        public bool IsValidObject => owner.IsValidObject;

        public PreferredJunctionType PreferredJunctionType { get; set; } = PreferredJunctionType.Tee;
    }
}
