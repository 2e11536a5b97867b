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

        public override XYZ Origin
        {
            get { return new XYZ(0, 0, GenLevel?.Elevation ?? 0.0); }
        }

        public PlanViewRange GetViewRange()
        {
            return new PlanViewRange(viewRange);
        }

        public void SetViewRange(PlanViewRange newViewRange)
        {
            viewRange = new PlanViewRange(newViewRange ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(newViewRange)));
            NotifyModified();
        }
    }
}
