/*
 * Orders views in two ways. Two 3D views are ranked only by projection, with orthographic before
 * perspective. Any other pair is ranked by view type through ViewTypeComparer.Default, and ties
 * fall back to ElementIdComparer.Descend.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ElementType = Autodesk.Revit.DB.ElementType;

namespace RevitCommon
{
    [Obsolete]
    #region ViewPriorityComparer
    public sealed class ViewPriorityComparer : IComparer<View>
    {
        public static ViewPriorityComparer Default { get; } = new ViewPriorityComparer();

        public int Compare(View x, View y)
        {
            if (x is View3D && y is View3D)
            {
                var xx = x as View3D;
                var yy = y as View3D;
                bool xIsPerspective = xx.IsPerspective;
                bool yIsPerspective = yy.IsPerspective;
                // When exactly one view is perspective, that view sorts after the other; two
                // perspective or two orthographic 3D views compare as equal.
                if (xIsPerspective ^ yIsPerspective)
                {
                    if (xIsPerspective)
                        return 1;
                    else
                        return -1;
                }
                else
                    return 0;
            }
            else
            {
                ViewType vtx = ViewType(x);
                ViewType vty = ViewType(y);
                var cmpDefault = ViewTypeComparer.Default.Compare(vtx, vty);
                if (cmpDefault == 0)
                {
                    return ElementIdComparer.Descend.Compare(x, y);
                }
                else
                {
                    return cmpDefault;
                }
            }
        }

        /// <summary>
        /// Null or invalid views map to ViewType.Undefined, so a pair where one side is null or not
        /// 3D still reaches the view type comparison without throwing here.
        /// </summary>
        private static ViewType ViewType(View a)
        {
            if (a == null || !a.IsValidObject)
                return Autodesk.Revit.DB.ViewType.Undefined;
            return a.ViewType;
        }
    }
    #endregion
}
