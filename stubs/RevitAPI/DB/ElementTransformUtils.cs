// Stand-in for the host's Autodesk.Revit.DB.ElementTransformUtils (RevitAPI): moves, turns and copies elements.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's class can also rotate several elements at once, mirror elements, and copy between
    /// views or documents. This stub does none of these.
    /// </summary>
    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Get(document, elementToMove).ApplyTransform(Transform.CreateTranslation(translation));
        }

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (Element element in elementsToMove.Select(id => Get(document, id)).ToList())
            {
                element.ApplyTransform(Transform.CreateTranslation(translation));
            }
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            if (axis == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(axis));
            }
            Get(document, elementToRotate).ApplyTransform(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            return CopyElements(document, new List<ElementId> { elementToCopy }, translation);
        }

        /// <summary>Copies the elements, in the order given, and moves the copies; the copies keep the links
        /// between the copied elements.</summary>
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementsToCopy, XYZ translation)
        {
            if (elementsToCopy == null || translation == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(elementsToCopy == null ? nameof(elementsToCopy) : nameof(translation));
            }
            List<Element> originals = elementsToCopy.Select(id => Get(document, id)).ToList();
            var map = new Dictionary<ElementId, Element>();
            foreach (Element original in originals)
            {
                Element copy = original.Duplicate();
                document.AddElement(copy);
                copy.OnDuplicated(original);
                map[original.Id] = copy;
            }
            Transform move = Transform.CreateTranslation(translation);
            foreach (var pair in map)
            {
                pair.Value.OnCopiedWith(document.GetElement(pair.Key), map);
                if (!translation.IsZeroLength())
                {
                    pair.Value.ApplyTransform(move);
                }
            }
            return originals.Select(o => map[o.Id].Id).ToList();
        }

        private static Element Get(Document document, ElementId id)
        {
            if (document == null || id == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(document == null ? nameof(document) : nameof(id));
            }
            return document.GetElement(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
        }
    }
}
