// Stand-in for the host's Autodesk.Revit.DB.ViewPlan (RevitAPI): a plan view of a level, with its view range.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        private PlanViewRange viewRange;

        internal ViewPlan()
        {
            ViewType = ViewType.FloorPlan;
            viewRange = new PlanViewRange();
        }

        /// <summary>Adds a plan view of a level (the host's ViewPlan.Create).</summary>
        internal static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            // Only floor plan types pass here, while RevitAPI's ViewPlan.Create, which is public
            // unlike this internal one, also takes ceiling and structural plan view types.
            if (!(document?.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.FloorPlan)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a floor plan view type.");
            }
            if (!(document.GetElement(levelId) is Level level))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The id is not a level of the document.");
            }
            var view = new ViewPlan { TypeId = viewFamilyTypeId, LevelId = levelId };
            view.Name = level.Name;
            document.AddElement(view);
            view.Category = document.GetCategory(BuiltInCategory.OST_Views);
            view.SketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, level.Elevation)));
            return view;
        }

        public override XYZ Origin
        {
            get { return new XYZ(0, 0, GenLevel?.Elevation ?? 0.0); }
        }

        public PlanViewRange GetViewRange()
        {
            return new PlanViewRange(viewRange);
        }
    }
}
