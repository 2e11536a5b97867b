/*
 * Derives directions, side orientations and section facts for ducts, pipes, conduits and cable
 * trays in each element's own frame, and redirects duct insulation and lining to their host. Most
 * methods start with assertions and then read the element's direction vector, self directions and
 * section size, so an element that fails AssertRegularMep raises an exception instead of returning
 * a value. GetSelfSideOrient sorts a vector into one of four side sectors, GetSideVector turns
 * that sector back into a self direction, and GetSurveyDirection combines these with SurveyFront.
 * No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using System.Runtime.CompilerServices;
using RevitCommon;

namespace RevitCommon
{
    /// <summary>
    ///     管线以自身坐标系为基础的有关方法封装成的工具。
    ///     支持的管线类型：风管、水管、线管、风管内衬、风管保温。
    /// </summary>
    public static class MepSelfRotationUtils
    {
        #region segregating

        /// <summary>
        ///     从输入管线取得基准的方法。
        /// </summary>
        /// <param name="elem">输入图元</param>
        /// <returns>输入管线的圆心所在面的朝HOST_TOP方向的向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetSelfTop(MEPCurve elem)
        {
            elem.AssertNotNullAndValid("elem");

            // 风管、水管、线管
            if (elem is Duct || elem is Pipe || elem is CableTrayConduitBase)
            {
                // Takes the End-type connector found along the curve's direction vector and uses
                // the negated, normalized Y axis of its coordinate system as the top.
                var end = elem.GetConnectorByVector(elem.GetDirectionVector(), ConnectorType.End);
                return -end.CoordinateSystem.BasisY.Normalize();
            }
            // 风管内衬，风管保温
            if (elem is InsulationLiningBase)
            {
                var id = ((Element) elem as InsulationLiningBase).HostElementId;
                // The host is loaded by id and disposed when the using block ends, after the
                // recursive call has already produced the vector, so only the returned XYZ
                // outlives it.
                using (var mep = (MEPCurve) elem.Document.GetElement(id))
                {
                    return GetSelfTop(mep);
                }
            }
            // 算了，上面处理没出来就不处理了，抛异常吧。
            throw new NotSupportedException(elem.GetType().Name + " " + elem.GetBuiltInCategory());
        }

        /// <summary>
        ///     取得管线起点端连接件的截面形状。
        /// </summary>
        /// <param name="elem">输入管线，风管内衬与风管保温取其主体管线</param>
        /// <returns>起点端连接件对应的截面形状</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DuctShape GetConnectorShape(MEPCurve elem)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            // Insulation and lining are swapped for their host, so the shape comes from the host's
            // connector.
            if (elem is InsulationLiningBase) elem = ((Element) elem as InsulationLiningBase).GetHost();

            using (var curve = elem.GetCurve())
            {
                // The start connector is the End connector nearest the curve's endpoint 0; the
                // curve is disposed when the block ends.
                var start = elem.GetConnectorCloseTo(curve.GetEndPoint(0), ConnectorType.End);
                switch (start.Shape)
                {
                    case ConnectorProfileType.Round:
                        return DuctShape.Round;
                    case ConnectorProfileType.Rectangular:
                        return DuctShape.Rectangular;
                    case ConnectorProfileType.Oval:
                        return DuctShape.Oval;
                    default:
                        // Any profile other than round, rectangular or oval throws instead of
                        // falling back to a default shape.
                        throw new InvalidOperationException("Shape of end connector is " + start.Shape + ".");
                }
            }
        }

        /// <summary>
        ///     判断管线自身坐标系圆心所在平面是否与给定平面平行。
        /// </summary>
        /// <param name="elem">管线</param>
        /// <param name="tran">输入的管线自身坐标系的坐标变换，传入管线自身坐标变换即可</param>
        /// <param name="pln">传入的平面</param>
        /// <returns>如果管线自身坐标系圆心所在平面与给定平面平行则返回真，否则返回假</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSelfOrthogonal(MEPCurve elem, Transform tran, Plane pln = null)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            // The host is swapped in before AssertRegularMep, so insulation and lining are checked
            // through their host.
            if (elem is InsulationLiningBase) elem = ((Element) elem as InsulationLiningBase).GetHost();
            elem.AssertRegularMep();

            var outPln = pln;

            // A null transform means the self directions are compared without transformation.
            if (tran == null)
                tran = Transform.Identity;

            // With no plane given, the XY plane through the origin is used; a given plane is
            // rebuilt from its origin and its X and Y vectors.
            if (outPln == null)
                outPln = PlaneRevit.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisX, XYZ.BasisY);
            else
                outPln = PlaneRevit.CreateByOriginAndBasis(pln.Origin, pln.XVec, pln.YVec);

            // A round section looks the same at every rotation, so it counts as aligned with any
            // plane.
            if (elem.IsRound())
                return true;

            // When the curve runs along the plane normal, its section lies in the plane, so the
            // test becomes whether a self direction lines up with the plane's X or Y axis; for a
            // vertical rectangular duct and the default XY plane, this asks whether a section axis
            // points along world X or Y.
            if (elem.GetDirectionVector().IsParallelTo(outPln.Normal))
            {
                var xVec = outPln.XVec;
                var yVec = outPln.YVec;

                foreach (var v in elem.GetSelfDirections().Values)
                {
                    // Zero-length vectors are skipped because parallelism with them has no
                    // meaning; a zero plane axis skips every vector and so returns false.
                    if (v.IsZeroLength()) continue;
                    if (xVec.IsZeroLength()) continue;
                    if (yVec.IsZeroLength()) continue;
                    var p = tran.OfVector(v);
                    if (p.IsParallelTo(xVec) || p.IsParallelTo(yVec))
                        return true;
                }
                return false;
            }
            // Otherwise the element is aligned when any non-zero, transformed self direction is
            // parallel to the plane itself.
            foreach (var v in elem.GetSelfDirections().Values)
            {
                if (v.IsZeroLength()) continue;
                if (tran.OfVector(v).IsParallelTo(outPln)) return true;
            }

            return false;
        }

        /// <summary>
        ///     判断管线是否与管线有自旋正交关系
        /// </summary>
        /// <param name="elem1">第一个管线</param>
        /// <param name="elem2">第二个管线</param>
        /// <returns>如果两个管线之间有自旋正交关系则返回真，否则返回假</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOrthogonal(MEPCurve elem1, MEPCurve elem2)
        {
            elem1.AssertRegularMep();
            elem2.AssertRegularMep();
            var l1 = elem1.GetLine();
            var l2 = elem2.GetLine();

            var round1 = elem1.IsRound();
            var round2 = elem2.IsRound();
            // Two round sections have no rotation to compare, so the pair counts as related.
            if (round1 && round2) return true;

            // Splits the pair into nonRound, round and the line l; the element given in round is
            // checked again with IsRound below rather than taken to be round.
            var nonRound = MepCurveRelationUtils.GetNonRoundFromTwo
                                                (elem1, elem2, out _, out var round, out var l);

            // The centre planes through the top and right of the non-round element stand for its
            // two section axes.
            var tops = new[]
                       {
                           nonRound.GetSelfCenterPlane(RevitOrient.Top),
                           nonRound.GetSelfCenterPlane(RevitOrient.Right)
                       };

            // If l is parallel to neither plane, the pair is not related.
            if (tops.Any(a => a.IsParallelTo(l)))
            {
                if (round.IsRound()) return true;

                // With the first plane that is parallel to l, a non-round partner is related only
                // when one of its non-zero self directions is parallel to that same plane.
                var top = tops.First(a => a.IsParallelTo(l));
                if (round.GetSelfDirections().Values.Any(a => !a.IsZeroLength() && a.IsParallelTo(top)))
                    return true;
                return false;
            }
            return false;
        }

        /// <summary>
        ///     取得宽度较大的法向量，主要应用于生成外观体。
        /// </summary>
        /// <param name="elem">输入管线</param>
        /// <returns>输入管线自身坐标系下变换后的流向，或者输入管线自身坐标系下变换后的高度方向，优先使用宽度方向</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetWiderNormal(MEPCurve elem)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            elem.AssertRegularMep();
            // A round section has no wider side, so it returns Top at once.
            if (elem.IsRound()) return elem.GetSelfDirection(RevitOrient.Top);
            var width = elem.GetWidth(SizeType.Outside);
            var height = elem.GetHeight(SizeType.Outside);
            // Outside sizes are compared: width 400 and height 200 give Top, width 200 and height
            // 400 give Right, and equal sizes fall through to Top.
            if (width.LessThan(height)) return elem.GetSelfDirection(RevitOrient.Right);
            return elem.GetSelfDirection(RevitOrient.Top);
        }

        /// <summary>
        ///     获取管线自身坐标系与给定向量构成的侧面方向。
        /// </summary>
        /// <param name="e">管线，不支持风管与管线连接的软接头，不支持风管风口</param>
        /// <param name="dir">侧向量</param>
        /// <returns>传入向量与管线构成的四种朝向之一</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RevitOrient GetSelfSideOrient(MEPCurve e, XYZ dir)
        {
            e.AssertRegularMep();
            dir.AssertNotZeroVector(nameof(dir));
            // A direction along the axis has no side, so it is rejected with ParallelException
            // before any geometry is built.
            if (dir.IsParallelTo(e.GetDirectionVector())) throw new ParallelException("传入的方向向量与管线自身平行，无法求出侧面方向");

            // The normalized axis is the rotation axis for the angle tests, and the Top and Left
            // self directions span the section plane.
            var normal = e.GetDirectionVector().Normalize();
            var w = e.GetSelfDirection(RevitOrient.Top);
            var l = e.GetSelfDirection(RevitOrient.Left);

            XYZ ptTl;
            XYZ ptTr;
            XYZ ptBl;
            XYZ ptBr;
            if (e.IsRound())
            {
                // A round section is treated as a square whose half-side is the radius, so each of
                // its four sectors is a quarter turn.
                var r = e.GetDiameter(SizeType.Outside) / 2;
                ptTl = r * l + r * w;
                ptTr = -r * l + r * w;
                ptBl = r * l - r * w;
                ptBr = -r * l - r * w;
            }
            else
            {
                // Item1 is used along l and Item2 along w, each halved to a corner offset; for a
                // 400 by 200 section the corners sit 200 along l and 100 along w.
                var tuple = e.GetSectionSize(l, w, SizeType.Outside);
                var lLength = tuple.Item1 / 2;
                var wLength = tuple.Item2 / 2;

                ptTl = l * lLength + w * wLength;

                ptTr = -l * lLength + w * wLength;

                ptBl = l * lLength - w * wLength;

                ptBr = -l * lLength - w * wLength;
            }

            // Each test puts dir in the sector between two neighbouring corners, taking in the
            // first corner and leaving out the second, so the section diagonals are the sector
            // edges; for 400 by 200 the diagonal is about 26.6 degrees from l, which makes Top and
            // Bottom about 126.9 degrees wide and Left and Right about 53.1.
            if (!ptTl.AngleOnPlaneTo2(dir, normal).IsNegative() && dir.AngleOnPlaneTo2(ptTr, normal).IsPositive()) return RevitOrient.Top;
            if (!ptTr.AngleOnPlaneTo2(dir, normal).IsNegative() && dir.AngleOnPlaneTo2(ptBr, normal).IsPositive())
                return RevitOrient.Right;
            if (!ptBr.AngleOnPlaneTo2(dir, normal).IsNegative() && dir.AngleOnPlaneTo2(ptBl, normal).IsPositive()) return RevitOrient.Bottom;
            if (!ptBl.AngleOnPlaneTo2(dir, normal).IsNegative() && dir.AngleOnPlaneTo2(ptTl, normal).IsPositive()) return RevitOrient.Left;
            // Reached when none of the four sector tests accepts dir.
            throw new Exception("不能计算弧度值的象限");
        }

        /// <summary>
        ///     获取通过给定方向向量计算的管线自身坐标系下的侧面方向向量。
        /// </summary>
        /// <param name="e">非圆形管线，不支持风管与管线连接的软接头，不支持风管风口</param>
        /// <param name="dir">方向向量</param>
        /// <returns>管线自身坐标系下的侧面方向向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSideVector(MEPCurve e, XYZ dir)
        {
            // Turns the sector chosen by GetSelfSideOrient back into the matching self direction,
            // so the result is one of the element's own axes, not dir itself.
            return e.GetSelfDirection(GetSelfSideOrient(e, dir));
        }

        /// <summary>
        ///     取得传入方向在垂直于管线轴线的平面上的单位投影向量。仅能应用于圆形管线
        /// </summary>
        /// <param name="e">圆形管线</param>
        /// <param name="dir">方向向量</param>
        /// <returns>传入方向在垂直于管线轴线的平面上的单位投影向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetRoundSideVector(MEPCurve e, XYZ dir)
        {
            e.AssertNotNull(nameof(e));
            e.AssertRegularMep();
            if (!e.IsRound())
                throw new InvalidOperationException("Cannot get round side vector from a non-round MEPCurve");
            dir.AssertNotZeroVector(nameof(dir));

            if (dir.IsParallelTo(e.GetDirectionVector()))
                throw new InvalidOperationException("dir is parallel to e.");

            // The double cross product removes the part of dir along the axis before normalizing;
            // for an axis along X and dir (1, 0, 1) it gives (0, 0, 1).
            var sideVec = e.GetDirectionVector().Normalize().CrossProduct(dir).CrossProduct(e.GetDirectionVector()).Normalize();
            return sideVec;
        }

        /// <summary>
        ///     取得管线自身短向射线与外观面集合的相交几何体
        ///     侧向量不能与管线的流向平行，否则抛异常．
        /// </summary>
        /// <param name="e">输入管线</param>
        /// <param name="dir">输入向量</param>
        /// <param name="hitPnts">与外观面集合的交点集合</param>
        /// <returns>与外观面集合相交的外观面集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<Face> SideFacesByVector(MEPCurve e, XYZ dir, out IEnumerable<XYZ> hitPnts)
        {
            e.AssertValidElement(nameof(e));
            if (e is InsulationLiningBase) e = ((Element) e as InsulationLiningBase).GetHost();
            e.AssertRegularMep();

            var dir1 = e.GetSelfDirection(RevitOrient.Front);
            dir.AssertNotZeroVector(nameof(dir));
            if (dir.IsParallelTo(dir1)) throw new InvalidOperationException("侧向量与管线平行，不能获取侧面几何体");
            // dir is projected onto the plane across the front direction and normalized, so the
            // ray crosses the section sideways even when dir slants along the run.
            dir = dir1.CrossProduct(dir.CrossProduct(dir1)).Normalize();

            // 构建穿过这根管线的射线

            var d = e.GetSelfRoughness(SizeType.Outside, true);
            // The ray starts at the element's midpoint and has length d, taken from
            // GetSelfRoughness of the outside size.
            var line = Line.CreateBound(e.Midpoint(), e.Midpoint() + dir * d);

            // 求出射线与管线外观面的交点
            var dic = e.MepCurveIntersectLine(line);
            // Both arrays come from the same dictionary, so each hit point matches by index the
            // face it was found on, and ToArray fixes both results before returning.
            hitPnts = dic.Select(a => a.Key).ToArray();
            return dic.Select(a => a.Value).ToArray();
        }
        #endregion

        /// <summary>
        ///     调查管线的前方方向。
        /// </summary>
        /// <param name="elem">输入管线</param>
        /// <returns>管线的前方方向向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ SurveyFront(MEPCurve elem)
        {
            elem.AssertRegularMep();
            var line = elem.GetLine();
            // The front comes from the element's line alone, not from its connectors or its own
            // frame.
            return line.SurveyFront();
        }
        
        /// <summary>
        ///     调查一条管线的给定侧向朝向在管线自身坐标系下的方向向量
        /// </summary>
        /// <param name="elem">管线,不支持风管与管线连接的软接头，不支持风管风口</param>
        /// <param name="inputSideOrient">想要调查的侧向朝向</param>
        /// <returns>管线自身坐标系下在给定侧向朝向下的方向向量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSurveyDirection(MEPCurve elem, RevitOrient inputSideOrient)
        {
            elem.AssertRegularMep();
            var front = SurveyFront(elem);
            if (inputSideOrient == RevitOrient.Front) return front;
            if (inputSideOrient == RevitOrient.Back) return -front;

            XYZ side = null;
            // For vertical elements, world Y serves as top and world X as right, since the run
            // gives no horizontal reference.
            if (elem.IsVertical())
            {
                switch (inputSideOrient)
                {
                    case RevitOrient.Top:
                        side = XYZ.BasisY;
                        break;
                    case RevitOrient.Bottom:
                        side = -XYZ.BasisY;
                        break;
                    case RevitOrient.Left:
                        side = -XYZ.BasisX;
                        break;
                    case RevitOrient.Right:
                        side = XYZ.BasisX;
                        break;
                }

                // A round element returns the world vector as it is; a non-round one snaps it to
                // the self side whose sector contains it, through GetSideVector.
                if (elem.IsRound()) return side;
                return GetSideVector(elem, side);
            }
            switch (inputSideOrient)
            {
                case RevitOrient.Top:
                    // Horizontal or sloped elements take top from world Z, through the sector
                    // lookup for non-round sections and the perpendicular projection for round
                    // ones.
                    if (!elem.IsRound()) return elem.GetSideVector(XYZ.BasisZ);
                    return elem.GetRoundSideVector(XYZ.BasisZ);
                case RevitOrient.Bottom:
                    if (!elem.IsRound()) return elem.GetSideVector(-XYZ.BasisZ);
                    return elem.GetRoundSideVector(-XYZ.BasisZ);
                case RevitOrient.Left:
                    // Left is the up side crossed with front; for a round pipe whose front is
                    // world X this gives Z × X = Y, and Right is its negation, -Y.
                    if (!elem.IsRound()) return elem.GetSideVector(XYZ.BasisZ).CrossProduct(front).Normalize();
                    return XYZ.BasisZ.CrossProduct(front).Normalize();
                case RevitOrient.Right:
                    if (!elem.IsRound()) return -elem.GetSideVector(XYZ.BasisZ).CrossProduct(front).Normalize();
                    return -XYZ.BasisZ.CrossProduct(front).Normalize();
                default:
                    // Front and Back are handled above, so only values outside the six
                    // orientations reach this throw.
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(inputSideOrient), inputSideOrient.ToString());
            }
        }
    }
}
