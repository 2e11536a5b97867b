/*
 * Extension methods on Revit MEP curves that measure a curve's section size, get its centerline
 * direction, classify how two centerlines meet, find where a line crosses the element's solid
 * faces, and look up the curve's type or an insulation or lining's host. Several methods first
 * replace an insulation or lining with its host curve, so sizes, geometry and type come from the
 * host. The parallel, perpendicular and projected-size methods all build on GetDirectionVector. No
 * state is shared between calls; each one reads the element and its document directly.
 */
namespace Mep {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Common;
    using RevitCommon;

    internal static class MepCurveUtils {
        /// <summary>
        /// 管线的粗度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSelfRoughness(this MEPCurve elem, SizeType st, bool diagonal) {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));

            // An insulation or lining is swapped for its host, so the returned size is the host
            // curve's own and not the wrapped size.
            if (elem is InsulationLiningBase) {
                elem = (elem as InsulationLiningBase).GetHost();
            }

            // Round curves return the diameter whatever the diagonal flag is.
            if (elem.IsRound()) {
                return elem.GetDiameter(st);
            }
            else {
                var w = elem.GetWidth(st);
                var h = elem.GetHeight(st);
                // For a rectangular section with w = 3 and h = 4, diagonal gives Math.Sqrt(9 + 16)
                // = 5; otherwise the larger side, 4, is returned.
                if (diagonal) {
                    return Math.Sqrt(w * w + h * h);
                }
                else {
                    return new[] { w, h }.Max();
                }
            }
        }

        /// <summary>
        /// 以向量试管线的投影粗度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSelfRoughness(this MEPCurve e, SizeType st, XYZ nml) {
            e.AssertNotNullAndValid(nameof(e));
            if (e is InsulationLiningBase) {
                e = (e as InsulationLiningBase).GetHost();
            }

            e.AssertRegularMep();
            nml.AssertNotZeroVector(nameof(nml));

            // A vector parallel to the axis makes front × nml zero, and normalizing that would be
            // meaningless, so this case is rejected with InvalidOperationException before any
            // cross products are taken.
            if (e.GetDirectionVector().IsParallelTo(nml)) {
                throw new InvalidOperationException("管线图元与向量平行，无法测量管线在向量上的投影粗度。");
            }

