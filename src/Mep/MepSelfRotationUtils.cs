/*
 * Works out where the faces of pipes, ducts, cable trays and conduits point, both in the curve's
 * own cross-section frame and in project coordinates. Insulation and lining are resolved to their
 * host curve in most entry points. The self "top" comes from an end connector's coordinate system.
 * GetSelfSideOrient sorts a side vector into one of four sectors bounded by the section's corner
 * vectors, and GetSideVector, GetSideOrientInSurvey and GetSurveyDirection build on that sorting.
 * The orthogonality checks compare self directions with planes. All methods are static and share
 * no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using RevitCommon;
using Mech = Autodesk.Revit.DB.Mechanical;
using Common;
using Wintellect.PowerCollections;

namespace Mep
{
    static class MepSelfRotationUtils
    {
        #region 获取构件在自身坐标系下的朝向向量

        /// <summary>
        /// 获取自身朝上方向向量（构件自身朝右朝左时也是同一个值）。
        /// </summary>
        /// <param name="elem">受保险和绝热包围的管线。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetSelfTop(MEPCurve elem)
        {
            elem.AssertNotNull(nameof(elem));
            if (!elem.IsValidObject)
            {
                throw new ArgumentException("Invalid element.", nameof(elem));
            }

            XYZ selfTop;

            // Only these three curve types read their top from a connector; insulation and lining
            // defer to their host, and any other type is rejected below.
            if (elem is Autodesk.Revit.DB.Mechanical.Duct ||
                elem is Autodesk.Revit.DB.Plumbing.Pipe ||
                elem is Autodesk.Revit.DB.Electrical.CableTrayConduitBase)
            {
                Line line = null;
                Connector connector = null;
                try
                {
                    line = elem.GetLine();
                    // The connector at end point 1 supplies the frame, and the negated BasisY of
                    // that frame is taken as the self top.
                    var pnt = line.GetEndPoint(1);
                    connector = elem.GetConnectorAt(pnt);
                    selfTop = -connector.CoordinateSystem.BasisY.Normalize();
                }
                finally
                {
                    // Disposing in finally releases the line and connector wrappers even when
                    // GetConnectorAt or the frame read throws.
                    line?.Dispose();
                    connector?.Dispose();
                }
            }
            else if (elem is Autodesk.Revit.DB.InsulationLiningBase)
            {
                InsulationLiningBase x = elem as InsulationLiningBase;
                ElementId hostId = x.HostElementId;
                // The host is looked up by HostElementId and cast to MEPCurve, and a host of
                // another type makes the cast throw. The recursive call gives insulation or lining
                // the same top as the curve it wraps.
                using (var host = (MEPCurve)elem.Document.GetElement(hostId))
                {
                    selfTop = GetSelfTop(host);
                }
            }
            else
            {
                throw new NotSupportedException(elem.GetType().Name);
            }
            return selfTop;
        }

        /// <summary>
        /// 获取接头形状（借此获取管线横剖面形状）。如果接头是类似椭圆形的横剖面，不代表管线横剖面是椭圆形，因为样式不同。
        /// </summary>
        /// <param name="elem">管线。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Mech.DuctShape GetConnectorShape(MEPCurve elem)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            if (elem is InsulationLiningBase)
            {
                // Insulation and lining report the shape of their host's connector, not their own.
                elem = (elem as InsulationLiningBase).GetHost();
            }

            using (var curve = elem.GetCurve())
            {
                // The shape comes from the connector at end point 0, unlike GetSelfTop, which
                // reads end point 1.
                var conn = elem.GetConnectorAt(curve.GetEndPoint(0));
                switch (conn.Shape)
                {
                    case ConnectorProfileType.Round:
                        return Mech.DuctShape.Round;
                    case ConnectorProfileType.Rectangular:
                        return Mech.DuctShape.Rectangular;
                    case ConnectorProfileType.Oval:
                        return Mech.DuctShape.Oval;
                    default:
                        // Profile types other than round, rectangular and oval have no DuctShape
                        // match and throw.
                        throw new InvalidOperationException($"Shape of end connector is {conn.Shape.ToString()}.");
                }
            }
        }

        #endregion 获取构件在自身坐标系下的朝向向量

        #region 管线直接的关系及属性

        /// <summary>
        /// 检查自身尺寸与指定平面的关系。非圆截面时关系很好判断。圆截面时，如果平面法线和构件走向垂直，通过枚举可以类似三方关系。
        /// </summary>
        /// <param name="pln">为null时，以XOY为标准平面。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSelfOrthogonal(MEPCurve elem, Plane pln = null)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            if (elem is InsulationLiningBase)
            {
                elem = (elem as InsulationLiningBase).GetHost();
            }
            // The assertion runs after unwrapping, so it checks the host rather than the
            // insulation.
            elem.AssertRegularMep();

            //从上面开始，代码将以XOY平面为标准进行推理
            var p = pln;
            try
            {
                // A null plane means XOY through the origin; otherwise the plane is rebuilt from
                // the caller's origin and X and Y axes.
                if (p is null)
                {
                    p = PlaneRevit.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisX, XYZ.BasisY);
                }
                else
                {
                    p = PlaneRevit.CreateByOriginAndBasis(pln.Origin, pln.XVec, pln.YVec);
                }

                //管线圆形截面垂直假设成立的前提是管线与平面垂直为前提
                if (elem.IsRound())
                {
                    // Round sections count as orthogonal to any plane, so no direction test is
                    // made.
                    return true;
                }
                else
                {
                    //如果管线垂直
                    if (elem.GetDirectionVector().IsParallelTo(p.Normal))
                    {
                        //平面X和Y方向
                        var xvec = p.XVec;
                        var yvec = p.YVec;

                        var pales = elem.GetSelfDirections().Values;

                        // Example: a vertical rectangular duct tested against XOY whose side
                        // direction lies along X matches XVec and returns true; the same duct
                        // turned 30 degrees about Z matches neither axis and returns false.
                        foreach (var pale in pales)
                        {
                            // Zero-length self directions are skipped because a parallel test
                            // against them has no meaning.
                            if (pale.IsZeroLength()) { continue; }

                            //如果管线自身尺寸任意一边和XOY平面X轴和Y轴平行
                            if (!xvec.IsZeroLength() && !yvec.IsZeroLength())
                            {
                                if (pale.IsParallelTo(xvec) || pale.IsParallelTo(yvec))
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                    else //如果管线水平
                    {
                        // Any run not parallel to the normal, sloped ones included, lands here;
                        // one nonzero self direction parallel to the plane is enough to return
                        // true.
                        var pales = elem.GetSelfDirections().Values;
                        foreach (var pale in pales)
                        {
                            if (pale.IsZeroLength()) { continue; }

                            if (pale.IsParallelTo(p))
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 返回true的情况：
        /// 1. 两根都是矩形
        /// 2. 横向连接，一根矩形，一根圆形
        /// 3. 纵向连接，一根矩形，一根圆形，并且矩形中的一条直角边和圆形在同一个平面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsOrthogonal(MEPCurve x, MEPCurve y)
        {
            x.AssertRegularMep();
            y.AssertRegularMep();

            var l1 = x.GetLine();
            var l2 = y.GetLine();

            var xround = x.IsRound();
            var yround = y.IsRound();

            // Two round curves return true without any geometry test.
            if (xround && yround)
            {
                return true;
            }

            Line otherLine;
            // GetNonRoundFromTwo picks a non-round curve of the pair and also returns, through its
            // out parameters, the line and curve tested below.
            MEPCurve nonRound = MepRelationUtils.GetNonRoundFromTwo(x, y, out Line _, out MEPCurve l, out otherLine);
            Plane[] nonRoundPlanes = new[]
            {
                nonRound.GetSelfCenterPlane(RevitOrient.Top),
                nonRound.GetSelfCenterPlane(RevitOrient.Right),
            };

            // The non-round curve's top and right center planes are both tried; when neither is
            // parallel to otherLine, the result is false.
            if (nonRoundPlanes.Any(a=>a.IsParallelTo(otherLine)))
            {
                if (l.IsRound())
                {
                    return true;
                }
                else
                {
                    // When both planes are parallel to otherLine, the top plane wins because it
                    // comes first in the array.
                    var parallelPlane = nonRoundPlanes.First(pln => pln.IsParallelTo(otherLine));

                    var roundDirections = l.GetSelfDirections();
                    // The out curve passes when any of its nonzero self directions lies parallel
                    // to the chosen plane.
                    if (roundDirections.Values.Any(dir => !dir.IsZeroLength() && dir.IsParallelTo(parallelPlane)))
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        #endregion 管线直接的关系及属性

        /// <summary>
        /// 获取较宽侧面所在的平面法向量。如果是圆形，返回顶部朝向（在管线自身坐标系下）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetWiderNormal(MEPCurve elem)
        {
            elem.AssertNotNull(nameof(elem));
            elem.AssertValidElement(nameof(elem));
            elem.AssertRegularMep();

            if (elem.IsRound())
            {
                return elem.GetSelfDirection(RevitOrient.Top);
            }
            var width = elem.GetWidth(SizeType.Outside);
            var height = elem.GetHeight(SizeType.Outside);

            // Example: outside width 200 and height 400 gives the right direction, because the
            // wider faces are left and right; 400 by 200, or equal sizes, give the top direction.
            if (width.LessThan(height))
            {
                return elem.GetSelfDirection(RevitOrient.Right);
            }
            return elem.GetSelfDirection(RevitOrient.Top);
        }

        #region 获取构件自身侧面朝向

        /// <summary>
        /// 获取设定的侧向量在自身坐标系中的朝向。
        /// </summary>
        /// <param name="dir">侧面向量，必须和管线走向垂直。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RevitOrient GetSelfSideOrient(MEPCurve e, XYZ dir)
        {
            // dir must be nonzero and not along the run, because a vector along the axis falls
            // into no side sector.
            e.AssertRegularMep();
            dir.AssertNotZeroVector(nameof(dir));
            if (dir.IsParallelTo(e.GetDirectionVector()))
            {
                throw new InvalidOperationException("dir is parallel to e.");
            }

            XYZ point = e.Midpoint();
            XYZ axis = e.GetDirectionVector().Normalize();
            XYZ selfTop = e.GetSelfDirection(RevitOrient.Top);
            XYZ selfLeft = e.GetSelfDirection(RevitOrient.Left);

            XYZ leftTop;
            XYZ rightTop;
            XYZ rightBottom;
            XYZ leftBottom;

            // The four corner vectors bound the side sectors in the section plane, which is
            // spanned by selfLeft and selfTop.
            if (e.IsRound())
            {
                // Example: a round curve with outside diameter 300 gives radius 150, so every
                // corner sits 45 degrees from top or left and each sector is 90 degrees wide.
                double radius = e.GetDiameter(SizeType.Outside) / 2;
                leftTop = radius * selfLeft + radius * selfTop;
                rightTop = -radius * selfLeft + radius * selfTop;
                leftBottom = radius * selfLeft - radius * selfTop;
                rightBottom = -radius * selfLeft - radius * selfTop;
            }
            else
            {
                // pair.Item1 and Item2 hold the section size along selfLeft, then along selfTop. Halving
                // each gives the corner offsets.
                var pair = e.GetSectionSize(selfLeft, selfTop, SizeType.Outside);
                // Example: a section 400 along selfLeft and 200 along selfTop gives xradius 200
                // and yradius 100. Each top corner is then about 63.4 degrees from top, so the Top
                // sector spans about 127 degrees.
                double xradius = pair.Item1 / 2;
                double yradius = pair.Item2 / 2;
                leftTop = selfLeft * xradius + selfTop * yradius;
                rightTop = -selfLeft * xradius + selfTop * yradius;
                leftBottom = selfLeft * xradius - selfTop * yradius;
                rightBottom = -selfLeft * xradius - selfTop * yradius;
            }

            // A sector matches when the angle about the axis from its starting corner to dir is
            // not negative and the angle from dir to its ending corner is positive. A dir exactly
            // on a corner therefore goes to the sector that starts there.
            if (XyzUtils.AngleTo(leftTop, dir, axis).IsNegative() == false &&
                XyzUtils.AngleTo(dir, rightTop, axis).IsPositive())
            {
                return RevitOrient.Top;
            }

            if (XyzUtils.AngleTo(rightTop, dir, axis).IsNegative() == false &&
                XyzUtils.AngleTo(dir, rightBottom, axis).IsPositive())
            {
                return RevitOrient.Right;
            }

            if (XyzUtils.AngleTo(rightBottom, dir, axis).IsNegative() == false &&
                XyzUtils.AngleTo(dir, leftBottom, axis).IsPositive())
            {
                return RevitOrient.Bottom;
            }

            if (XyzUtils.AngleTo(leftBottom, dir, axis).IsNegative() == false &&
                XyzUtils.AngleTo(dir, leftTop, axis).IsPositive())
            {
                return RevitOrient.Left;
            }

            // This is reached only if no sector test succeeds, for example when angle tolerances
            // leave a gap at a corner.
            throw new Exception(nameof(GetSelfSideOrient));
        }

        /// <summary>
        /// 获取设定的侧向量在自身坐标系中对应的向量，在局部坐标系中的方向。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetSideVector(MEPCurve e, XYZ dir)
        {
            // The side vector is snapped to the self direction of the face whose sector contains
            // it. Example: a dir 10 degrees off the self top returns the exact self top.
            return e.GetSelfDirection(GetSelfSideOrient(e, dir));
        }

        /// <summary>
        /// 获取圆形管线自身坐标系的侧向量在项目坐标系中对应的向量。请注意区分<see cref="GetSideVector(MEPCurve,XYZ)"/>。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetRoundSideVector(MEPCurve e, XYZ dir)
        {
            e.AssertNotNull(nameof(e));
            e.AssertRegularMep();
            if (!e.IsRound())
            {
                throw new InvalidOperationException("Cannot get round side vector from a non-round MEPCurve");
            }
            dir.AssertNotZeroVector(nameof(dir));
            if (dir.IsParallelTo(e.GetDirectionVector()))
            {
                throw new InvalidOperationException("dir is parallel to e.");
            }

            XYZ point = e.Midpoint();
            XYZ axis = e.GetDirectionVector().Normalize();
            XYZ selfTop = e.GetSelfDirection(RevitOrient.Top);
            XYZ selfLeft = e.GetSelfDirection(RevitOrient.Left);

            // Crossing twice with the axis keeps only the part of dir perpendicular to the run.
            // Example: axis (1,0,0) and dir (1,0,1) give (0,-1,0), then (0,0,1).
            return axis.CrossProduct(dir).CrossProduct(axis).Normalize();
        }

        #endregion 获取构件自身侧面朝向

        #region 侧面几何体相关

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<Face> SideFacesByVector(MEPCurve e, XYZ dir,
            out IEnumerable<XYZ> hitPnts)
        {
            e.AssertValidElement(nameof(e));
            if (e is InsulationLiningBase)
            {
                e = (e as InsulationLiningBase).GetHost();
            }
            e.AssertRegularMep();

            // The run axis is taken from the self Front direction, not from the curve's line.
            XYZ axis = e.GetSelfDirection(RevitOrient.Front);  //管线自身坐标系走向
            dir.AssertNotZeroVector(nameof(dir));
            if (dir.IsParallelTo(axis))
            {
                throw new InvalidOperationException("侧向量与管线平行，不能获取侧面几何体");
            }
            // As in GetRoundSideVector, dir is reduced to its unit component perpendicular to the
            // axis, so a tilted input still aims straight out from the side.
            dir = axis.CrossProduct(dir.CrossProduct(axis)).Normalize();

            //构造一个和侧向量平行，通过中心点的射线
            double range = e.GetSelfRoughness(SizeType.Outside, true);
            // The ray starts at the midpoint and reaches range along dir, and its intersections
            // with the curve's geometry give the side faces.
            Line line = Line.CreateBound(e.Midpoint(), e.Midpoint() + dir * range);
            //找到交点及相交面
            var tmp = e.MepCurveIntersectLine(line);
            // Both arrays are built from the same key-value pairs, so hit point i belongs to face
            // i; ToArray stops the query from running again on each enumeration.
            hitPnts = tmp.Select(kv => kv.Key).ToArray();
            return tmp.Select(kv => kv.Value).ToArray();
        }

        #endregion 侧面几何体相关

        /// <summary>
        /// 获取管线在项目坐标系下的侧面朝向。
        /// <para>因为管线自身坐标系朝向是自成一派的，而不是和项目坐标系一致。所以需要朝向转换。</para>
        /// <para>为了方便计算，需要注意的坑是：构件的朝向、连接件的朝向、构件在项目瀏览器中的朝向。这三个都可能会导致坐标轴及区域逻辑颠倒。</para>
        /// <para>例如在绘制管线的时候，起点和终点选择不同，管线的朝向也可能不同。这将会导致流向和违建结果颠倒（例如保温层违建检查时，包围的顶面和底面错误）。</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Obsolete]
        internal static RevitOrient GetSideOrientInSurvey(MEPCurve elem, RevitOrient sideOrient)
        {
            elem.AssertRegularMep();

            // Orients other than the four sides leave vec null when it reaches GetSelfSideOrient.
            XYZ vec = null;

            //垂直构件先做检查
            if (elem.IsVertical())
            {
                // For vertical curves the sides map to fixed plan axes, with top along +Y and
                // right along +X.
                switch (sideOrient)
                {
                    case RevitOrient.Top:
                        vec = XYZ.BasisY;
                        break;
                    case RevitOrient.Bottom:
                        vec = -XYZ.BasisY;
                        break;
                    case RevitOrient.Left:
                        vec = -XYZ.BasisX;
                        break;
                    case RevitOrient.Right:
                        vec = XYZ.BasisX;
                        break;
                    default:
                        break;
                }
            }
            else  //否则根据当前构件自身坐标系转换
            {
                /* 1. XYZ.BasisZ是向上
                 * 2.如果是水平管线，横剖面出来的四边可能和OXY坐标系不平行，导致基于OXY的方位信息不一定位于顶面、侧面、底面，只能在左面投影查看。
                 */
                switch (sideOrient)
                {
                    case RevitOrient.Top:
                        vec = XYZ.BasisZ;
                        break;
                    case RevitOrient.Bottom:
                        vec = -XYZ.BasisZ;
                        break;
                    case RevitOrient.Left:                        
                        // Example: a survey front of (1,0,0) gives left = (1,0,0) x (0,0,-1) =
                        // (0,1,0) and right = (0,-1,0).
                        vec = elem.SurveyFront().CrossProduct(-XYZ.BasisZ).Normalize();
                        break;
                    case RevitOrient.Right:
                        vec = elem.SurveyFront().CrossProduct(XYZ.BasisZ).Normalize();
                        break;
                }
            }
            // The project-space vector is turned back into the self side whose sector contains it.
            return GetSelfSideOrient(elem, vec);
        }

        /// <summary>
        /// 获取圆形/矩形管线截面侧面的朝向。
        /// </summary>
        /// <returns>一条和侧面垂直的正交单位向量。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetSurveyDirection(MEPCurve elem, RevitOrient inputSideOrient)
        {
            elem.AssertRegularMep();
            XYZ front = elem.SurveyFront();

            // Front and Back return before the vertical test, so they work for every curve.
            if (inputSideOrient == RevitOrient.Front)
            {
                return front;
            }
            if (inputSideOrient == RevitOrient.Back)
            {
                return -front;
            }

            XYZ vector = null;

            if (elem.IsVertical())
            {
                switch (inputSideOrient)
                {
                    case RevitOrient.Top:
                        vector = XYZ.BasisY;
                        break;
                    case RevitOrient.Bottom:
                        vector = -XYZ.BasisY;
                        break;
                    case RevitOrient.Left:
                        vector = -XYZ.BasisX;
                        break;
                    case RevitOrient.Right:
                        vector = XYZ.BasisX;
                        break;
                }

                // A vertical round curve returns the plain plan axis; a non-round one snaps it to
                // a face normal through GetSideVector.
                if (elem.IsRound())
                {
                    return vector;
                }
                return GetSideVector(elem, vector);
            }

            switch (inputSideOrient)
            {
                case RevitOrient.Top:
                    // Non-round curves use the element's GetSideVector of Z. Round curves keep the
                    // part of Z perpendicular to the run, which for a sloped pipe tilts with the
                    // slope.
                    if (elem.IsRound() == false)
                    {
                        return elem.GetSideVector(XYZ.BasisZ);
                    }
                    return elem.GetRoundSideVector(XYZ.BasisZ);
                case RevitOrient.Bottom:
                    if (elem.IsRound() == false)
                    {
                        return elem.GetSideVector(-XYZ.BasisZ);
                    }
                    return elem.GetRoundSideVector(-XYZ.BasisZ);
                case RevitOrient.Left:
                    if (elem.IsRound() == false)
                    {
                        // Left is perpendicular to both the top result and the front. Example: for
                        // a round curve with front (1,0,0), (0,0,1) x (1,0,0) gives (0,1,0).
                        return elem.GetSideVector(XYZ.BasisZ).CrossProduct(front).Normalize();
                    }                    
                    return XYZ.BasisZ.CrossProduct(front).Normalize();
                case RevitOrient.Right:
                    if (elem.IsRound() == false)
                    {
                        // Right is the exact negation of the matching Left expression.
                        return -elem.GetSideVector(XYZ.BasisZ).CrossProduct(front).Normalize();
                    }
                    return -XYZ.BasisZ.CrossProduct(front).Normalize();
                default:
                    // Any orient outside the six handled values throws an out-of-range error for
                    // non-vertical curves.
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(inputSideOrient), inputSideOrient.ToString());
            }
        }
    }
}
