// Stand-in for the host's Autodesk.Revit.Creation.Document (RevitAPI), its part that puts MEP fittings in
// between connectors.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            return MEPFittings.Elbow(Document, connector1, connector2);
        }

        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3)
        {
            return MEPFittings.Tee(Document, connector1, connector2, connector3);
        }

        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4)
        {
            return MEPFittings.Cross(Document, connector1, connector2, connector3, connector4);
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2)
        {
            return MEPFittings.Transition(Document, connector1, connector2);
        }

        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2)
        {
            return MEPFittings.Union(Document, connector1, connector2);
        }

        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            return MEPFittings.Takeoff(Document, connector, curve);
        }
    }
}
