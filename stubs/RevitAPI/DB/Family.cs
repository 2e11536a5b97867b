// Stand-in for the host's Autodesk.Revit.DB.Family (RevitAPI): a loaded family and its symbols.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        internal Family()
        {
        }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            if (Document == null)
            {
                return new HashSet<ElementId>();
            }
            return new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
        }
    }
}
