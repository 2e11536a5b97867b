// Stand-in for the host's Autodesk.Revit.DB.Reference (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class Reference : APIObject
    {
        /// <summary>
        /// A null element throws NullReferenceException here, not Revit's ArgumentNullException.
        /// </summary>
        public Reference(Element element)
        {
            ElementId = element.Id;
            ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_NONE;
        }

        internal Reference(ElementId elementId, ElementReferenceType type, GeometryObject target)
        {
            ElementId = elementId;
            ElementReferenceType = type;
            Target = target;
        }

        public ElementId ElementId { get; internal set; }

        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;

        public ElementReferenceType ElementReferenceType { get; internal set; }

        public XYZ GlobalPoint { get; internal set; }

        public UV UVPoint { get; internal set; }

        /// <summary>The geometry object that the reference names, if any.</summary>
        internal GeometryObject Target { get; set; }

        public bool EqualTo(Reference other) =>
            other != null && Equals(ElementId, other.ElementId) && Equals(LinkedElementId, other.LinkedElementId)
            && ElementReferenceType == other.ElementReferenceType && ReferenceEquals(Target, other.Target);

        public Reference CreateReferenceInLink()
        {
            // The reference of the linked element inside the link's own document.
            return new Reference(LinkedElementId, ElementReferenceType, Target)
            {
                GlobalPoint = GlobalPoint,
                UVPoint = UVPoint,
            };
        }
    }
}
