// Stand-in for the host's Autodesk.Revit.DB.ExternalFileUtils (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class ExternalFileUtils
    {
        public static ICollection<ElementId> GetAllExternalFileReferences(Document document)
        {
            return document.Elements.Where(e => e.IsExternalFileReference()).Select(e => e.Id).ToList();
        }
    }
}
