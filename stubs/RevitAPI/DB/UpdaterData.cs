// Stand-in for the host's Autodesk.Revit.DB.UpdaterData (RevitAPI): the changes that triggered an updater.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class UpdaterData
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added;
        private readonly ICollection<ElementId> modified;
        private readonly ICollection<ElementId> deleted;

        internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument()
        {
            return document;
        }

        public ICollection<ElementId> GetAddedElementIds()
        {
            return new List<ElementId>(added);
        }

        public ICollection<ElementId> GetModifiedElementIds()
        {
            return new List<ElementId>(modified);
        }

        public ICollection<ElementId> GetDeletedElementIds()
        {
            return new List<ElementId>(deleted);
        }
    }
}
