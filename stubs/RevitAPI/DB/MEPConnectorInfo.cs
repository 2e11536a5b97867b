// Stand-in for the host's Autodesk.Revit.DB.MEPConnectorInfo (RevitAPI): what a family gives about one of its connectors.
namespace Autodesk.Revit.DB
{
    public class MEPConnectorInfo : APIObject
    {
        internal MEPConnectorInfo(bool isPrimary, bool isSecondary)
        {
            IsPrimary = isPrimary;
            IsSecondary = isSecondary;
        }

        public bool IsPrimary { get; }

        public bool IsSecondary { get; }
    }
}
