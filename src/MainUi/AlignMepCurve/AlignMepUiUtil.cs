/*
 * Measures horizontal and vertical MEP curves and picks reference elements so that other curves
 * can be aligned to a shared top, bottom or centre height. The horizontal helpers check that the
 * curve is regular, orthogonal and horizontal, then derive heights from the curve's line and
 * cross-section. The reference pickers sort a copy of the input with a comparer chosen by
 * alignment and insulation mode, and take the last element. The vertical helpers turn end heights
 * into offsets from a level. They move a free lower or upper end by extending or shrinking the
 * curve, and return false when they leave it as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using Wintellect.PowerCollections;

using Common;
using RevitCommon;
using MepConnection;

namespace MainUi.AlignMepCurve
{
    public static class AlignMepUiUtil
    {
        #region 水平对齐

        /// <summary>
        /// 水平管线顶的标高。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHorizontalTopElevation(this MEPCurve elem, InsulationUsage iu)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsHorizontal())
                throw new ArgumentException("管线不是水平的", "elem");

            // For a horizontal curve every point of the line has the same Z, so the origin gives
            // the centreline height; for example, origin Z 10 and half height 0.5 give a top of
            // 10.5.
            var line = elem.GetLine();

            return line.Origin.Z + AlignMepUiUtil.GetHorizontalHalfHeight(elem, iu);
        }

        /// <summary>
        /// 水平管线底的标高。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHorizontalBottomElevation(this MEPCurve elem, InsulationUsage iu)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsHorizontal())
                throw new ArgumentException("管线不是水平的", "elem");

            // Same centreline height as the top, minus the half height: origin Z 10 and half
            // height 0.5 give 9.5.
            var line = elem.GetLine();

            return line.Origin.Z - AlignMepUiUtil.GetHorizontalHalfHeight(elem, iu);
        }

        /// <summary>
        /// Returns half the vertical extent of the section, with or without insulation as the size
        /// type from iu selects. A round curve uses half its diameter, so 0.5 gives 0.25. A
        /// rectangular curve is measured across BasisZ and the horizontal axis perpendicular to its
        /// run, and half of Item1 is taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHorizontalHalfHeight(this MEPCurve elem, InsulationUsage iu)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsHorizontal())
                throw new ArgumentException("管线不是水平的", "elem");

            if (elem.IsRound())
            {
                return elem.GetDiameter(iu.ToSizeType()) / 2;
            }
            else
            {
                var zUnitVector = XYZ.BasisZ;
                // Crossing Z with the run direction gives the horizontal axis across the section,
                // and normalizing makes it a unit vector whatever the length of the direction
                // vector.
                var heightUnitVector = zUnitVector.CrossProduct(elem.GetDirectionVector()).Normalize();
                var sec = elem.GetSectionSize(
                    zUnitVector,
                    heightUnitVector,
                    iu.ToSizeType());
                return sec.Item1 / 2;
            }
        }

        /// <summary>
        /// Shares the measuring steps of GetHorizontalHalfHeight, but takes half of Item2 of the
        /// section size instead of Item1; round curves still give half the diameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetHorizontalHalfWidth(this MEPCurve elem, InsulationUsage iu)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsHorizontal())
                throw new ArgumentException("管线不是水平的", "elem");

            if (elem.IsRound())
            {
                return elem.GetDiameter(iu.ToSizeType()) / 2;
            }
            else
            {
                var zUnitVector = XYZ.BasisZ;
                var heightUnitVector = zUnitVector.CrossProduct(elem.GetDirectionVector()).Normalize();
                var sec = elem.GetSectionSize(
                    zUnitVector,
                    heightUnitVector,
                    iu.ToSizeType());
                return sec.Item2 / 2;
            }
        }

        /// <summary>
        /// The input is copied before sorting, so the caller's collection keeps its order. The
        /// result is the element that the comparer for the chosen alignment and insulation mode
        /// orders last. An empty sequence makes Last throw, and an unknown combination of align and
        /// iu throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve GetUniqueHorizontal(IEnumerable<MEPCurve> elems, InsulationUsage iu, AlignHor align)
        {
            var ret = new List<MEPCurve>(elems);
            switch (align)
            {
                case AlignHor.Center:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            ret.Sort(MepRoughnessComparer.Insulation);
                            return ret.Last();
                        case InsulationUsage.WithoutInsulation:
                            ret.Sort(MepRoughnessComparer.Outside);
                            return ret.Last();
                        default:
                            throw new InvalidOperationException("GetUniqueHorizontal");
                    }

                case AlignHor.Top:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            ret.Sort(MepHorizontalTopComparer.WithInsulation);
                            return ret.Last();
                        case InsulationUsage.WithoutInsulation:
                            ret.Sort(MepHorizontalTopComparer.WithoutInsulation);
                            return ret.Last();
                        default:
                            throw new InvalidOperationException("GetUniqueHorizontal");
                    }
                case AlignHor.Bottom:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            ret.Sort(MepHorizontalBottomComparer.WithInsulation);
                            return ret.Last();
                        case InsulationUsage.WithoutInsulation:
                            ret.Sort(MepHorizontalBottomComparer.WithoutInsulation);
                            return ret.Last();
                        default:
                            throw new InvalidOperationException("GetUniqueHorizontal");
                    }
                default:
                    throw new InvalidOperationException("GetUniqueHorizontal");
            }
        }

        /// <summary>
        /// 水平管线做为参照物体取得选值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve GetHorizontalReferElement(IEnumerable<MEPCurve> elems, AlignHor align, InsulationUsage iu)
        {
            // A null or empty input gives null here, where GetUniqueHorizontal would throw
            // instead.
            if (elems == null || !elems.Any())
                return null;

            IComparer<MEPCurve> com = null;
            switch (align)
            {
                case AlignHor.Center:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            com = MepRoughnessComparer.Insulation;
                            break;
                        case InsulationUsage.WithoutInsulation:
                            com = MepRoughnessComparer.Outside;
                            break;
                    }
                    break;
                case AlignHor.Top:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            com = MepHorizontalTopComparer.WithInsulation;
                            break;
                        case InsulationUsage.WithoutInsulation:
                            com = MepHorizontalTopComparer.WithoutInsulation;
                            break;
                    }
                    break;
                case AlignHor.Bottom:
                    switch (iu)
                    {
                        case InsulationUsage.WithInsulation:
                            com = MepHorizontalBottomComparer.WithInsulation;
                            break;
                        case InsulationUsage.WithoutInsulation:
                            com = MepHorizontalBottomComparer.WithoutInsulation;
                            break;
                    }
                    break;
            }

            // The inner switches set nothing for an iu value other than the two handled, so com
            // stays null and the message names both values.
            if (com == null)
                throw new InvalidOperationException("GetHorizontalReferElement: " + align.ToString() + " " + iu.ToString());

            // Sorting a copy leaves the caller's sequence untouched; the last element under the
            // comparer is returned.
            var es = elems.ToList();
            es.Sort(com);
            return es.Last();
        }

        /// <summary>
        /// 水平管线参照物，相对于平面的偏移值。顶，底，中心
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetHorizontalReferOffset(ElemWrap elemWrap, Level refLevel, AlignHor align, InsulationUsage iu)
        {
            elemWrap.Elem.AssertRegularMep();

            // With insulation, the insulation solid is used when one exists, and the union solid
            // is the fallback when that call returns null.
            Solid solid = iu == InsulationUsage.WithInsulation
                ? elemWrap.GetInsulationSolid(false) ?? elemWrap.GetUnionSolid(false)
                : elemWrap.GetUnionSolid(false);
            // The code reads First as the lowest point along Z and Second as the highest.
            var p2 = solid.ClosestFarthestPoints(XYZ.BasisZ, 100);
            switch (align)
            {
                case AlignHor.Center:
                    // The centre is the midpoint of the two extremes; with lowest Z 4, highest Z 6
                    // and a level at 3, the offset is 5 − 3 = 2.
                    return ((p2.First + p2.Second) / 2).Z - refLevel.Elevation;
                case AlignHor.Bottom:
                    return p2.First.Z - refLevel.Elevation;
                case AlignHor.Top:
                    return p2.Second.Z - refLevel.Elevation;
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("align", align.ToString());
            }
        }
        #endregion

        #region 垂直对齐

        /// <summary>
        /// Gives the heights of the lower and higher ends above refLevel, after mapping them
        /// through linkTran. With no transform and a level at 10, a lower end at Z 12 gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<double, double> GetVerticalReferOffsets(MEPCurve elem, Level refLevel, Transform linkTran = null)
        {
            // A null transform is replaced by Identity, so points in host coordinates pass through
            // unchanged.
            if (linkTran == null) linkTran = Transform.Identity;

            var lowerHigherEnd = elem.GetLowerHigherEnd();

            return new Pair<double, double>()
            {
                First = linkTran.OfPoint(lowerHigherEnd.First).Z - refLevel.Elevation,
                Second = linkTran.OfPoint(lowerHigherEnd.Second).Z - refLevel.Elevation
            };
        }

        /// <summary>
        /// 计算自动选择时，图元的偏移值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<double, double> CalcVerticalAutoOffsets(IEnumerable<MEPCurve> elems, Level refLevel)
        {
            // Both offsets may come from different elements: First from the element that the
            // lower-end comparer orders last, Second from the one that the higher-end comparer
            // orders last. An empty input makes Last throw.
            var ret = new Pair<double, double>();
            var ordered = elems.ToList();
            ordered.Sort(MepLowerEndComparer.Descend);
            ret.First = ordered.Last().GetLowerHigherEnd().First.Z - refLevel.Elevation;
            ordered.Sort(MepHigherEndComparer.Ascend);
            ret.Second = ordered.Last().GetLowerHigherEnd().Second.Z - refLevel.Elevation;
            return ret;
        }

        /// <summary>
        /// Moves the lower end of a vertical curve to refLevel.Elevation + offset, but only when
        /// that end is not connected. The target must also be below the upper end. Returns the
        /// result of Extend or Shrink, or false when nothing is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AlignVerticalBottom(MEPCurve elem, Level refLevel, double offset)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsVertical())
                throw new ArgumentException("管线不是竖立的");

            // Example: a level at 0 and an offset of 3 give a target of 3.
            var height = refLevel.Elevation + offset;
            var lowerHigherConn = elem.GetLowerHigherConnector();
            var lowerElevation = lowerHigherConn.First.Origin.Z;
            var higherElevation = lowerHigherConn.Second.Origin.Z;

            if (!lowerHigherConn.First.IsConnected) // 下悬空
            {
                // Requiring the target to be below the upper end keeps the lower end from being
                // moved to or past it, which would leave the curve with no length or reversed.
                if (height.LessThan(higherElevation))
                {
                    if (height.LessThan(lowerElevation))
                    {
                        // 管线在上，下移
                        var offsetVector = new XYZ(0, 0, height - lowerElevation);
                        return elem.Extend(offsetVector);
                    }
                    else if (height.GreaterThan(lowerElevation))
                    {
                        // 管线在下，上升
                        var offsetVector = new XYZ(0, 0, height - lowerElevation);
                        return elem.Shrink(offsetVector);
                    }
                    else
                    {
                        // The target equals the current lower end, so there is nothing to move.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors AlignVerticalBottom for the upper end. The upper connector must be free and the
        /// target must be above the lower end, so the top can never move down to or below the
        /// bottom.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AlignVerticalTop(MEPCurve elem, Level refLevel, double offset)
        {
            elem.AssertRegularMep();
            elem.AssertSelfOrthogonal("elem");
            if (!elem.IsVertical())
                throw new ArgumentException("管线不是竖立的");

            var height = refLevel.Elevation + offset;
            var lowerHigherConn = elem.GetLowerHigherConnector();
            var lowerElevation = lowerHigherConn.First.Origin.Z;
            var higherElevation = lowerHigherConn.Second.Origin.Z;

            if (!lowerHigherConn.Second.IsConnected) // 上悬空
            {
                if (height.GreaterThan(lowerElevation))
                {
                    if (height.GreaterThan(higherElevation))
                    {
                        // 管线在下，上升
                        var offsetVector = new XYZ(0, 0, height - higherElevation);
                        return elem.Extend(offsetVector);
                    }
                    else if (height.LessThan(higherElevation))
                    {
                        // 管线在上，下移
                        var offsetVector = new XYZ(0, 0, height - higherElevation);
                        return elem.Shrink(offsetVector);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A connected upper end is left in place so the connection is kept, and false
                // reports that nothing changed.
                return false;
            }
        }
        #endregion
    }
}
