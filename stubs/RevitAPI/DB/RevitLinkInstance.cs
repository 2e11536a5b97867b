// Stand-in for the host's Autodesk.Revit.DB.RevitLinkInstance (RevitAPI): a placed linked model.
namespace Autodesk.Revit.DB
{
    public class RevitLinkInstance : Instance
    {
        private Transform placement = Transform.Identity;

        internal RevitLinkInstance()
        {
        }

        public Document GetLinkDocument()
        {
            return (Document?.GetElement(TypeId) as RevitLinkType)?.LinkedDocument;
        }

        public override Transform GetTransform()
        {
            return new Transform(placement);
        }

        /// <summary>Places a link of a type in the document with a transform.</summary>
        internal static RevitLinkInstance Place(Document document, RevitLinkType type, Transform transform)
        {
            var instance = new RevitLinkInstance { TypeId = type.Id, placement = new Transform(transform ?? Transform.Identity) };
            instance.Name = type.Name;
            document.AddElement(instance);
            instance.Category = document.GetCategory(BuiltInCategory.OST_RvtLinks);
            return instance;
        }

        internal override void ApplyTransform(Transform transform)
        {
            placement = transform.Multiply(placement);
            base.ApplyTransform(transform);
        }
    }
}
