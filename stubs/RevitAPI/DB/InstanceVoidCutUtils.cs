// Stand-in for the host's Autodesk.Revit.DB.InstanceVoidCutUtils (RevitAPI): which family instances cut
// which host elements; a cut element's geometry is its solids less the cutting instances' solids.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class InstanceVoidCutUtils
    {
        /// <summary>Walls, floors, ceilings and roofs, and structural framing and columns, can be cut.</summary>
        public static bool CanBeCutWithVoid(Element element)
        {
            if (element is Wall || element is Floor || element is Ceiling || element is RoofBase)
            {
                return true;
            }
            int category = element?.Category?.Id.IntegerValue ?? 0;
            return element is FamilyInstance
                && (category == (int)BuiltInCategory.OST_StructuralFraming || category == (int)BuiltInCategory.OST_StructuralColumns);
        }

        public static ICollection<ElementId> GetCuttingVoidInstances(Element element)
        {
            return element.CuttingVoidIds.ToList();
        }

        public static void AddInstanceVoidCut(Document document, Element element, Element cuttingInstance)
        {
            Check(document, element, cuttingInstance);
            if (!element.CuttingVoidIds.Contains(cuttingInstance.Id))
            {
                element.CuttingVoidIds.Add(cuttingInstance.Id);
                element.NotifyModified();
            }
        }

        public static void RemoveInstanceVoidCut(Document document, Element element, Element cuttingInstance)
        {
            Check(document, element, cuttingInstance);
            if (element.CuttingVoidIds.Remove(cuttingInstance.Id))
            {
                element.NotifyModified();
            }
        }

        private static void Check(Document document, Element element, Element cuttingInstance)
        {
            if (document == null || element == null || cuttingInstance == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("The document and elements must be given.");
            }
            // Any family instance is taken as the cutter here; the host also throws when the
            // cutting instance has no unattached voids that can cut.
            if (!CanBeCutWithVoid(element) || !(cuttingInstance is FamilyInstance))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element cannot be cut, or the cutting element is not a family instance.");
            }
        }
    }
}
