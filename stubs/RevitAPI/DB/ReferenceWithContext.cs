// Stand-in for the host's Autodesk.Revit.DB.ReferenceWithContext (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class ReferenceWithContext : APIObject
    {
        private readonly Reference reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            this.reference = reference;
            Proximity = proximity;
        }

        public double Proximity { get; }

        public Reference GetReference() => reference;
    }
}
