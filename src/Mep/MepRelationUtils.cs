/*
 * Classifies how straight, regular MEP curves sit relative to one another: collinear, coplanar and
 * parallel, coplanar but not parallel, L, T or cross joints, plus a reference normal for a pair.
 * The pairwise tests first check regularity, mutual orthogonality and whether the centre lines are
 * parallel. They then pick the non-round member (or the rougher one) with GetNonRoundFromTwo and
 * compare MepSectionRectangle cross-sections built along a shared orientation. The joint tests
 * project both members onto the plane of their centre lines as four edge lines
 * (GetProjCornerPoints, then GetProjSideLines). They then ask which edges lie wholly on one side
 * of which, through OnOneSide and PointsOnOneSide. No state is kept between calls.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using RevitCommon;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Electrical;
using Wintellect.PowerCollections;

namespace Mep
{
    /// <summary>
    /// 风管拓扑工具。
    /// </summary>
    static internal class MepRelationUtils
    {
        /// <summary>
        /// 判断 <see cref="MEPCurve"/> 们是否在同一平面上。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool AreCoplanar(IEnumerable<MEPCurve> elems, double outerTolerance, SizeType st)
        {
            // An empty sequence counts as not coplanar, so callers get false rather than a vacuous
            // true.
            if (!elems.Any()) { return false; }

            var elemList = elems.ToList();

            // A single irregular member makes the whole group fail before any geometry is
            // computed.
            if (!elemList.All(x => x.IsRegularMep())) { return false; }

            if (elems.Count() == 1) { return true; }

            // Two members are coplanar exactly when the uncoplanar test reports false, so the
            // reference-based loop below is only needed for three or more.
            if (elems.Count() == 2) { return elems.First().IsUncoplanarTo(elems.Last(), 0, SizeType.Outside) == false; }

            Debug.Assert(elems.Count() > 2);

            XYZ nml = null;
            XYZ nmlRef = null;

            // After sorting with the outside-size roughness comparer, the last element becomes the
            // reference that every other member is compared against.
            elemList.Sort(MepRoughnessComparer.Outside);

            var last = elemList.Last();
            elemList.Remove(last);


            // Each remaining member must either be collinear with the reference, or share with it
            // a plane whose normal is parallel to the first normal found; any other relation
            // returns false at once.
            foreach (var item in elemList)
            {
                // A collinear member lies in every plane through the reference, so it adds no
                // normal and cannot break coplanarity.
                if (item.IsCollinearTo(last, 0, SizeType.Outside))
                {
                    continue;
                }

                if (item.IsCoplanarParallelTo(last, out nml, 0, SizeType.Outside))
                {
                    // The first normal met becomes the group normal; later normals only need to be
                    // parallel to it, so opposite signs still match.
                    if (nmlRef is null)
                    {
                        nmlRef = nml;
                        continue;
                    }
                    else
                    {
                        if (nmlRef.IsParallelTo(nml))
                        {
                            continue;
                        }
                        return false;
                    }

                }
                else if (item.IsCoplanarUnparallelTo(last, out nml, 0, SizeType.Outside))
                {
                    // This branch keeps the same rule as the parallel case, so parallel and
                    // crossing members can mix as long as all their normals agree.
                    if (nmlRef is null)
                    {
                        nmlRef = nml;
                        continue;
                    }
                    else
                    {
                        if (nmlRef.IsParallelTo(nml))
                        {
                            continue;
                        }
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // This is also reached when every member is collinear with the reference, in which
            // case nmlRef is still null.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCollinearTo(MEPCurve x, MEPCurve y, double outerTolerance = 0, SizeType st = SizeType.Outside)
        {
            x.AssertRegularMep();
            y.AssertRegularMep();

            {
                // Both members must pass the mutual orthogonality check and have parallel
                // direction vectors before any size comparison is made.
                if (!x.IsOrthogonalTo(y)) { return false; }
                if (!x.GetDirectionVector().IsParallelTo(y.GetDirectionVector())) { return false; }
            }

            bool xIsRound = x.IsRound();
            bool yIsRound = y.IsRound();

            // The tolerance is made non-negative so that a negative argument loosens nothing.
            outerTolerance = Math.Abs(outerTolerance);

            if (xIsRound && yIsRound)
            {
                using (var lx = x.GetLine())
                using (var ly = y.GetLine())
                {
                    // For two round members, the gap between their parallel axes decides the
                    // result: the smaller circle must fit inside the larger one within the
                    // tolerance.
                    var dist = lx.ParallelDistance(ly);
                    var xRadius = x.GetDiameter(st) / 2;
                    var yRadius = y.GetDiameter(st) / 2;
                    var largerRadius = Math.Max(xRadius, yRadius);
                    var smallerRadius = Math.Min(xRadius, yRadius);

                    // Example: radii 0.5 and 0.3 with axis gap 0.1 give 0.1+0.3-0.5 = -0.1, so
                    // they are collinear; a gap of 0.3 gives 0.1, which is above a zero tolerance,
                    // so they are not.
                    if ((dist + smallerRadius - largerRadius).GreaterThan(outerTolerance)) { return false; }

                    return true;
                }
            }

            // With at least one non-round member, the non-round (or rougher) one sets the
            // right-hand orientation that both section rectangles use.
            var nonRound = GetNonRoundFromTwo(x, y, out var r);

            var nDir = nonRound.GetSelfDirection(RevitOrient.Right);
            var ns = new MepSectionRectangle(nonRound, nDir, null, st);
            var rs = new MepSectionRectangle(r, nDir, null, st);

            // The test is collinear when either section contains the other within the tolerance,
            // whichever one is larger.
            if (ns.Contains(rs, outerTolerance) || rs.Contains(ns, outerTolerance))
            {
                if (nonRound is CableTray && r is CableTray)
                {
                    // 桥架顶面边长小于底面，它们如果平行则高度不等是必然的。
                    var nTop = nonRound.GetSelfDirection(RevitOrient.Top);
                    var rTop = r.GetSelfDirection(RevitOrient.Top);
                    // For two cable trays, a contained section is not enough; their top directions
                    // must also agree.
                    return nTop.IsSameDirectionAs(rTop);
                }
                return true;
            }


            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCoplanarParallelTo(MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
        {
            x.AssertRegularMep();
            y.AssertRegularMep();

            // Non-orthogonal or non-parallel pairs leave nml null and return false before any
            // section is built.
            if (!x.IsOrthogonalTo(y))
            {
                nml = null; return false;
            }

            var xl = x.GetLine();
            var yl = y.GetLine();

            if (!xl.IsParallelTo(yl))
            {
                nml = null; return false;
            }

            outerTolerance = Math.Abs(outerTolerance);

            // A collinear pair is excluded here so that collinear and coplanar-parallel stay
            // mutually exclusive; this check always uses outside size, whatever st is.
            if (MepCurveRelationExt.IsCollinearTo(x, y, outerTolerance, SizeType.Outside))
            {
                nml = null; return false;
            }

            var xIsRound = x.IsRound();
            var yIsRound = y.IsRound();

            // vec runs across from x's origin to y's centre line, so together with the shared
            // direction it spans the plane holding both lines.
            var vec = xl.Origin.ShortestVectorTo(yl);

            if (xIsRound && yIsRound)
            {
                // v, xl 叉乘算出的向量与二者平行。
                var v = vec.CrossProduct(xl.Direction).Normalize();

                {
                    var xs = new MepSectionRectangle(x, v, null, st);
                    var ys = new MepSectionRectangle(y, v, null, st);

                    if (xs.Clamps(ys, v, outerTolerance) || ys.Clamps(xs, v, outerTolerance))
                    {
                        nml = v.Normalize();
                        return true;
                    }
                    nml = null;
                    return false;
                }
            }

            // With a non-round member, its right side is tried first and then its top; the first
            // orientation along which the sections clamp decides the result.
            var nonRound = GetNonRoundFromTwo(x, y, out var r);

            var rightOrient = nonRound.GetSelfDirection(RevitOrient.Right);
            var topOrient = nonRound.GetSelfDirection(RevitOrient.Top);

            {
                var ns = new MepSectionRectangle(nonRound, rightOrient, null, st);
                var rs = new MepSectionRectangle(r, rightOrient, null, st);

                if (ns.Clamps(rs, rightOrient, outerTolerance) || rs.Clamps(ns, rightOrient, outerTolerance))
                {
                    var topOfNonRound = nonRound.GetSelfDirection(RevitOrient.Top);
                    var topOfR = r.GetSelfDirection(RevitOrient.Top);
                    // Clamping along the right side also requires both members' top directions to
                    // agree; if they differ the method returns false without trying the top
                    // orientation.
                    if (topOfNonRound.IsSameDirectionAs(topOfR)) { nml = rightOrient; return true; }
                    nml = null;
                    return false;
                }
            }

            {
                // Reached only when the right-side orientation did not clamp; the top orientation
                // gets the same clamp and top-agreement test.
                var ns = new MepSectionRectangle(nonRound, topOrient, null, st);
                var rs = new MepSectionRectangle(r, topOrient, null, st);

                if (ns.Clamps(rs, topOrient, outerTolerance) || rs.Clamps(ns, topOrient, outerTolerance))
                {
                    var topOfNonRound = nonRound.GetSelfDirection(RevitOrient.Top);
                    var topOfR = r.GetSelfDirection(RevitOrient.Top);

                    if (topOfNonRound.IsSameDirectionAs(topOfR)) { nml = topOrient; return true; }
                    nml = null;
                    return false;
                }
            }

            // Neither orientation clamped, so the parallel pair is treated as not coplanar.
            nml = null;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCoplanarUnparallel(MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
        {
            x.AssertRegularMep();
            y.AssertRegularMep();

            if (!x.IsOrthogonalTo(y))
            {
                nml = null;
                return false;
            }

            var xl = x.GetLine();
            var yl = y.GetLine();

            // Parallel centre lines belong to IsCoplanarParallelTo; this method handles only pairs
            // whose directions differ.
            if (xl.IsParallelTo(yl))
            {
                nml = null;
                return false;
            }

            var xIsRound = x.IsRound();
            var yIsRound = y.IsRound();

            outerTolerance = Math.Abs(outerTolerance);
            // The cross product of the two directions is normal to the plane both directions lie
            // in; it is not normalized until it is returned.
            var n = xl.Direction.CrossProduct(yl.Direction);

            if (xIsRound && yIsRound)
            {
                {
                    var xs = new MepSectionRectangle(x, n, null, st);
                    var ys = new MepSectionRectangle(y, n, null, st);

                    if (xs.Clamps(ys, n, outerTolerance) || ys.Clamps(xs, n, outerTolerance))
                    {
                        nml = n.Normalize();
                        return true;
                    }

                    nml = null;
                    return false;
                }
            }

            var nonRound = GetNonRoundFromTwo(x, y, out var r);

            {
                // The non-round section is built with no orientation argument, while the round one
                // uses n; the clamp test then compares both along n.
                var ns = new MepSectionRectangle(nonRound, null, null, st);
                var rs = new MepSectionRectangle(r, n, null, st);

                if (ns.Clamps(rs, n, outerTolerance) || rs.Clamps(ns, n, outerTolerance))
                {
                    nml = n.Normalize();
                    return true;
                }
                nml = null;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCoplanarPerpendicularTo(MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0d, SizeType st = SizeType.Outside)
        {
            // Both checks always run, so nml is always set by the second call even when the centre
            // lines are not perpendicular.
            var b1 = x.IsCenterPerpendicularTo(y);
            var b2 = x.IsCoplanarUnparallelTo(y, out nml, outerTolerance, st);
            return b1 && b2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsSpatialUncoplanarTo(MEPCurve x, MEPCurve y, double outerTolerance = 0d, SizeType st = SizeType.Outside)
        {
            // True only when none of the three coplanar relations holds; the checks short-circuit
            // at the first one that is true.
            return x.IsCollinearTo(y, outerTolerance, st) == false
                && x.IsCoplanarParallelTo(y, out var _, outerTolerance, st) == false
                && x.IsCoplanarUnparallelTo(y, out var __, outerTolerance, st) == false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsLCoplanar(MEPCurve x, MEPCurve y, out XYZ nml, double outTolerance = 0d, SizeType st = SizeType.Outside)
        {
            if (!x.IsRegularMep() || !y.IsRegularMep()) { nml = null; return false; }

            // nml comes from the coplanar check and stays set even when the L-shape test that
            // follows fails.
            if (!IsCoplanarUnparallel(x, y, out nml, outTolerance, st))
            {
                return false;
            }

            return IsL(x, y, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsL(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
        {
            if (!x.IsRegularMep() || !y.IsRegularMep()) { return false; }

            var xl = x.GetLine();
            var yl = y.GetLine();

            if (xl.IsParallelTo(yl)) { return false; }

            // If the centre lines already form an L, no edge projection is needed.
            if (!x.IsCenterL(y))
            {
                // Both members are projected onto the plane of their centre lines, giving each
                // four edges: Front and Back across the ends, and Left and Right along the length.
                var projPln = xl.GetCoplanarPlane(yl);
                var dicX = GetProjSideLines(x, projPln, st);
                var dicY = GetProjSideLines(y, projPln, st);

                var front = ProjSideLine.Front;
                var back = ProjSideLine.Back;
                var left = ProjSideLine.Left;
                var right = ProjSideLine.Right;

                var nml = projPln.Normal;
                var onSide = OnOneSide(nml, dicX[left], new[] { dicY[front], dicY[back] });
                var onSide2 = OnOneSide(nml, dicX[right], new[] { dicY[front], dicY[back] });
                var onSide3 = OnOneSide(nml, dicY[left], new[] { dicX[front], dicX[back] });
                var onSide4 = OnOneSide(nml, dicY[right], new[] { dicX[front], dicX[back] });


                // Each flag asks whether all four edges of one member lie on one side of one side
                // edge of the other, with touching allowed.
                var onSideToSide = OnOneSide(nml, dicX[left], dicY.Values);
                var onSideToSide2 = OnOneSide(nml, dicX[right], dicY.Values);
                var onSideToSide3 = OnOneSide(nml, dicY[left], dicX.Values);
                var onSideToSide4 = OnOneSide(nml, dicY[right], dicX.Values);

                // An L needs each member to stay wholly beside one of the other's side edges, so
                // neither outline cuts across the other.
                var r1 = (onSideToSide || onSideToSide2) && (onSideToSide3 || onSideToSide4);

                return r1;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsTCoplanar(MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0d, SizeType st = SizeType.Outside)
        {
            // nml is assigned on every path, either null here or from the coplanar check.
            if (!x.IsRegularMep() || !y.IsRegularMep())
            {
                nml = null;
                return false;
            }

            if (!IsCoplanarUnparallel(x, y, out nml, outerTolerance, st))
            {
                return false;
            }

            // Argument order matters: x is the through member and y the branch that ends at it.
            return IsT(x, y, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsT(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
        {
            if (!x.IsRegularMep() || !y.IsRegularMep()) { return false; }

            var xl = x.GetLine();
            var yl = y.GetLine();

            if (xl.IsParallelTo(yl)) { return false; }

            var projPln = xl.GetCoplanarPlane(yl);
            var dicX = GetProjSideLines(x, projPln, st);
            var dicY = GetProjSideLines(y, projPln, st);

            var front = ProjSideLine.Front;
            var back = ProjSideLine.Back;
            var left = ProjSideLine.Left;
            var right = ProjSideLine.Right;

            var nml = projPln.Normal;
            // onSide and onSide2 ask whether y's two end edges lie together on one side of x's
            // left or right edge; onSide3 and onSide4 ask the same of x's end edges against y's
            // side edges.
            var onSide = OnOneSide(nml, dicX[left], new[] { dicY[front], dicY[back] });
            var onSide2 = OnOneSide(nml, dicX[right], new[] { dicY[front], dicY[back] });
            var onSide3 = OnOneSide(nml, dicY[left], new[] { dicX[front], dicX[back] });
            var onSide4 = OnOneSide(nml, dicY[right], new[] { dicX[front], dicX[back] });

            // If x's ends both lie beside one of y's side edges, x does not pass through y's band,
            // so this is not a T with x as the bar.
            if (onSide3 || onSide4) { return false; }

            // This expression reduces to onSide || onSide2: y's end edges sit together beside at
            // least one side edge of x.
            return (onSide && onSide2) || (onSide && !onSide2) || (!onSide && onSide2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCrossedBy(MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
        {
            if (!x.IsRegularMep() || !y.IsRegularMep())
            {
                nml = null;
                return false;
            }

            // As with the L and T variants, a failed shape test still leaves nml set by the
            // coplanar check.
            if (!IsCoplanarUnparallel(x, y, out nml, outerTolerance, st))
            {
                return false;
            }

            return IsCross(x, y, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool IsCross(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
        {
            if (!x.IsRegularMep() || !y.IsRegularMep()) { return false; }

            var xl = x.GetLine();
            var yl = y.GetLine();

            if (xl.IsParallelTo(yl)) { return false; }

            var projPln = xl.GetCoplanarPlane(yl);
            var dicX = GetProjSideLines(x, projPln, st);
            var dicY = GetProjSideLines(y, projPln, st);

            var front = ProjSideLine.Front;
            var back = ProjSideLine.Back;
            var left = ProjSideLine.Left;
            var right = ProjSideLine.Right;

            var nml = projPln.Normal;
            var onSide = OnOneSide(nml, dicX[left], new[] { dicY[front], dicY[back] });
            var onSide2 = OnOneSide(nml, dicX[right], new[] { dicY[front], dicY[back] });
            var onSide3 = OnOneSide(nml, dicY[left], new[] { dicX[front], dicX[back] });
            var onSide4 = OnOneSide(nml, dicY[right], new[] { dicX[front], dicX[back] });

            // A cross is rejected when either member's end edges lie together beside one side edge
            // of the other, which covers the L and T layouts.
            if (onSide || onSide2 || onSide3 || onSide4)
            {
                return false;
            }

            // Each end edge of y on its own must not be cut by either side line of x; this check
            // uses single lines, not the pair of edges.
            var onSide5 = OnOneSide(nml, dicX[left], dicY[front]);
            var onSide6 = OnOneSide(nml, dicX[left], dicY[back]);
            var onSide7 = OnOneSide(nml, dicX[right], dicY[front]);
            var onSide8 = OnOneSide(nml, dicX[right], dicY[back]);

            if (!(onSide5 && onSide6 && onSide7 && onSide8))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取两个管线的参考法向量。
        /// </summary>
        /// <param name="e1">物理管线或电缆桥架。</param>
        /// <param name="e2">物理管线或电缆桥架。</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="e1"/> 或 <paramref name="e2"/> 为 <see langword="null"/> .
        /// </exception>
        /// <exception cref="NotMepCurveException">
        /// <paramref name="e1"/> 或 <paramref name="e2"/> 不是物理管线或电缆桥架。
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 具有同样的 <see cref="ElementId"/> .
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 的中心线方向共线。
        /// </exception>
        /// <exception cref="NotOrthogonalException">
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 是不水平垂直 <see cref="MEPCurve"/>.
        /// </exception>
        /// <returns>
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 的中心线是平行的：返回一个主法向量。
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 的中心线相交：返回唯一的一个法向量。
        /// <paramref name="e1"/> 与 <paramref name="e2"/> 的中心线异面垂直：若刚性成分较多的那个的下的水平单位向量
        /// 与其另一个的路由主轴方向水平单位向量垂直，则返回与另一个的路由主轴方向一致的向量，否则返回反向量。
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal XYZ GetNormal(MEPCurve e1, MEPCurve e2)
        {
            // The asserts run on both elements together, so null, non-regular, different-document
            // or same-element input fails before any geometry is read.
            var elems = new List<MEPCurve>() { e1, e2 };

            elems.AssertRegularMeps();
            elems.AssertSameDocument();
            elems.AssertDifferentElement();

            if (!e1.IsOrthogonalTo(e2)) { throw new NotOrthogonalException(); }

            var l1 = e1.GetLine();
            var l2 = e2.GetLine();

            // Collinear centre lines span no single plane, so no normal can be derived and the
            // call throws.
            if (l1.IsCollinearTo(l2))
            {
                throw new InvalidOperationException("两个中心线共线的直管线无法求出参考法向量。");
            }

            bool e1IsRound = e1.IsRound();
            bool e2IsRound = e2.IsRound();

            if (e1IsRound && e2IsRound)
            {
                if (l1.IsParallelTo(l2))
                {
                    // For parallel round members, the normal is built from the direction and the
                    // vector from l1's midpoint (normalized parameter 0.5) to l2, which is normal
                    // to the plane holding both lines.
                    var middlePoint = l1.Evaluate(0.5, true);
                    var vec = middlePoint.ShortestVectorTo(l2);
                    return l1.Direction.CrossProduct(vec).Normalize();
                }
                else
                {
                    // For non-parallel round members, the cross product of the two directions
                    // gives the one normal shared by both.
                    return l1.Direction.CrossProduct(l2.Direction).Normalize();
                }
            }

            var nonRound = GetNonRoundFromTwo(e1, e2, out var r);
            var nl1 = nonRound.GetLine();
            var nl2 = r.GetLine();

            if (nl1.IsParallelTo(nl2))
            {
                // For parallel pairs with a non-round member, the negated shortest vector from r's
                // midpoint to nl1 is passed to GetSideVector, and the normal is nl1's direction
                // crossed with the returned side vector.
                var projTarget = r.Midpoint();
                var vec = nonRound.GetSideVector(-projTarget.ShortestVectorTo(nl1));

                return nl1.Direction.CrossProduct(vec).Normalize();
            }
            else
            {
                return nl1.Direction.CrossProduct(nl2.Direction).Normalize();
            }
        }

        /// <summary>
        /// 从两个中，找出物理界面不是圆形的那一个。
        /// </summary>
        /// <exception cref="InvalidOperationException">两个 <see cref="MEPCurve"/> 都是Round.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="x"/> 或 <paramref name="y"/> 为 <see langword="null"/> .</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y,
            out MEPCurve other)
        {
            x.AssertValidElement("x");
            y.AssertValidElement("y");

            // Exactly one non-round member is returned directly; two round members cannot be
            // ranked, so the call throws.
            if (x.IsRound() && y.IsRound())
            {
                throw new InvalidOperationException("Section shapes of both elements are round.");
            }

            if (!x.IsRound() && y.IsRound())
            {
                other = y;
                return x;
            }

            if (x.IsRound() && !y.IsRound())
            {
                other = x;
                return y;
            }

            // When both are non-round, the rougher one by outside size is returned; if it does not
            // match x by id, y is returned.
            var mostRough = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, x, y);

            if (mostRough.SameId(x))
            {
                other = y;
                return x;
            }

            other = x;
            return y;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y,
            out Line nonRoundLine, out MEPCurve other, out Line otherLine)
        {
            // Line-returning overload: it adds both centre lines to the same selection.
            var nonRound = GetNonRoundFromTwo(x, y, out var _other);
            other = _other;
            otherLine = _other == null ? null : _other.GetLine();
            nonRoundLine = nonRound == null ? null : nonRound.GetLine();
            return nonRound;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal Dictionary<ProjSideLine, Line> GetProjSideLines(MEPCurve e, XYZ projNml, SizeType st)
        {
            e.AssertRegularMep();
            projNml.AssertNotZeroVector("e");

            // The projection plane passes through e's midpoint with the given normal, and it is
            // disposed once the edge lines have been built.
            using (var pln = PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint()))
            {
                return GetProjSideLines(e, pln, st);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal Dictionary<ProjSideLine, Line> GetProjSideLines(MEPCurve e, Plane projPln, SizeType st)
        {
            // The corners join up into a rectangle: Front and Back across the ends at endpoint 1
            // and endpoint 0, Left and Right along the length from endpoint 0 to endpoint 1.
            var dic = GetProjCornerPoints(e, projPln, st);

            var first = dic[ProjCornerPoint.LeftFront];
            var second = dic[ProjCornerPoint.RightFront];
            var third = dic[ProjCornerPoint.LeftBack];
            var fourth = dic[ProjCornerPoint.RightBack];

            var result = new Dictionary<ProjSideLine, Line>();
            result.Add(ProjSideLine.Front, Line.CreateBound(first, second));
            result.Add(ProjSideLine.Back, Line.CreateBound(third, fourth));
            result.Add(ProjSideLine.Left, Line.CreateBound(third, first));
            result.Add(ProjSideLine.Right, Line.CreateBound(fourth, second));
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(MEPCurve e, XYZ projNml, SizeType st)
        {
            e.AssertRegularMep();
            projNml.AssertNotZeroVector("e");

            using (var projPln = PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint()))
            {
                return GetProjCornerPoints(e, projPln, st);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(MEPCurve e, Plane projPln, SizeType st)
        {
            using (var l = e.GetLine())
            {
                // The member must be parallel to the plane; otherwise its footprint is not a
                // rectangle in that plane.
                if (!l.IsParallelTo(projPln)) { throw new InvalidOperationException("MEPCurve is not parallel to project plane."); }

                XYZ front = e.GetDirectionVector().Normalize();
                // left = normal × front lies in the plane and runs across the member; for a line
                // along +X on a plane with normal +Z it is +Y.
                XYZ left = projPln.Normal.CrossProduct(front).Normalize();

                // The half-width d comes from the second size component measured along the plane
                // normal and left, using the requested size type.
                var dim = e.GetSectionSize(projPln.Normal, left, st);

                double d = dim.Item2 / 2;

                var dic = new Dictionary<ProjCornerPoint, XYZ>();

                // Corners are offset from the centre line's own endpoints rather than projected,
                // so they sit in a plane parallel to projPln at the line's height.
                var leftBack = l.GetEndPoint(0);
                var rightBack = l.GetEndPoint(1);

                // Example: the line (0,0,0)-(10,0,0) with d=1 gives LeftBack (0,1,0), RightBack
                // (0,-1,0), LeftFront (10,1,0) and RightFront (10,-1,0).
                dic.Add(ProjCornerPoint.LeftBack, leftBack + left * d);
                dic.Add(ProjCornerPoint.RightBack, leftBack - left * d);
                dic.Add(ProjCornerPoint.LeftFront, rightBack + left * d);
                dic.Add(ProjCornerPoint.RightFront, rightBack - left * d);

                return dic;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool PointsOnOneSide(XYZ projVec, Line axis, IEnumerable<XYZ> ls, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");

            // A projection vector parallel to the axis would collapse the projected axis to a
            // point, so the call is refused.
            if (projVec.IsParallelTo(axis.Direction))
            {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            using (var projPlane = PlaneRevit.CreateByNormalAndOrigin(projVec, axis.Origin))
            using (var axisProj = axis.Project(projPlane))
            {

                // Points and axis are flattened onto the plane normal to projVec through the axis
                // origin, and each point's offset to the projected axis gives its side.
                var coes = from p in ls select p.Project(projPlane);
                var vecs = from p in coes select p.ShortestVectorTo(axisProj);

                // If every point lies on the axis, the result is allowOnAxis alone, so an empty
                // point set also returns allowOnAxis.
                if (vecs.All(x => x.IsZeroLength()))
                {
                    return allowOnAxis;
                }

                // The first off-axis offset sets the reference side; every other off-axis offset
                // must point the same way.
                var half = vecs.First(x => !x.IsZeroLength());

                foreach (var item in vecs)
                {
                    if (item.IsZeroLength())
                    {
                        // Points on the axis are skipped when allowOnAxis is true and fail the
                        // whole test otherwise.
                        if (allowOnAxis) { continue; }
                        else { return false; }
                    }

                    if (item.IsSameDirectionAs(half) == false)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool OnOneSide(XYZ projVec, Line axis, Line l, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");

            if (projVec.IsParallelTo(axis.Direction))
            {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            // Only the two endpoints are tested, which is enough for a straight bound line to
            // decide its side.
            var points = new XYZ[] { l.GetEndPoint(0), l.GetEndPoint(1) };
            return PointsOnOneSide(projVec, axis, points, allowOnAxis);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool OnOneSide(XYZ projVec, Line axis, IEnumerable<Line> ls, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");

            if (projVec.IsParallelTo(axis.Direction))
            {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            var list = new List<XYZ>();

            // The endpoints of every line are pooled, so the result holds only if all lines
            // together lie on one side.
            foreach (var l in ls)
            {
                list.Add(l.GetEndPoint(0));
                list.Add(l.GetEndPoint(1));
            }

            return PointsOnOneSide(projVec, axis, list, allowOnAxis);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static internal bool OnTwoSides(XYZ projVec, Line axis, Line l1, Line l2, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");

            if (projVec.IsParallelTo(axis.Direction))
            {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            var onSide = OnOneSide(projVec, axis, l1, allowOnAxis);
            var onSide2 = OnOneSide(projVec, axis, l2, allowOnAxis);
            var onSide3 = OnOneSide(projVec, axis, new[] { l1, l2 }, allowOnAxis);
            // True when l1 and l2 each lie on one side but not together, i.e. they are on opposite
            // sides of the axis.
            return (onSide && onSide2) && onSide3 == false;
        }
    }
}
