// Stand-in for the host's Autodesk.Revit.DB.GeometryInstance (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class GeometryInstance : GeometryObject
    {
        /// <summary>Made by the stand-in's family instances: the symbol's geometry and the instance's placement.</summary>
        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            SymbolGeometry = symbolGeometry;
            Transform = transform;
        }

        internal GeometryElement SymbolGeometry { get; }

        public Transform Transform { get; }

        public GeometryElement GetInstanceGeometry() => SymbolGeometry.GetTransformed(Transform);
    }
}
