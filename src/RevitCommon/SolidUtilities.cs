/*
 * Geometry helpers for Revit solids: a validity test, lookup of planar faces by normal direction
 * or nearest cross-section, curve–face intersection points, sampling of edge points, union,
 * intersection, transformation and outline retrieval. IsValid is the shared gate: UnionSolids uses
 * it to skip unusable operands and Intersect uses it to turn an unusable Boolean result into null.
 * ClosestFarthestPoints builds on GetParamPoints, which samples points along every edge. None of
 * the methods keep state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

using Common;

using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    /// Static class, so its extension methods (UnionSolids, ApplyTransform) can be called directly
    /// on collections of solids.
    /// </summary>
    public static class SolidUtilities
    {
        /// <summary>
        /// 判断 Solid 是否为合法 Solid。包括若干判断。
        /// <para>solid.IsValidObject 是 RevitAPI 提供的判断 API，但是只能检测几何上的合法性；</para>
        /// <para>实际情况中，RevitAPI 生成的 Solid 虽然不是 null，但也会遭遇不合法的情况，所以需要结合其他测试共同判断。</para>
        /// <para>目前的测试方法是判断 Edge 和 Face 是否为空。</para>
        /// </summary>
        /// <param name="solid">Solid</param>
        /// <returns>True: 合法 | False: 不合法</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValid(Solid solid)
        {
            // A null solid counts as invalid rather than throwing, so callers can pass the raw
            // result of a Revit geometry call.
            if (solid == null)
            {
                return false;
            }
            var edges = solid.Edges;
            var faces = solid.Faces;
            // A solid that is not null but has no edges or no faces (for example an empty Boolean
            // result) is reported as invalid.
            return edges != null && !edges.IsEmpty && faces != null && !faces.IsEmpty;
        }

        /// <summary>
        /// 获得 solid 在某个方向上的截面。一般是 z 方向。
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="line"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlanarFace GetCrossSection(Solid solid, Line line, int index = 0)
        {
            solid.AssertNotNull(nameof(solid));
            line.AssertBound(nameof(line));

            // index chooses which end of the bound line is the reference point; 0 is the start
            // point and 1 is the end point.
            var endPoint = line.GetEndPoint(index);
            PlanarFace target = null;
            // num counts candidate faces found so far; the first candidate seeds dis and target,
            // and each later one replaces them only if it is closer.
            var num = 0;
            var dis = 0.0;
            foreach (var face in solid.Faces)
            {
                if (face == null)
                {
                    continue;
                }
                
                if (!(face is PlanarFace planarFace))
                {
                    continue;
                }
                // IsParallelTo accepts both same and opposite normals, so the faces on both sides
                // of the solid along the line are candidates.
                if (!planarFace.FaceNormal.IsParallelTo(line.Direction, Constants.AngleTolerance))
                {
                    continue;
                }
                // Distance is measured from the face Origin to the reference point. For example,
                // candidates at distances 2.0 and 8.0 give the face at 2.0. On a tie the face met
                // first is kept, because the comparison below is strict.
                var d = planarFace.Origin.DistanceTo(endPoint);
                if (num++ == 0)
                {
                    dis    = d;
                    target = planarFace;
                }
                else
                {
                    if (d < dis)
                    {
                        dis = d;
                        target = planarFace;
                    }
                }
            }

            // When no planar face has a normal parallel to the line, target is still null and null
            // is returned.
            if (target != null)
            {
                return target;
            }
            return null;
        }

        /// <summary>
        /// 获得 solid 中，面法方向与 normal 方向相同的面。
        /// <para>通过相同的计算方式判断面法方向与量 normal 是平行。</para>
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="normal"></param>
        /// <param name="angleTolerance">容差弧度</param>
        /// <param name="includeOpposite">是否包括反向平行的</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<PlanarFace> GetFacesByNormalDirection(Solid solid, XYZ normal, bool includeOpposite, double angleTolerance = Constants.AngleTolerance)
        {
            solid.AssertNotNull(nameof(solid));
            normal.AssertNotZeroVector(nameof(normal));

            var faces = new List<PlanarFace>();
            foreach (var obj in solid.Faces)
            {
                if (obj == null)
                {
                    continue;
                }

                if (!(obj is PlanarFace face))
                {
                    continue;
                }

                // With includeOpposite false only normals pointing the same way as normal match.
                // With true, a face whose normal points the opposite way also matches, so an
                // axis-aligned box queried with +Z yields one face or two.
                var isPara = includeOpposite
                    ? face.FaceNormal.IsParallelTo(normal, angleTolerance)
                    : face.FaceNormal.IsSameDirectionAs(normal, angleTolerance);
                if (isPara)
                {
                    faces.Add(face);
                }
            }

            return faces;
        }

        /// <summary>
        /// 获得与曲线相交的面，及其交点。
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RPair<XYZ, Face>> FacesIntersectWithCurve(Solid solid, Curve curve)
        {
            solid.AssertNotNull(nameof(solid));
            curve.AssertNotNull(nameof(curve));

            var ret = new List<RPair<XYZ, Face>>();
            foreach (Face face in solid.Faces)
            {
                // Only faces whose result is Overlap contribute; faces the curve misses or only
                // touches in another way are skipped.
                var res = face.Intersect(curve, out var arr);
                if (res == SetComparisonResult.Overlap)
                {
                    // Only the first intersection point of each face is recorded, so a curve
                    // crossing one face twice yields a single pair for that face.
                    var intersectRslt = arr[0];
                    var xyzIntersect = intersectRslt.XYZPoint;
                    var pair = RPair.Create(xyzIntersect, face);
                    ret.Add(pair);
                }
            }

            return ret;
        }

        /// <summary>
        /// 返回距离 makeSureDir 最远和最近的点 <br/>
        /// num 是等分曲线的份数
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="dir"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<XYZ, XYZ> ClosestFarthestPoints(Solid solid, XYZ dir, int num)
        {
            solid.AssertValidSolid();
            dir.AssertNotZeroVector(nameof(dir));

            // num is the number of divisions per curved edge and must be at least 1.
            if (num <= 0)
            {
                throw ExceptionHelper.ArgumentMustBePositive(nameof(num), num.ToString());
            }

            // The points come from every edge of the solid, so the extremes found are among the
            // sampled edge points, not the exact extremes of curved surfaces.
            var points = GetParamPoints(solid, num);
            var pair   = points.ClosestFarthestPoints(dir);
            return pair;
        }

        /// <summary>
        /// 获得 solid 边上的等分点。
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<XYZ> GetParamPoints(Solid solid, int num)
        {
            solid.AssertValidSolid();
            if (num <= 0)
            {
                throw ExceptionHelper.ArgumentMustBePositive(nameof(num), num.ToString());
            }

            var ret = new List<XYZ>();
            foreach (Edge edge in solid.Edges)
            {
                // Edges with no curve are skipped rather than causing an error.
                if (!(edge.AsCurve() is { } curve))
                {
                    continue;
                }

                // A straight edge needs only one division, which gives its end points, as the
                // inline comment says. No deduplication is done, so a vertex shared by several
                // edges can appear several times.
                switch (curve)
                {
                // 直线只使用两个端点即可
                case Line line:
                {
                    var param = line.GetParamPoints(1);
                    ret.AddRange(param);
                    break;
                }
                default:
                {
                    // Arcs, splines and other curves are divided into num parts, so larger num
                    // gives denser sampling of curved edges only.
                    var param = curve.GetParamPoints(num);
                    ret.AddRange(param);
                    break;
                }
                }
            }

            return ret;
        }

        /// <summary>
        /// 求数个 Solid 的并集
        /// </summary>
        /// <param name="solids"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid UnionSolids(this ICollection<Solid> solids)
        {
            solids.AssertNotNull(nameof(solids));

            // Null entries are dropped first; if nothing remains the method returns null instead
            // of an empty solid.
            var solidArr = solids.Where(ai => ai != null).ToList();
            var len      = solidArr.Count;
            if (len == 0)
            {
                return null;
            }

            // The first solid is cloned because the Boolean call below modifies its first
            // argument; working on the clone leaves the caller's solid unchanged.
            var first = SolidUtils.Clone(solidArr[0]);

            for (var i = 1; i < len; i++)
            {
                var cur = solidArr[i];
                // Later operands that fail IsValid are skipped silently. The first solid is cloned
                // without this check.
                if (!IsValid(cur))
                {
                    continue;
                }

                try
                {
                    // Solids are folded in order: for [A, B, C] the clone of A is united with B,
                    // then with C.
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(first, cur,
                        BooleanOperationsType.Union);
                }
                catch (InternalException e)
                {
                    // A failed union is reported and the loop continues, so the returned solid
                    // lacks only the operands whose union threw.
                    DiagnosticUtils.Diagnostic(e, @"API 计算 Solid 并集时发生内部异常:");
                }
            }

            return first;
        }

        /// <summary>
        /// 对所有 solid 施加 transform
        /// </summary>
        /// <param name="solidList"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Solid> ApplyTransform(this IEnumerable<Solid> solidList, Transform transform)
        {
            solidList.AssertNotNull(nameof(solidList));
            transform.AssertNotNull(nameof(transform));

            IList<Solid> ret        = new List<Solid>();
            var          isIdentity = transform.IsIdentity;
            foreach (var solid in solidList)
            {
                // For an identity transform the same solid instances are returned; otherwise each
                // entry is a new transformed solid. The order of the input is kept.
                var ns = isIdentity ? solid : SolidUtils.CreateTransformed(solid, transform);
                ret.Add(ns);
            }

            return ret;
        }

        /// <summary>
        /// 获得 Solid 交集
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid Intersect(Solid solid, Solid other)
        {
            solid.AssertNotNull(nameof(solid));
            other.AssertNotNull(nameof(other));
            if (!solid.IsValid() || !other.IsValid())
            {
                return null;
            }

            Solid ret;
            try
            {
                // ExecuteBooleanOperation produces a new solid and leaves both inputs untouched,
                // unlike the modifying variant used in UnionSolids.
                ret = BooleanOperationsUtils.ExecuteBooleanOperation(solid, other, BooleanOperationsType.Intersect);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                DiagnosticUtils.Diagnostic(e, null);
                ret = null;
            }

            // A failed operation and a result with no edges or faces (disjoint inputs) both come
            // out as null, so callers only need one null check.
            if (!IsValid(ret))
            {
                return null;
            }

            return ret;
        }

        /// <summary>
        /// 获得 Solid 的Outline
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Outline GetOutline(Solid solid)
        {
            solid.AssertNotNull(nameof(solid));
            // A solid without a bounding box gives null rather than an empty outline.
            var box = solid.GetBoundingBox();
            if (box == null)
            {
                return null;
            }

            return box.ToOutline();
        }
    }
}
