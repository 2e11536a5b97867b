// Stand-in for the host's Autodesk.Revit.DB.RevitLinkType (RevitAPI): the type of a linked model, which holds
// the linked document while it is loaded.
namespace Autodesk.Revit.DB
{
    public class RevitLinkType : ElementType
    {
        private readonly string path;

        internal RevitLinkType(string path)
        {
            this.path = path ?? string.Empty;
            SystemFamilyName = "Linked Revit Model";
        }

        /// <summary>Links a document into another: a loaded link type named after the linked file.</summary>
        internal static RevitLinkType Create(Document document, Document linked)
        {
            if (document == null || linked == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(document == null ? nameof(document) : nameof(linked));
            }
            var type = new RevitLinkType(linked.PathName) { LinkedDocument = linked };
            type.Name = string.IsNullOrEmpty(linked.PathName) ? linked.Title : System.IO.Path.GetFileName(linked.PathName);
            linked.IsLinked = true;
            document.AddElement(type);
            type.Category = document.GetCategory(BuiltInCategory.OST_RvtLinks);
            return type;
        }

        /// <summary>The linked document while it is loaded, else null.</summary>
        internal Document LinkedDocument { get; set; }

        public static bool IsLoaded(Document document, ElementId typeId)
        {
            if (!(document?.GetElement(typeId) is RevitLinkType type))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a link type of the document.");
            }
            return type.LinkedDocument != null;
        }

        public void Unload(ISaveSharedCoordinatesCallback callback)
        {
            LinkedDocument = null;
            NotifyModified();
        }

        public override bool IsExternalFileReference()
        {
            return true;
        }

        public override ExternalFileReference GetExternalFileReference()
        {
            return new ExternalFileReference(ExternalFileReferenceType.RevitLink, path, LinkedDocument != null);
        }
    }
}
