/*
 * Ranks Revit view types by a fixed priority table and compares two types by the difference of
 * their ranks, lower rank first.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    [System.Obsolete]
    public sealed class ViewTypeComparer : IComparer<ViewType>
    {
        #region Properties

        public static ViewTypeComparer Default { get; } =
            new ViewTypeComparer();

        #endregion

        #region Common

        public int Compare(ViewType x, ViewType y)
        {
            var neaX = GetPriorityIndex(x);
            var neaY = GetPriorityIndex(y);

            // Every rank is non-negative and at most int.MaxValue, so the subtraction cannot
            // overflow. Example: FloorPlan against Section gives 100001 - 1000002 = -900001, so
            // floor plans sort first.
            return neaX - neaY;
        }

        /// <summary>
        /// Ranks rise in bands: plans, then elevations and sections, details, 3D views, schedules
        /// and drafting views, sheets and legends, reports, panel and column schedules,
        /// walkthroughs and renderings, browsers, and last Internal.
        /// </summary>
        public static int GetPriorityIndex(ViewType vt)
        {
            switch (vt)
            {
                // Within a band, consecutive values fix the order, so a floor plan comes before a
                // ceiling plan.
                case ViewType.FloorPlan:
                    return 100001;
                case ViewType.CeilingPlan:
                    return 100002;
                case ViewType.EngineeringPlan:
                    return 100003;
                case ViewType.AreaPlan:
                    return 100004;
                case ViewType.Elevation:
                    return 1000001;
                case ViewType.Section:
                    return 1000002;
                case ViewType.Detail:
                    return 10000001;
                case ViewType.ThreeD:
                    return 50000000;
                case ViewType.Schedule:
                    return 80000000;
                case ViewType.DraftingView:
                    return 80000001;
                case ViewType.DrawingSheet:
                    return 90000001;
                case ViewType.Legend:
                    return 90000002;
                case ViewType.Report:
                    return 100000000;
                case ViewType.CostReport:
                    return 100000001;
                case ViewType.LoadsReport:
                    return 100000002;
                case ViewType.PresureLossReport:
                    return 100000003;
                case ViewType.PanelSchedule:
                    return 500000000;
                case ViewType.ColumnSchedule:
                    return 500000001;
                case ViewType.Walkthrough:
                    return 700000000;
                case ViewType.Rendering:
                    return 700000001;
                case ViewType.ProjectBrowser:
                    return 800000000;
                case ViewType.SystemBrowser:
                    return 800000001;
                case ViewType.Internal:
                    return 999999999;
                // Any view type not listed gets int.MaxValue and sorts last, and two unlisted
                // types compare as 0.
                default:
                    return int.MaxValue;
            }
        }

        #endregion
    }
}
