/*
 * Classifies how straight MEPCurve elements sit relative to each other: collinear, coplanar
 * parallel, coplanar crossing, perpendicular, not coplanar, and L, T or cross layouts. It judges
 * this from their center lines and cross-section sizes. Most pair checks require both elements to
 * pass IsRegularMep and IsOrthogonalTo, read each center line, and then branch. When both sections
 * are round, they compare radii or section rectangles along one direction. Otherwise
 * GetNonRoundFromTwo picks a non-round reference whose own Right or Top direction orients the
 * comparison. The L, T and cross tests first pass IsCoplanarUnparallel, then build four side lines
 * per element in the shared plane (GetProjSideLines, GetProjCornerPoints) and test their placement
 * with OnOneSide and PointsOnOneSide. AreCoplanar, IsCoplanarParallelTo, IsCoplanarPerpendicularTo
 * and IsSpatialUncoplanarTo call MepCurveRelationExtensions methods rather than this class's own,
 * so a rule changed here does not reach them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Holds no fields; each method's result depends only on its arguments, and each call builds
    /// its own planes and dictionaries.
    /// </summary>
    internal static class MepCurveRelationUtils
    {
        /// <summary>
        /// 判断参数<paramref name="elems"/>中元素的拓扑关系是否为共面，其中有一对儿元素满足
        /// <see cref="MepCurveRelationExtensions.IsCoplanarParallelTo(MEPCurve,MEPCurve,out XYZ,double,SizeType)"/>
        /// 或者
        /// <see cref="MepCurveRelationExtensions.IsCoplanarUnparallelTo(MEPCurve,MEPCurve,out XYZ,double,SizeType)"/>
        /// 。冗余设计，不建议使用，尤其是
        /// <paramref name="elems"/> 数量多时的情况。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool AreCoplanar(IEnumerable<MEPCurve> elems, double outerTolerance, SizeType st) {
            // An empty sequence is reported as not coplanar rather than vacuously coplanar.
            if (!elems.Any()) return false;

            // Materialised once so the sort below can reorder it; a single irregular element fails
            // the whole set before any geometry is read.
            var list = elems.ToList();
            if (!list.All(x => x.IsRegularMep())) return false;

            // One element is trivially coplanar, and two elements defer entirely to
            // IsUncoplanarTo, so the normal-agreement logic below runs only from three elements
            // up.
            if (elems.Count() == 1) return true;
            if (elems.Count() == 2) return !MepCurveRelationExtensions.IsUncoplanarTo(elems.First(), elems.Last(), 0, SizeType.Outside);

            // commonNml keeps the plane normal from the first non-collinear pair, and every later
            // pair must give a normal parallel to it; if one pair gives (0,0,1) and another
            // (1,0,0), the method returns false.
            XYZ nml = null, commonNml = null;

            // The element MepRoughnessComparer.Outside ranks last becomes the single reference, so
            // n elements need n−1 pair tests instead of every pair.
            list.Sort(MepRoughnessComparer.Outside);
            var most = list.Last();
            list.Remove(most);

            // Every pair test in this loop uses tolerance 0 and SizeType.Outside, whatever
            // outerTolerance and st were passed.
            foreach (var toTest in list)
            {
                // A collinear element adds no plane information and is skipped; if all elements
                // are collinear with the reference, the loop ends and the set counts as coplanar.
                if (MepCurveRelationExtensions.IsCollinearTo(toTest, most, 0, SizeType.Outside)) continue;

                // Parallel pairs are tried before crossing pairs; either yields a normal, and a
                // pair that is neither ends the check with false.
                if (MepCurveRelationExtensions.IsCoplanarParallelTo(toTest, most, out nml, 0, SizeType.Outside))
                {
                    if (commonNml == null) commonNml = nml;
                    else if (!commonNml.IsParallelTo(nml)) return false;
                }
                else if (MepCurveRelationExtensions.IsCoplanarUnparallelTo(toTest, most, out nml, 0, SizeType.Outside))
                {
                    if (commonNml == null) commonNml = nml;
                    else if (!commonNml.IsParallelTo(nml)) return false;
                }
                else return false;
            }

            // Reached only when each remaining element was collinear with the reference or gave a
            // normal parallel to the first one found.
            return true;
        }

        /// <summary>
        /// <para>
        /// 判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否共线的拓扑关系，
        /// 不考虑端末连接器的连接关系。
        /// 需要注意的是，创建立管偏移或整体偏移后得到的元素仍然为共线关系，仅在立管偏移处产生了弯头。
        /// 不适用于判断构件的偏移后的状态是否与组内偏移前一致。
        /// </para>
        /// <para>
        /// 如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白
        /// 舍弃的建议公差值是1e-9，默认公差为0。10.0.1效果下，x平移1e-9+5e-10得到的线处于错误状态；x平移1e-9得到的线处于临界状态，
        /// x平移1e-9+1e-15得到的线视为处于正确状态。
        /// </para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素</param>
        /// <param name="outerTolerance">正向公差</param>
        /// <param name="st">管线横截面尺寸使用的默认参数类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCollinearTo(MEPCurve x, MEPCurve y, double outerTolerance = 0, SizeType st = SizeType.Outside) {
            // Asserted rather than tested, so an irregular element throws here instead of
            // returning false as IsL, IsT and IsCross do.
            x.AssertRegularMep();
            y.AssertRegularMep();

            // Two quick gates run before any distance work: the pair must pass IsOrthogonalTo and
            // have parallel direction vectors.
            if (!x.IsOrthogonalTo(y)) return false;

            if (!x.GetDirectionVector().IsParallelTo(y.GetDirectionVector())) return false;

            var xIsRound = x.IsRound();
            var yIsRound = y.IsRound();
            // The tolerance sign is dropped, so −0.01 behaves like 0.01.
            outerTolerance = Math.Abs(outerTolerance);

            // When both sections are round, only the radii and the distance between the parallel
            // axes decide; section orientation plays no part.
            if (xIsRound && yIsRound) {
                // Both lines are disposed when the blocks end, so the distance is read inside
                // them.
                using (var lx = x.GetLine()) {
                    using (var ly = y.GetLine()) {
                        var distance = lx.ParallelDistance(ly);
                        var xRadius = x.GetDiameter(st) / 2d;
                        var yRadius = y.GetDiameter(st) / 2d;
                        var max = Math.Max(xRadius, yRadius);
                        var min = Math.Min(xRadius, yRadius);
                        // The smaller section must stay inside the larger one: radii 0.5 and 0.2
                        // with axes 0.3 apart give 0.3+0.2−0.5 = 0, not greater than zero, so
                        // true; at 0.31 apart the excess 0.01 beats a zero tolerance and gives
                        // false.
                        return !(distance + min - max).GreaterThan(outerTolerance, Constants.Epsilon);
                    }
                }
            }

            // At least one section is non-round; that element's own Right direction orients both
            // rectangles so their extents are compared along the same axes.
            var nonRoundMep = GetNonRoundFromTwo(x, y, out var other);
            var cross = nonRoundMep.GetSelfDirection(RevitOrient.Right);
            var nrRect = new MepSectionRectangle(nonRoundMep, cross, null, st);
            var otRect = new MepSectionRectangle(other, cross, null, st);
            // Containment is tried both ways because either element may be the larger;
            // outerTolerance widens the allowed margin.
            var b = nrRect.Contains(otRect, outerTolerance) || otRect.Contains(nrRect, outerTolerance);
            if (!b) return false;

            // Only a pair of cable trays also needs matching section facing; any other non-round
            // pair is collinear once containment holds.
            if (!(nonRoundMep is CableTray) || !(other is CableTray)) return true;

            // Two trays with the same outline are still not collinear when their Top directions
            // differ.
            var xTop = nonRoundMep.GetSelfDirection(RevitOrient.Top);
            var yTop = other.GetSelfDirection(RevitOrient.Top);
            return xTop.IsSameDirectionAs(yTop) ? true : false;
        }

        /// <summary>
        /// <para>
        /// 判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否共面平行
        /// 的拓扑关系，
        /// 不考虑端末连接器的连接关系。
        /// 需要注意的是，创建立管偏移或整体偏移后得到的元素仍然为共面平行关系，
        /// 仅在立管偏移处产生了弯头。
        /// 不适用于判断构件的偏移后的状态是否与组内偏移前一致。
        /// </para>
        /// <para>
        /// 如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白
        /// 舍弃的建议公差值是1e-9，默认公差为0。10.0.1效果下，x平移1e-9+5e-10得到的线处于错误状态；x平移1e-9得到的线处于临界状态，
        /// x平移1e-9+1e-15得到的线视为处于正确状态。
        /// </para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素</param>
        /// <param name="nml">端面相交的平面的法向量（以<paramref name="x"/>的中点为基点）</param>
        /// <param name="outerTolerance">正向公差。</param>
        /// <param name="st">管线横截面尺寸使用的默认参数类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCoplanarParallelTo(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            // As in IsCollinearTo, irregular elements throw instead of returning false.
            x.AssertRegularMep();
            y.AssertRegularMep();

            if (!x.IsOrthogonalTo(y)) {
                nml = null;
                return false;
            }

            // Parallelism here is read from the center lines rather than from GetDirectionVector.
            var lx = x.GetLine();
            var ly = y.GetLine();

            if (!lx.IsParallelTo(ly)) {
                nml = null;
                return false;
            }

            outerTolerance = Math.Abs(outerTolerance);

            // Collinear pairs are excluded first, through the extension version with
            // SizeType.Outside whatever st is, so a pair is never both collinear and coplanar
            // parallel.
            if (MepCurveRelationExtensions.IsCollinearTo(x, y, outerTolerance, SizeType.Outside)) {
                nml = null;
                return false;
            }

            var xIsRound = x.IsRound();
            var yIsRound = y.IsRound();
            // The vector between the two points from GetOverlappedPoints, crossed with x's
            // direction, becomes the axis along which the round sections are compared.
            var commonLine = lx.GetOverlappedPoints(ly);
            var commonDirVec = commonLine.Second - commonLine.First;
            if (xIsRound && yIsRound) {
                var usefulDir1 = commonDirVec.CrossProduct(lx.Direction).Normalize();
                var xI = new MepSectionRectangle(x, usefulDir1, null, st);
                var yI = new MepSectionRectangle(y, usefulDir1, null, st);

                // Clamps is tried in both orders because either section may be the enclosing one
                // along usefulDir1; failing both means not coplanar parallel.
                if (!xI.Clamps(yI, usefulDir1, outerTolerance) &&
                    !yI.Clamps(xI, usefulDir1, outerTolerance)) {
                    nml = null;
                    return false;
                }

                nml = usefulDir1.Normalize();
                return true;
            }

            // With a non-round section, that element's Right and Top directions are the two
            // candidate normals, tried in that order.
            var nonRoundMep = GetNonRoundFromTwo(x, y, out var other);
            var mJ = nonRoundMep.GetSelfDirection(RevitOrient.Right);
            var vJ = nonRoundMep.GetSelfDirection(RevitOrient.Top);

            var nI = new MepSectionRectangle(nonRoundMep, mJ, null, st);
            var oI = new MepSectionRectangle(other, mJ, null, st);
            var dirMulti1 = mJ;
            // The Right axis is decided first: if either rectangle clamps the other along it the
            // answer is final, and differing Top directions return false without the Top axis
            // being tried.
            if (nI.Clamps(oI, dirMulti1, outerTolerance) ||
                oI.Clamps(nI, dirMulti1, outerTolerance)) {
                var nnV = nonRoundMep.GetSelfDirection(RevitOrient.Top);
                var onV = other.GetSelfDirection(RevitOrient.Top);
                if (nnV.IsSameDirectionAs(onV)) {
                    nml = mJ;
                    return true;
                }

                nml = null;
                return false;
            }

            // Reached only when nothing clamps along Right; the same Top-direction rule applies,
            // and on success nml is the Top direction.
            var dirMulti2 = vJ;
            if (nI.Clamps(oI, dirMulti2, outerTolerance) ||
                oI.Clamps(nI, dirMulti2, outerTolerance)) {
                var nnV = nonRoundMep.GetSelfDirection(RevitOrient.Top);
                var onV = other.GetSelfDirection(RevitOrient.Top);
                if (nnV.IsSameDirectionAs(onV)) {
                    nml = vJ;
                    return true;
                }

                nml = null;
                return false;
            }

            // Neither axis clamps, so the pair is not coplanar parallel.
            nml = null;
            return false;
        }

        /// <summary>
        /// <para>
        /// 判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否共面相交
        /// 的拓扑关系，
        /// 不考虑端末连接器的连接关系。
        /// 需要注意的是，创建立管偏移或整体偏移后得到的元素仍然为共面相交关系，
        /// 仅在立管偏移处产生了弯头。
        /// 不适用于判断构件的偏移后的状态是否与组内偏移前一致。
        /// </para>
        /// <para>
        /// 如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白
        /// 舍弃的建议公差值是1e-9，默认公差为0。10.0.1效果下，x平移1e-9+5e-10得到的线处于错误状态；x平移1e-9得到的线处于临界状态，
        /// x平移1e-9+1e-15得到的线视为处于正确状态。
        /// </para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素</param>
        /// <param name="nml">端面相交的平面的法向量（以<paramref name="x"/>的中点为基点）</param>
        /// <param name="outerTolerance">正向公差</param>
        /// <param name="st">管线横截面尺寸使用的默认参数类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCoplanarUnparallel(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            // Irregular elements throw here, while the L, T and cross checks that call this method
            // test regularity first and return false.
            x.AssertRegularMep();
            y.AssertRegularMep();

            if (!x.IsOrthogonalTo(y)) {
                nml = null;
                return false;
            }

            var lx = x.GetLine();
            var ly = y.GetLine();

            // Parallel center lines are left to IsCoplanarParallelTo; only pairs whose directions
            // cross pass on.
            if (lx.IsParallelTo(ly)) {
                nml = null;
                return false;
            }

            var xIsRound = x.IsRound();
            var yIsRound = y.IsRound();
            outerTolerance = Math.Abs(outerTolerance);
            // dirMulti is the raw cross product of two unit directions, so its length is the sine
            // of their angle; (1,0,0) and (0,1,0) give (0,0,1). It is normalized only for the
            // returned nml.
            var dirMulti = lx.Direction.CrossProduct(ly.Direction);
            if (xIsRound && yIsRound) {
                var xI = new MepSectionRectangle(x, dirMulti, null, st);
                var yI = new MepSectionRectangle(y, dirMulti, null, st);
                // Both round sections are measured across dirMulti, the normal of the plane the
                // two directions span, and the pair passes if either clamps the other.
                if (!xI.Clamps(yI, dirMulti, outerTolerance) &&
                    !yI.Clamps(xI, dirMulti, outerTolerance)) {
                    nml = null;
                    return false;
                }

                nml = dirMulti.Normalize();
                return true;
            }

            var nonRoundMep = GetNonRoundFromTwo(x, y, out var other);
            // The non-round rectangle is built without a direction argument while the other is
            // oriented by dirMulti; both are then compared along dirMulti.
            var nI = new MepSectionRectangle(nonRoundMep, null, null, st);
            var oI = new MepSectionRectangle(other, dirMulti, null, st);
            if (!nI.Clamps(oI, dirMulti, outerTolerance) &&
                !oI.Clamps(nI, dirMulti, outerTolerance)) {
                nml = null;
                return false;
            }

            // nml follows x × y, so swapping x and y flips its sign.
            nml = dirMulti.Normalize();
            return true;
        }

        /// <summary>
        /// <para>
        /// 判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否共面垂直
        /// 的拓扑关系，
        /// 不考虑端末连接器的连接关系。
        /// 需要注意的是，创建立管偏移或整体偏移后得到的元素仍然为共面垂直关系，
        /// 仅在立管偏移处产生了弯头。
        /// 不适用于判断构件的偏移后的状态是否与组内偏移前一致。
        /// </para>
        /// <para>
        /// 如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白
        /// 舍弃的建议公差值是1e-9，默认公差为0。10.0.1效果下，x平移1e-9+5e-10得到的线处于错误状态；x平移1e-9得到的线处于临界状态，
        /// x平移1e-9+1e-15得到的线视为处于正确状态。
        /// </para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素</param>
        /// <param name="nml">端面相交的平面的法向量（以<paramref name="x"/>的中点为基点）</param>
        /// <param name="outerTolerance">正向公差。</param>
        /// <param name="st">管线横截面尺寸使用的默认参数类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCoplanarPerpendicularTo(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            // Both checks run before combining, so nml is always assigned by the coplanar check
            // and an exception from either call surfaces even when the other would fail.
            var a = x.IsCenterPerpendicularTo(y);
            // This is the MepCurveRelationExtensions crossing test, not IsCoplanarUnparallel from
            // this class.
            var b = MepCurveRelationExtensions.IsCoplanarUnparallelTo(x, y, out nml, outerTolerance, st);
            return a && b;
        }

        /// <summary>
        /// <para>
        /// 判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否空间垂直
        /// 的拓扑关系，
        /// 不考虑端末连接器的连接关系。
        /// 需要注意的是，创建立管偏移或整体偏移后得到的元素仍然为空间垂直关系，
        /// 仅在立管偏移处产生了弯头。
        /// 不适用于判断构件的偏移后的状态是否与组内偏移前一致。
        /// </para>
        /// <para>
        /// 如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白
        /// 舍弃的建议公差值是1e-9，默认公差为0。10.0.1效果下，x平移1e-9+5e-10得到的线处于错误状态；x平移1e-9得到的线处于临界状态，
        /// x平移1e-9+1e-15得到的线视为处于正确状态。
        /// </para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素</param>
        /// <param name="outerTolerance">正向公差</param>
        /// <param name="st">管线横截面尺寸使用的默认参数类型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsSpatialUncoplanarTo(
            MEPCurve x,
            MEPCurve y,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            // True only when the extension versions find the pair neither collinear, coplanar
            // parallel nor coplanar crossing; && stops at the first relation that holds and the
            // normals are discarded.
            return !MepCurveRelationExtensions.IsCollinearTo(x, y, outerTolerance, st) &&
                   !MepCurveRelationExtensions.IsCoplanarParallelTo(x, y, out _, outerTolerance, st) &&
                   !MepCurveRelationExtensions.IsCoplanarUnparallelTo(x, y, out _, outerTolerance, st);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 L 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 L 型。</para>
        /// <para>如果<paramref name="outTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="nml">共面平面的法向量参考值，如果是正常结果，<paramref name="x"/> 绕此法向量顺时针旋转
        /// 90 度经过 0~180 度可以与 <paramref name="y"/> 重合。</param>
        /// <param name="outTolerance">向外的延伸距离，默认为向内延伸，其值不能为负数。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsLCoplanar(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outTolerance = 0,
            SizeType st = SizeType.Outside) {
            // Irregular input returns false with nml null instead of throwing.
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                nml = null;
                return false;
            }

            // nml comes from the crossing test and stays set when IsL then fails, so a false
            // result can still carry a non-null normal.
            if (!IsCoplanarUnparallel(x, y, out nml, outTolerance, st)) {
                return false;
            }

            // The shape test gets st but not outTolerance.
            return IsL(x, y, st);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 L 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 L 型。</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsL(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside) {
            // Irregular elements and parallel center lines return false rather than throwing.
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                return false;
            }

            var xl = x.GetLine();
            var yl = y.GetLine();
            if (xl.IsParallelTo(yl)) {
                return false;
            }

            // If IsCenterL already accepts the center lines, the section outlines are not
            // examined.
            if (x.IsCenterL(y)) {
                return true;
            }

            // Both elements are projected into the plane their center lines share, giving four
            // side lines each: Front and Back across the ends, Left and Right along the length.
            var cp = xl.GetCoplanarPlane(yl);
            var xps = GetProjSideLines(x, cp, st);
            var yps = GetProjSideLines(y, cp, st);

            const ProjSideLine front = ProjSideLine.Front;
            const ProjSideLine back = ProjSideLine.Back;
            const ProjSideLine left = ProjSideLine.Left;
            const ProjSideLine right = ProjSideLine.Right;
            var nml = cp.Normal;

            var o11 = OnOneSide(nml, xps[left], new[] {yps[front], yps[back]});
            var o12 = OnOneSide(nml, xps[right], new[] {yps[front], yps[back]});
            var o21 = OnOneSide(nml, yps[left], new[] {xps[front], xps[back]});
            var o22 = OnOneSide(nml, yps[right], new[] {xps[front], xps[back]});
            // OnOneSide with a set of lines asks whether every endpoint of those lines lies on one
            // side of the axis when viewed along nml.
            var o31 = OnOneSide(nml, xps[left], yps.Values);
            var o32 = OnOneSide(nml, xps[right], yps.Values);
            var o41 = OnOneSide(nml, yps[left], xps.Values);
            var o42 = OnOneSide(nml, yps[right], xps.Values);

            // An L needs one long side of x with all of y's outline beside it and one long side of
            // y with all of x's outline beside it.
            return (o31 || o32) && (o41 || o42);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 T 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 T 型。</para>
        /// <para>如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="nml">共面平面的法向量参考值，如果是正常结果，<paramref name="x"/> 绕此法向量顺时针旋转
        /// 90 度经过 0~180 度可以与 <paramref name="y"/> 重合。</param>
        /// <param name="outerTolerance">向外的延伸距离，默认为向内延伸，其值不能为负数。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsTCoplanar(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            // Irregular input returns false with nml null; the crossing test below sets nml even
            // when IsT then fails.
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                nml = null;
                return false;
            }

            if (!IsCoplanarUnparallel(x, y, out nml, outerTolerance, st)) {
                return false;
            }

            // Tolerance is not forwarded; only st reaches the shape test.
            return IsT(x, y, st);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 T 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 T 型。</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsT(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside) {
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                return false;
            }

            var xl = x.GetLine();
            var yl = y.GetLine();
            if (xl.IsParallelTo(yl)) {
                return false;
            }

            // Same projection as IsL, but with no center-line shortcut, so the outline test always
            // runs.
            var cp = xl.GetCoplanarPlane(yl);
            var xps = GetProjSideLines(x, cp, st);
            var yps = GetProjSideLines(y, cp, st);

            const ProjSideLine front = ProjSideLine.Front;
            const ProjSideLine back = ProjSideLine.Back;
            const ProjSideLine left = ProjSideLine.Left;
            const ProjSideLine right = ProjSideLine.Right;
            var nml = cp.Normal;

            var o11 = OnOneSide(nml, xps[left], new[] {yps[front], yps[back]});
            var o12 = OnOneSide(nml, xps[right], new[] {yps[front], yps[back]});
            var o21 = OnOneSide(nml, yps[left], new[] {xps[front], xps[back]});
            var o22 = OnOneSide(nml, yps[right], new[] {xps[front], xps[back]});

            // The last group equals o11 || o12: y's end lines lie wholly on one side of at least
            // one long side of x, while x's end lines lie on one side of neither long side of y.
            return !o21 && !o22 && (o11 && o12 || !o11 && o12 || o11 && !o12);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 十 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 十 型。</para>
        /// <para>如果<paramref name="outerTolerance"/>取值为大于0的数，则规定判断距离大于0时公差才有效，物理意义为真正的外部空白</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="nml">共面平面的法向量参考值，如果是正常结果，<paramref name="x"/> 绕此法向量顺时针旋转
        /// 90 度经过 0~180 度可以与 <paramref name="y"/> 重合。</param>
        /// <param name="outerTolerance">向外的延伸距离，默认为向内延伸，其值不能为负数。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCrossedBy(
            MEPCurve x,
            MEPCurve y,
            out XYZ nml,
            double outerTolerance = 0,
            SizeType st = SizeType.Outside) {
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                nml = null;
                return false;
            }

            // nml is set by this crossing test whether or not IsCross then succeeds.
            if (!IsCoplanarUnparallel(x, y, out nml, outerTolerance, st)) {
                return false;
            }

            return IsCross(x, y, st);
        }

        /// <summary>
        /// <para>判断元素<paramref name="x"/>和<paramref name="y"/>的中心线是否构成 十 类型拓扑关系。</para>
        /// <para>拓扑关系具有排序性。</para>
        /// <para>适用所有元素，不适用于未创建管件的两个尺寸和曲率均不相同的管线的情况，期间相遇的端末会被视为 ∠ 型错误状态。</para>
        /// <para>不适用于判断构件偏移后不与组内偏移前状态一致的偏移后形态的 十 型。</para>
        /// </summary>
        /// <param name="x">被判断的元素。</param>
        /// <param name="y">参考判断拓扑关系的参考元素。</param>
        /// <param name="st">获取截面尺寸时的偏移关系，默认为外径/外边。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCross(MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside) {
            if (!x.IsRegularMep() || !y.IsRegularMep()) {
                return false;
            }

            var xl = x.GetLine();
            var yl = y.GetLine();
            if (xl.IsParallelTo(yl)) {
                return false;
            }

            // Same projection as IsL and IsT, giving four side lines per element in the shared
            // plane.
            var cp = xl.GetCoplanarPlane(yl);
            var xps = GetProjSideLines(x, cp, st);
            var yps = GetProjSideLines(y, cp, st);

            const ProjSideLine front = ProjSideLine.Front;
            const ProjSideLine back = ProjSideLine.Back;
            const ProjSideLine left = ProjSideLine.Left;
            const ProjSideLine right = ProjSideLine.Right;
            var nml = cp.Normal;

            var o11 = OnOneSide(nml, xps[left], new[] {yps[front], yps[back]});
            var o12 = OnOneSide(nml, xps[right], new[] {yps[front], yps[back]});
            var o21 = OnOneSide(nml, yps[left], new[] {xps[front], xps[back]});
            var o22 = OnOneSide(nml, yps[right], new[] {xps[front], xps[back]});
            // Unlike o11 to o22, these test y's Front and Back lines one at a time against each
            // long side of x.
            var o31 = OnOneSide(nml, xps[left], yps[front]);
            var o32 = OnOneSide(nml, xps[left], yps[back]);
            var o41 = OnOneSide(nml, xps[right], yps[front]);
            var o42 = OnOneSide(nml, xps[right], yps[back]);

            // o31 and o32 true with o11 false means y's Front and Back each lie on one side of x's
            // Left line but on different sides, so Left passes between them; the same is required
            // for Right and, through o21 and o22, for y's long sides across x's ends. Example: x's
            // Left at y = 0.2, y's Front wholly at y = 1, Back wholly at y = −1.
            return !o11 && !o12 && !o21 && !o22 && o31 && o32 && o41 && o42;
        }

        /// <summary>
        /// <para>求法向量。适用于任何分布情况的均分构件</para>
        /// <para>但是对于共线与平行且中心距离为 0 的情形，只会路由返回一个单一结果，不能判断角度。</para>
        /// <para>可以先调用此方法 <see cref="MepCurveRelationExtensions.GetNormal(MEPCurve,MEPCurve)"/></para>
        /// <para>当3D默认视图下 <paramref name="e1"/> (x轴)与
        /// <paramref name="e2"/> (y轴)构成单位方位时 (1,0,0)对应
        /// <paramref name="e2"/>的右侧；(1,1,0)对应正前方偏左45度的方向；
        /// (0,1,0)对应<paramref name="e2"/>的正前方。</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static XYZ GetNormal(MEPCurve e1, MEPCurve e2) {
            // The pair must be regular, in the same document and two distinct elements; each
            // assertion throws rather than returning a value.
            var pair = new List<MEPCurve> {e1, e2};
            pair.AssertRegularMeps();
            pair.AssertSameDocument();
            pair.AssertDifferentElement();

            // A pair failing IsOrthogonalTo throws NotOrthogonalException instead of yielding a
            // normal.
            if (!e1.IsOrthogonalTo(e2)) {
                throw new NotOrthogonalException();
            }

            var l1 = e1.GetLine();
            var l2 = e2.GetLine();

            // Collinear center lines span no plane, so the call throws.
            if (l1.IsCollinearTo(l2, Constants.Epsilon)) {
                throw new InvalidOperationException($"两个中心线共线的直管线无法求出参考法向量。");
            }

            var isRound1 = e1.IsRound();
            var isRound2 = e2.IsRound();
            if (isRound1 && isRound2) {
                if (l1.IsParallelTo(l2)) {
                    // The offset from l1's midpoint to l2 lies in their shared plane, so crossing
                    // it with l1's direction gives that plane's normal: l1 along (1,0,0) at the
                    // origin and l2 two units along y give (0,2,0), and (1,0,0) × (0,2,0)
                    // normalizes to (0,0,1).
                    var l1Midpoint = l1.GetMidpoint();
                    var mp2ToL1 = l1Midpoint.ShortestVectorTo(l2);
                    return l1.Direction.CrossProduct(mp2ToL1).Normalize();
                }

                // Crossing center lines give the normal of the plane their directions span,
                // following l1 × l2, so swapping the arguments flips it.
                return l1.Direction.CrossProduct(l2.Direction).Normalize();
            }

            // With a non-round section, its center line is the reference, and parallel pairs go
            // through GetSideVector instead of the raw offset.
            var nonRoundMep = GetNonRoundFromTwo(e1, e2, out var other);
            var nonRoundLine = nonRoundMep.GetLine();
            var otherLine = other.GetLine();
            if (nonRoundLine.IsParallelTo(otherLine)) {
                var pointOther = other.Midpoint();
                // GetSideVector receives the negated shortest vector from the other element's
                // midpoint to the reference line, and its result crossed with the reference
                // direction gives the normal.
                var nml = nonRoundMep.GetSideVector(-pointOther.ShortestVectorTo(nonRoundLine));
                return nonRoundLine.Direction.CrossProduct(nml).Normalize();
            }

            return nonRoundLine.Direction.CrossProduct(otherLine.Direction).Normalize();
        }

        /// <summary>
        /// Picks the non-round reference and returns the remaining element through other. A single
        /// non-round element is always chosen, two round ones throw, and two non-round ones go to
        /// GetMostRoughElem with SizeType.Outside.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out MEPCurve other) {
            x.AssertValidElement(nameof(x));
            y.AssertValidElement(nameof(y));

            if (x.IsRound() && y.IsRound()) {
                throw new InvalidOperationException("Section shapes of both elements are round.");
            }

            if (!x.IsRound() && y.IsRound()) {
                other = y;
                return x;
            }

            if (x.IsRound() && !y.IsRound()) {
                other = x;
                return y;
            }

            // The comparer's pick is matched back by id, so x is returned only when the pick
            // shares x's id, and y in every other case.
            var most = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, x, y);
            if (most.SameId(x)) {
                other = y;
                return x;
            }

            other = x;
            return y;
        }

        /// <summary>
        /// Same choice as the overload above, plus each element's center line read through GetLine.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetNonRoundFromTwo(
            MEPCurve x,
            MEPCurve y,
            out Line nonRoundLine,
            out MEPCurve other,
            out Line otherLine) {
            var result = GetNonRoundFromTwo(x, y, out other);
            otherLine = other?.GetLine();
            nonRoundLine = result?.GetLine();

            return result;
        }

        /// <summary>
        /// 迁移
        /// 此方法可多次调用，每一次调用均会创建新的数据对象。<br/>
        /// 建议后续迁移为 <see cref="ElementExtensions.GetProjectSideLines(Element)"/> 方法。
        /// </summary>
        /// <param name="e"></param>
        /// <param name="projNml"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static Dictionary<ProjSideLine, Line> GetProjSideLines(
            MEPCurve e,
            XYZ projNml,
            SizeType st) {
            // A zero normal cannot define a plane and is rejected; the plane passes through e's
            // midpoint and is disposed once the lines, built from plain points, are returned.
            e.AssertRegularMep();
            projNml.AssertNotZeroVector(nameof(e));

            using (var pln = PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint())) {
                return GetProjSideLines(e, pln, st);
            }
        }

        /// <summary>
        /// <para>迁移</para>
        /// <para>此方法可多次调用，每一次调用均会创建新的临时的
        /// ProjectSideLine。</para>
        /// <para>建议后续迁移为 <see cref="ElementExtensions.GetProjectSideLines"/> 方法。</para>
        /// </summary>
        /// <param name="e"></param>
        /// <param name="projPln"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static Dictionary<ProjSideLine, Line> GetProjSideLines(
            MEPCurve e,
            Plane projPln,
            SizeType st) {
            // Back corners sit at the center line's start and Front corners at its end, as set in
            // GetProjCornerPoints.
            var cornerPts = GetProjCornerPoints(e, projPln, st);
            var lb = cornerPts[ProjCornerPoint.LeftFront];
            var rb = cornerPts[ProjCornerPoint.RightFront];
            var lf = cornerPts[ProjCornerPoint.LeftBack];
            var rf = cornerPts[ProjCornerPoint.RightBack];

            var result = new Dictionary<ProjSideLine, Line>();
            // Front joins the end-side corners and Back the start-side ones, while Left and Right
            // each run from start side to end side, along e's direction; a zero half-width would
            // collapse Front and Back to points, which Line.CreateBound rejects.
            result.Add(ProjSideLine.Front, Line.CreateBound(lb, rb));
            result.Add(ProjSideLine.Back, Line.CreateBound(lf, rf));
            result.Add(ProjSideLine.Left, Line.CreateBound(lf, lb));
            result.Add(ProjSideLine.Right, Line.CreateBound(rf, rb));

            return result;
        }

        /// <summary>
        /// <para>迁移</para>
        /// <para>此方法可多次调用，每一次调用均会创建新的数据对象。</para>
        /// <para>建议后续迁移为 <see cref="ElementExtensions.GetProjectCornerPoints(Element)"/> 方法。</para>
        /// </summary>
        /// <param name="e"></param>
        /// <param name="projNml"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(
            MEPCurve e,
            XYZ projNml,
            SizeType st) {
            // Same plane construction as the side-line overload: normal projNml through e's
            // midpoint, disposed after the corners are computed.
            e.AssertRegularMep();
            projNml.AssertNotZeroVector(nameof(e));

            using (var pln = PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint())) {
                return GetProjCornerPoints(e, pln, st);
            }
        }

        /// <summary>
        /// <para>迁移</para>
        /// <para>此方法可多次调用，每一次调用均会创建新的数据对象。</para>
        /// <para>建议后续迁移为 <see cref="ElementExtensions.GetProjectCornerPoints"/> 方法。</para>
        /// </summary>
        /// <param name="e">只适用于 <see cref="ElementPredicates.IsRegularMep(MEPCurve)"/></param>
        /// <param name="projPln"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(
            MEPCurve e,
            Plane projPln,
            SizeType st) {
            using (var l = e.GetLine()) {
                // A center line not parallel to the plane throws rather than yielding corners.
                if (!l.IsParallelTo(projPln)) {
                    throw new InvalidOperationException("MEPCurve is not parallel to project plane.");
                }

                var direction = e.GetDirectionVector().Normalize();
                // rightVec is normal × direction: direction (1,0,0) and normal (0,0,1) give
                // (0,1,0). With a second size value of 0.5 the offset is 0.25, so a start at the
                // origin gives LeftBack (0,0.25,0) and RightBack (0,−0.25,0).
                var rightVec = projPln.Normal.CrossProduct(direction).Normalize();
                // Only Item2 of the size for the normal and rightVec pair sets the sideways
                // offset; corners are the line endpoints moved along rightVec, not projected onto
                // projPln.
                var sectSize = e.GetSectionSize(projPln.Normal, rightVec, st);
                var offset = sectSize.Item2 / 2;

                var result = new Dictionary<ProjCornerPoint, XYZ>();

                var start = l.GetEndPoint(0);
                var end = l.GetEndPoint(1);

                result.Add(ProjCornerPoint.LeftBack, start + rightVec * offset);
                result.Add(ProjCornerPoint.RightBack, start - rightVec * offset);
                result.Add(ProjCornerPoint.LeftFront, end + rightVec * offset);
                result.Add(ProjCornerPoint.RightFront, end - rightVec * offset);

                return result;
            }
        }

        /// <summary>
        /// Decides whether points lie on a single side of axis seen along projVec. The axis and the
        /// points are projected onto a plane normal to projVec through the axis origin, then each
        /// point's shortest vector to the projected axis is taken. All non-zero vectors must share
        /// one direction, and on-axis points pass or fail according to allowOnAxis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        private static bool PointsOnOneSide(
            XYZ projVec,
            Line axis,
            IEnumerable<XYZ> points,
            bool allowOnAxis = true) {
            projVec.AssertNotZeroVector(nameof(projVec));
            // Projecting along the axis would collapse it to a point, so that case throws.
            if (projVec.IsParallelTo(axis.Direction)) {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            using (var pln = PlaneRevit.CreateByNormalAndOrigin(projVec, axis.Origin)) {
                using (var ppl = axis.Project(pln)) {
                    var proj = points.Select(x => x.Project(pln));
                    // proj and otras are deferred queries; All, First and the loop each re-run the
                    // projections, all inside the using blocks while pln and ppl are still live.
                    var otras = proj.Select(x => x.ShortestVectorTo(ppl));

                    // When every point lies on the axis, including an empty set, the answer is
                    // allowOnAxis alone, which also keeps First below from throwing.
                    if (otras.All(x => x.IsZeroLength())) return allowOnAxis;

                    // The first off-axis vector fixes the side: with the axis along x, projVec
                    // (0,0,1), and points (0,1,0) and (2,3,0), both vectors point the same way in
                    // y and the result is true; adding (1,−2,0) gives one pointing the other way
                    // and false.
                    var flag = otras.First(x => !x.IsZeroLength());
                    foreach (var item in otras) {
                        if (item.IsZeroLength()) {
                            if (allowOnAxis) {
                                continue;
                            }

                            return false;
                        }

                        if (!item.IsSameDirectionAs(flag)) {
                            return false;
                        }
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// 迁移
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool OnOneSide(XYZ projVec, Line axis, Line l, bool allowOnAxis = true) {
            // Same guard as PointsOnOneSide, checked before the endpoints are gathered.
            projVec.AssertNotZeroVector(nameof(projVec));
            if (projVec.IsParallelTo(axis.Direction)) {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            // Only the two endpoints are tested; a straight segment lies between them, so that
            // settles the whole line.
            var collection = new[] {l.GetEndPoint(0), l.GetEndPoint(1)};
            return PointsOnOneSide(projVec, axis, collection, allowOnAxis);
        }

        /// <summary>
        /// 迁移
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool OnOneSide(
            XYZ projVec,
            Line axis,
            IEnumerable<Line> ls,
            bool allowOnAxis = true) {
            projVec.AssertNotZeroVector(nameof(projVec));
            if (projVec.IsParallelTo(axis.Direction)) {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            // All endpoints of all lines form one set, so true means every line lies on the same
            // side, not merely each on some side.
            var collection = new List<XYZ>();
            foreach (var l in ls) {
                collection.Add(l.GetEndPoint(0));
                collection.Add(l.GetEndPoint(1));
            }

            return PointsOnOneSide(projVec, axis, collection, allowOnAxis);
        }

        /// <summary>
        /// 迁移
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool OnTwoSides(
            XYZ projVec,
            Line axis,
            Line l1,
            Line l2,
            bool allowOnAxis = true) {
            projVec.AssertNotZeroVector(nameof(projVec));
            if (projVec.IsParallelTo(axis.Direction)) {
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            // Each line alone must lie on one side while the two together do not, which puts them
            // on opposite sides. If both lie entirely on the axis and allowOnAxis is true, o3 is
            // true and the result is false.
            var o1 = OnOneSide(projVec, axis, l1, allowOnAxis);
            var o2 = OnOneSide(projVec, axis, l2, allowOnAxis);
            var o3 = OnOneSide(projVec, axis, new[] {l1, l2}, allowOnAxis);

            return o1 && o2 && !o3;
        }
    }
}
