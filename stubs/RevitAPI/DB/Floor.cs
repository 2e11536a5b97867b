// Stand-in for the host's Autodesk.Revit.DB.Floor, Ceiling, RoofBase, FootPrintRoof and ExtrusionRoof (RevitAPI): slab
// host objects whose extent the model holds.
namespace Autodesk.Revit.DB
{
    public class Floor : HostObject
    {
        internal Floor()
        {
        }

        /// <summary>Adds a slab (floor, ceiling or roof) of a profile whose top is at the level's elevation
        /// plus an offset, of a thickness downward (the profile lies in a horizontal plane).</summary>
        internal static T AddSlab<T>(Document document, T slab, CurveLoop profile, ElementId typeId, ElementId levelId,
            double offset, double thickness, BuiltInCategory category) where T : HostObject
        {
            if (document == null || slab == null || profile == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException("The document, slab and profile must be given.");
            }
            if (thickness <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(thickness));
            }
            double top = ((document.GetElement(levelId) as Level)?.Elevation ?? 0.0) + offset;
            var loop = new CurveLoop();
            foreach (Curve curve in profile)
            {
                double z = curve.GetEndPoint(0).Z;
                loop.Append(curve.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, top - thickness - z))));
            }
            slab.TypeId = typeId ?? ElementId.InvalidElementId;
            slab.LevelId = levelId ?? ElementId.InvalidElementId;
            slab.Shape = GeometryCreationUtilities.CreateExtrusionGeometry(new System.Collections.Generic.List<CurveLoop> { loop }, XYZ.BasisZ, thickness);
            document.AddElement(slab);
            slab.Category = document.GetCategory(category);
            return slab;
        }
    }

    public class Ceiling : HostObject
    {
        internal Ceiling()
        {
        }
    }

    public class RoofBase : HostObject
    {
        internal RoofBase()
        {
        }
    }

    public class FootPrintRoof : RoofBase
    {
        internal FootPrintRoof()
        {
        }
    }

    public class ExtrusionRoof : RoofBase
    {
        internal ExtrusionRoof()
        {
        }
    }
}