            // Example with front = (1,0,0) and nml = (0,1,1): front × nml = (0,-1,1), and crossing
            // that with front gives (0,1,1), normalized to (0,0.707,0.707). That is the part of
            // nml lying in the cross-section plane. throughUp normalizes to (0,-0.707,0.707),
            // which is perpendicular to both front and throughFront.
            var front = e.GetSelfDirection(RevitOrient.Front);
            var throughFront = front.CrossProduct(nml).CrossProduct(front).Normalize();
            var throughUp = front.CrossProduct(nml).Normalize();
            // The second item of the tuple GetSectionSize returns for these two section axes is
            // the result.
            return e.GetSectionSize(throughFront, throughUp, st).Item2;
        }

        /// <summary>
        /// 刷新族实例
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RefreshInstance(this FamilyInstance instance) {
            if (instance is null) {
                throw new ArgumentNullException(nameof(instance));
            }

            // The instance is moved to another type of the same family and then straight back, so
            // it ends on its original type. Setting Symbol changes the document, so this must run
            // inside an open transaction.
            var orig = instance.Symbol;
            // ExclusionFilter removes the current type, so any symbol found is a different one.
            // FirstElement yields null when the family has only this one type.
            var other = new FilteredElementCollector(instance.Document).WherePasses(new FamilySymbolFilter(orig.Family.Id))
                .WherePasses(new ExclusionFilter(new[] { orig.Id })).FirstElement() as FamilySymbol;
            if (other != null) {
                instance.Symbol = other;
                instance.Symbol = orig;
                return true;
            }
            else {
                // With no other type available, nothing is changed and false is returned.
                return false;
            }
        }

        /// <summary>
        /// 管线绝热层所寄主的管线图元
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetInsulationLiningHost(this InsulationLiningBase il) {
            il.AssertNotNullAndValid(nameof(il));
            var elem = il.Document.GetElement(il.HostElementId);
            // Returns null instead of throwing when the host is missing, is not an MEP curve, or
            // is itself an insulation or lining.
            if (elem is MEPCurve && !(elem is InsulationLiningBase)) {
                return elem as MEPCurve;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 管线与直线的交点及所在面，按直线方向排序
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<KeyValuePair<XYZ, Autodesk.Revit.DB.Face>> MepCurveIntersectLine(this
            MEPCurve elem, Line line) {
            elem.AssertValidElement(nameof(elem));
            line.AssertNotNull(nameof(line));

            // 处理管线绝热层
            if (elem is InsulationLiningBase) {
                elem = (elem as InsulationLiningBase).GetHost();
            }

            // ComputeReferences makes the returned faces carry references, and Fine detail asks
            // for the fullest geometry.
            var opt = new Autodesk.Revit.DB.Options() {ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine, IncludeNonVisibleObjects = false};
            var ge = elem.get_Geometry(opt);
            PointDirectionComparer comparer = new(line.Direction);
            var gf = new List<KeyValuePair<XYZ, Autodesk.Revit.DB.Face>>();
            foreach (var go in ge) {
                // Only top-level solids are checked. Other geometry objects, such as geometry
                // instances, are skipped and add no intersections.
                if (go != null && go is Solid && go.IsElementGeometry) {
                    foreach (Autodesk.Revit.DB.Face gf1 in (go as Solid).Faces) {
                        var rf = gf1.Intersect(line, out var ira);
                        if (ira != null && ira.Size > 0) {
                            System.Collections.Generic.List<XYZ> xyzCsn = new();
                            // Each intersection point is paired with the face it was found on, so
                            // a line through a closed solid usually gives one entry where it
                            // enters and one where it leaves.
                            foreach (IntersectionResult ir in ira) {
                                var xyzs = ir?.XYZPoint;
                                if (xyzs != null) {
                                    gf.Add(new KeyValuePair<XYZ, Autodesk.Revit.DB.Face>(xyzs, gf1));
                                }
                            }
                        }
                    }
                }
            }

            // Entries are ordered by their points, using a PointDirectionComparer built from
            // line.Direction. ToArray materializes the sorted sequence so the sort does not run
            // again each time the result is enumerated.
            return gf.OrderBy(a => a.Key, comparer).ToArray();
        }

        /// <summary>
        /// 管线的类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurveType GetMepCurveType(this MEPCurve elem) {
            elem.AssertNotNullAndValid(nameof(elem));

            if (elem is InsulationLiningBase) {
                elem = (elem as InsulationLiningBase).GetHost();
            }

            var typeId = elem.GetTypeId();
            // Returns null when the element has no valid type id, or when that id resolves to
            // something other than an MEPCurveType.
            if (typeId != null && typeId != ElementId.InvalidElementId) {
                var type = elem.Document.GetElement(typeId);
                if (type is MEPCurveType) {
                    return type as MEPCurveType;
                }
                else {
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 获取管线的中心方向向量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetDirectionVector(this MEPCurve elem) {
            elem.AssertNotNullAndValid(nameof(elem));

            // Returns null for elements that are not located by a curve.
            if (elem.Location is LocationCurve) {
                var curve = (elem.Location as LocationCurve).Curve;
                if (curve != null && curve.IsBound) {
                    // The vector is not normalized: its length equals the curve length. For
                    // example, endpoints (0,0,0) and (3,0,0) give (3,0,0).
                    return curve.GetEndPoint(1) - curve.GetEndPoint(0);
                }
                else {
                    return null;
                }
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 管线图元的中心线是平行关系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterParallel(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));

            // If either element is not regular, the result is false rather than an exception.
            if (elem1.IsRegularMep() && elem2.IsRegularMep()) {
                var ln1 = elem1.GetDirectionVector();
                var ln2 = elem2.GetDirectionVector();
                return ln1.IsParallelTo(ln2);
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 管线图元的中心线是垂直关系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterPerpendicular(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));

            if (elem1.IsRegularMep() && elem2.IsRegularMep()) {
                var ln1 = elem1.GetDirectionVector();
                var ln2 = elem2.GetDirectionVector();
                return ln1.IsPerpendicularTo(ln2);
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 管线图元的中心线是共线（有交点）关系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterCollinear(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));

            // Because of && short-circuiting, GetLine is only called once both elements have
            // passed IsRegularMep. The same holds for the L, T and cross tests below.
            return elem1.IsRegularMep() && elem2.IsRegularMep() && elem1.GetLine().IsCollinearTo(elem2.GetLine());
        }

        /// <summary>
        /// 是否是中点连接的L型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterL(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));
            return elem1.IsRegularMep() && elem2.IsRegularMep() && elem1.GetLine().IsL(elem2.GetLine());
        }

        /// <summary>
        /// 是否是中点连接的T型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterT(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));
            return elem1.IsRegularMep() && elem2.IsRegularMep() && elem1.GetLine().IsT(elem2.GetLine());
        }

        /// <summary>
        /// 是否是中点连接的十字型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterCross(this MEPCurve elem1, MEPCurve elem2) {
            elem1.AssertNotNullAndValid(nameof(elem1));
            elem2.AssertNotNullAndValid(nameof(elem2));
            return elem1.IsRegularMep() && elem2.IsRegularMep() && elem1.GetLine().IsCross(elem2.GetLine());
        }

        /// <summary>
        /// Returns the size of a regular curve seen from one of its own sides. Top and Bottom give
        /// the height and Left and Right give the width, while a round curve gives its diameter for
        /// all four. Front and Back give the length along the axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSizeBySelfOrient(this MEPCurve elem, RevitOrient sideOrient, SizeType st) {
            elem.AssertRegularMep();

            switch (sideOrient) {
                case RevitOrient.Top:
                case RevitOrient.Bottom:
                case RevitOrient.Left:
                case RevitOrient.Right:
                    if (elem.IsRound()) {
                        return elem.GetDiameter(st);
                    }
                    else {
                        if (sideOrient == RevitOrient.Top || sideOrient == RevitOrient.Bottom) {
                            return elem.GetHeight(st);
                        }
                        else {
                            return elem.GetWidth(st);
                        }
                    }
                case RevitOrient.Front:
                case RevitOrient.Back:
                    return elem.GetLength();
                default:
                    // Any orientation outside the six handled ones throws an argument-out-of-range
                    // exception.
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(sideOrient), sideOrient.ToString());
            }
        }
    }
}
