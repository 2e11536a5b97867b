// Stand-in for the host's Autodesk.Revit.DB.ExternalFileReference and ExternalFileReferenceType (RevitAPI):
// a reference from an element to a file outside the model.
namespace Autodesk.Revit.DB
{
    public enum ExternalFileReferenceType
    {
        CADLink = 0,
        DWFMarkup = 1,
        Decal = 2,
        KeynoteTable = 3,
        RevitLink = 4,
        AssemblyCodeTable = 5,
    }

    public class ExternalFileReference : APIObject
    {
        private readonly string path;

        internal ExternalFileReference(ExternalFileReferenceType type, string path, bool isLoaded)
        {
            ExternalFileReferenceType = type;
            this.path = path;
            IsLoaded = isLoaded;
        }

        public ExternalFileReferenceType ExternalFileReferenceType { get; }

        internal bool IsLoaded { get; }

        internal string Path
        {
            get { return path; }
        }
    }
}
