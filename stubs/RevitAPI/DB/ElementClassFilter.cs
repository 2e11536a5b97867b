// Stand-in for the host's Autodesk.Revit.DB.ElementClassFilter and ElementMulticlassFilter (RevitAPI):
// an element passes when it is of the given class or one derived from it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementClassFilter : ElementQuickFilter
    {
        public ElementClassFilter(Type type)
            : this(type, false)
        {
        }

        public ElementClassFilter(Type type, bool inverted)
            : base(inverted)
        {
            if (type == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(type));
            }
            // This stub accepts every Element subclass. Revit also rejects API-only subclasses
            // with no native class, such as Room, which need their own filters.
            if (!typeof(Element).IsAssignableFrom(type))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not an element class.");
            }
            ElementClass = type;
        }

        internal Type ElementClass { get; }

        internal override bool Matches(Element element)
        {
            return ElementClass.IsInstanceOfType(element);
        }
    }

    public class ElementMulticlassFilter : ElementQuickFilter
    {
        private readonly List<Type> types;

        public ElementMulticlassFilter(IList<Type> typeList)
            : this(typeList, false)
        {
        }

        public ElementMulticlassFilter(IList<Type> typeList, bool inverted)
            : base(inverted)
        {
            if (typeList == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(typeList));
            }
            if (typeList.Any(t => t == null || !typeof(Element).IsAssignableFrom(t)))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A type of the list is not an element class.");
            }
            types = typeList.ToList();
        }

        internal override bool Matches(Element element)
        {
            return types.Any(t => t.IsInstanceOfType(element));
        }
    }
}
