// Stand-in for the host's Autodesk.Revit.DB.Instance (RevitAPI): an element placed with a transform.
namespace Autodesk.Revit.DB
{
    public class Instance : Element
    {
        internal Instance()
        {
        }

        public virtual Transform GetTransform()
        {
            return Transform.Identity;
        }

        /// <summary>The instance's transform; the model nests no instances, so it is the transform itself.</summary>
        public Transform GetTotalTransform()
        {
            return GetTransform();
        }
    }
}
