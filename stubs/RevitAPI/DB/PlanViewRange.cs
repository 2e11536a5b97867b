// Stand-in for the host's Autodesk.Revit.DB.PlanViewRange and PlanViewPlane (RevitAPI): the planes of a plan
// view's range, each a level (or a relative level) and an offset.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum PlanViewPlane
    {
        TopClipPlane = 0,
        CutPlane = 1,
        BottomClipPlane = 2,
        UnderlayBottom = 3,
        ViewDepthPlane = 4,
    }

    /// <summary>
    /// Read-only in this stub; the host's class also has SetLevelId and SetOffset to change a
    /// plane.
    /// </summary>
    public class PlanViewRange : APIObject
    {
        private readonly Dictionary<PlanViewPlane, ElementId> levels = new Dictionary<PlanViewPlane, ElementId>();
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();

        /// <summary>The host's default range: top 2300 mm, cut 1200 mm, bottom and depth at the view's level.</summary>
        internal PlanViewRange()
        {
            foreach (PlanViewPlane plane in new[] { PlanViewPlane.TopClipPlane, PlanViewPlane.CutPlane, PlanViewPlane.BottomClipPlane, PlanViewPlane.ViewDepthPlane })
            {
                levels[plane] = Current;
                offsets[plane] = 0.0;
            }
            offsets[PlanViewPlane.TopClipPlane] = 2300 / 304.8;
            offsets[PlanViewPlane.CutPlane] = 1200 / 304.8;
        }

        internal PlanViewRange(PlanViewRange other)
        {
            levels = new Dictionary<PlanViewPlane, ElementId>(other.levels);
            offsets = new Dictionary<PlanViewPlane, double>(other.offsets);
        }

        public static ElementId Current
        {
            get { return new ElementId(-2); }
        }

        public static ElementId LevelAbove
        {
            get { return new ElementId(-3); }
        }

        public static ElementId LevelBelow
        {
            get { return new ElementId(-4); }
        }

        public static ElementId Unlimited
        {
            get { return new ElementId(-5); }
        }

        public ElementId GetLevelId(PlanViewPlane planViewPlane)
        {
            return levels.TryGetValue(planViewPlane, out ElementId id) ? id : ElementId.InvalidElementId;
        }

        public double GetOffset(PlanViewPlane planViewPlane)
        {
            return offsets.TryGetValue(planViewPlane, out double offset) ? offset : 0.0;
        }
    }
}
