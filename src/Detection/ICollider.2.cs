using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// Simplified collision shape for an element.
    /// </summary>
    public interface ICollider
    {
        ColliderType ColliderType { get; }

        ElemWrap ElemWrap { get; set; }

        /// <summary>
        /// Insulation and Expand change the effective size used by Check.
        /// </summary>
        bool Insulation { get; set; }

        double Expand { get; set; }

        Line BaseLine { get; }

        double GetCircumdiameter();

        double GetIndiameter();

        BoundingBoxXYZ GetOBB();

        Solid GetSolid();

        /// <summary>
        /// Nullable result: null means this pair of shapes could not be decided by this collider.
        /// </summary>
        bool? Check(ICollider other);

        bool Check(Element elem);

        /// <summary>
        /// Returns a new collider, for example to move a linked element into host coordinates.
        /// </summary>
        ICollider CreateTransformed(Transform transform);
    }
}
