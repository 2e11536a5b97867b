/*
 * Orders 3D views with null or invalid views first, then perspective views before orthographic
 * ones. Pairs of orthographic views are ordered by ElementIdComparer.Descend.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    [Obsolete]
    #region View3DPriorityComparer

    public sealed class View3DPriorityComparer : IComparer<View3D>
    {
        public static View3DPriorityComparer Default { get; } = new View3DPriorityComparer();

        public int Compare(View3D x, View3D y)
        {
            bool xx = x != null && x.IsValidObject;
            bool yy = y != null && y.IsValidObject;
            // Two null or invalid views compare as equal. If only one is null or invalid, it sorts
            // first, and the projection checks below run only when both views are valid.
            if (!xx && !yy)
            {
                return 0;
            }
            else
            {
                if (!xx & yy)
                {
                    return -1;
                }
                else
                {
                    if (xx && !yy)
                    {
                        return 1;
                    }
                }
            }

            bool xIsPerspective = x.IsPerspective;
            bool yIsPerspective = y.IsPerspective;
            // Two perspective views compare as equal with no further tie-break; the element id
            // comparison decides only when both views are orthographic.
            if (xIsPerspective & yIsPerspective)
            {
                return 0;
            }
            else
            {
                if (xIsPerspective && !yIsPerspective)
                {
                    return -1;
                }
                else
                {
                    if (!xIsPerspective & yIsPerspective)
                    {
                        return 1;
                    }

                    return ElementIdComparer.Descend.Compare(x, y);
                }
            }
        }
    }
#endregion
}
