// Stand-in for the host's Autodesk.Revit.DB.MEPCurveType (RevitAPI): the type of an MEP curve, with the fittings
// that its routing puts in (elbow, tee, tap, cross, transition, union).
namespace Autodesk.Revit.DB
{
    public class MEPCurveType : HostObjAttributes
    {
        private RoutingPreferenceManager routingPreferenceManager;

        internal MEPCurveType()
        {
        }

        public RoutingPreferenceManager RoutingPreferenceManager => routingPreferenceManager ?? (routingPreferenceManager = new RoutingPreferenceManager(this));

        public JunctionType PreferredJunctionType
        {
            get => RoutingPreferenceManager.PreferredJunctionType == Autodesk.Revit.DB.PreferredJunctionType.Tap ? JunctionType.Tap : JunctionType.Tee;
            set => RoutingPreferenceManager.PreferredJunctionType = value == JunctionType.Tap ? Autodesk.Revit.DB.PreferredJunctionType.Tap : Autodesk.Revit.DB.PreferredJunctionType.Tee;
        }

        public FamilySymbol Elbow { get; set; }

        public FamilySymbol Tee { get; set; }

        public FamilySymbol Tap { get; set; }

        public FamilySymbol Cross { get; set; }

        public FamilySymbol Transition { get; set; }

        public FamilySymbol Union { get; set; }
    }
}
