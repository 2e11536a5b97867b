/*
 * Places saddle bends so that they keep a set clear distance and clear height from obstacles
 * spread across a group of parallel routes. GenNetDistSaddleBends gathers the obstacle points of
 * all valid routes once and dedupes and orders them with exs. It takes one reference route to fix
 * the plane normal used when those points are mapped onto each route. For each route, ext splits
 * the points between the route's first and last parallel elements. It then gets the bend's start
 * and end from NetDistFootPoint and its rise from NetDistCenterOffset, and builds at most one
 * bend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepConnection
{
    public static class RouteNetDistSBUtils
    {
        /// <summary>
        /// Each route that succeeds adds one bend, so the result can be shorter than roughRoutes.
        /// Only the four listed exceptions are caught per route; any other exception leaves this
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IOffsetSaddleBend> GenNetDistSaddleBends(List<MepNetworkRoute> roughRoutes,
            List<ElemWrap> obstWraps,
            double netDist,
            double netHeight,
            double angle,
            NetDistDimMode mode,
            RevitOrient uiSideOrient,
            SizeType st)
        {
            List<IOffsetSaddleBend> result = new List<IOffsetSaddleBend>();
            List<MepNetworkRoute> validRoutes = OsbUtils.GetValidRoutes(roughRoutes).ToList();
            if (validRoutes.Count > 0)
            {
                // 可能会全部挤在烊煤管里。
                MepNetworkRoute mp = OsbUtils.GetMostParalCount(validRoutes, st);
                // The route from GetMostParalCount orders the shared point list. The survey
                // direction of its first parallel element defines ballPlaneNormal, which every
                // route then uses.
                XYZ mpDirection = mp.GetParallelDirection(false);
                // 提前获得球心位置，确定多义线：
                List<XYZ> obstSolidPoints =
                    OsbUtils.CalcObstSolidPoints(validRoutes, obstWraps, netHeight, uiSideOrient, st);
                // 关键：过滤！
                obstSolidPoints = exs(obstSolidPoints, mpDirection);
                // With no obstacle points, no bend is built and the warning below fires for any
                // non-empty input.
                if (obstSolidPoints.Count > 0)
                {
                    // 球心面的法矢，和烊煤管的面积一样。
                    XYZ ballPlaneNormal =
                        mpDirection.CrossProduct(mp.GetParallelElems(false).First().GetSurveyDirection(uiSideOrient))
                            .Normalize();
                    foreach (MepNetworkRoute route in validRoutes)
                    {
                        try
                        {
                            // 2021-09-30 实验过，而且有道理！
                            XYZ currParalDir = route.GetParallelDirection(false);
                            // A route whose direction differs from mpDirection beyond the
                            // tolerance reorders the shared list along its own direction. The
                            // reassigned list is kept, so later routes see that order.
                            if (!currParalDir.IsParallelTo(mpDirection, 0.08726646259971639))
                            {
                                obstSolidPoints = exs(obstSolidPoints, currParalDir);
                            }

                            List<IOffsetSaddleBend> obsbs = ext(route, obstSolidPoints, netDist, netHeight, angle, mode,
                                uiSideOrient, st,
                                ballPlaneNormal);
                            result.AddRange(obsbs);
                        }
                        catch (PointNotInCurveExcepion)
                        {
                        }
                        catch (InvalidNetHeightException)
                        {
                        }
                        catch (MepCurveLineInvertedException)
                        {
                        }
                        catch (NotParallelException)
                        {
                        }
                    }
                }
            }

            // The count is compared with roughRoutes, not validRoutes. Routes dropped by
            // GetValidRoutes, routes that threw and routes that produced no bend all trigger the
            // warning.
            if (result.Count < roughRoutes.Count)
            {
                OsbUtils.SetShowWarning("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
            }

            return result;
        }

        /// <summary>
        /// Removes duplicate points and sorts them along the run direction. All distinct points are
        /// kept, because the highest obstacle can lie anywhere along the span.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<XYZ> exs(IEnumerable<XYZ> source, XYZ paralDir)
        {
            // 1. 考虑去掉重复的。
            List<XYZ> sameSurveyPipes = source.Distinct(XyzEqualityComparer.Fast)
                .OrderBy(k => k, PointDirectionComparer.Create(paralDir)).ToList();

            return sameSurveyPipes;
        }

        /// <summary>
        /// Builds at most one bend for the route. Points in path.First serve its first parallel
        /// element and those in path.Second its last, and an empty list in either yields nothing.
        /// Both foot points and both rises are computed before a case is chosen, so an exception
        /// from either end abandons the route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<IOffsetSaddleBend> ext(MepNetworkRoute route, List<XYZ> obstSolidPoints, double netDist,
            double netHeight, double angle, NetDistDimMode mode,
            RevitOrient uiSideOrient, SizeType st, XYZ ballPlaneNormal = null)
        {
            List<IOffsetSaddleBend> result = new List<IOffsetSaddleBend>();
            if (route.GetParallelElems(false).Count > 0)
            {
                MEPCurve beginMep = route.GetParallelElems(false).First();
                MEPCurve endMep = route.GetParallelElems(false).Last();
                Line beginMepLine = beginMep.GetLine();
                Line endMepLine = endMep.GetLine();
                Pair<List<XYZ>, List<XYZ>> path = OsbUtils.PointsOnCenterPlane(obstSolidPoints, route, uiSideOrient,
                    ballPlaneNormal);
                // 几乎垂直，可以通过距离，来优化。
                XYZ beginSurveyDir = beginMep.GetSurveyDirection(uiSideOrient);
                XYZ endSurveyDir = endMep.GetSurveyDirection(uiSideOrient);
                XYZ procDir = route.GetParallelDirection(false);
                // 有可能没有点在墙面上。
                if (path.First.Count > 0 && path.Second.Count > 0)
                {
                    // 每一个弯头中心，会有一个符合条件的中点。
                    XYZ beginFootPoint = NetDistFootPoint(beginMep, path.First, netDist, angle, beginSurveyDir, mode,
                        procDir, st);
                    // The end foot point is measured with procDir reversed, so it is placed from
                    // the far side of the obstacles.
                    XYZ endFootPoint = NetDistFootPoint(endMep, path.Second, netDist, angle, endSurveyDir, mode,
                        -procDir, st);

                    double beginOffsetDist = NetDistCenterOffset(beginMep, path.First, netHeight, beginSurveyDir, st);
                    double endOffsetDist = NetDistCenterOffset(endMep, path.Second, netHeight, endSurveyDir, st);
                    // Both planes are normal to procDir and are intersected with both element
                    // lines. A null result is treated as that plane missing that line.
                    Plane beginFootPlane = PlaneRevit.CreateByNormalAndOrigin(procDir, beginFootPoint);
                    Plane endFootPlane = PlaneRevit.CreateByNormalAndOrigin(procDir, endFootPoint);

                    XYZ beginPt1 = beginFootPlane.Intersect(beginMepLine);
                    XYZ beginPt2 = endFootPlane.Intersect(beginMepLine);
                    XYZ endPt1 = beginFootPlane.Intersect(endMepLine);
                    XYZ endPt2 = endFootPlane.Intersect(endMepLine);
                    // 只有一个弯头的情况：
                    if ((beginPt1 != null && endPt2 != null) || (beginPt2 != null && endPt1 != null))
                    {
                        // 这种情况只有两个弯头。

                        XYZ sharedPoint1 = null;
                        XYZ sharedPoint2 = null;
                        if (beginPt1 != null && endPt2 != null)
                        {
                            /* has middle point. */
                            sharedPoint1 = beginPt1;
                            sharedPoint2 = endPt2;
                        }
                        else if (beginPt2 != null && endPt1 != null)
                        {
                            /* has middle point. */
                            sharedPoint1 = beginPt2;
                            sharedPoint2 = endPt1;
                        }

                        // In the crossing case, one plane hits the begin line and the other hits
                        // the end line. When both ends are the same element, that test is always
                        // met first and gives a SingleSaddleBend. Otherwise a TwoSaddleBend joins
                        // the two elements, each with its own rise.
                        if (beginMep.Id == endMep.Id)
                        {
                            // 检测incoming测试开头两个
                            SingleSaddleBend singleSaddleBend = new SingleSaddleBend(beginMep, sharedPoint1,
                                sharedPoint2, beginOffsetDist, angle, beginSurveyDir);
                            result.Add(singleSaddleBend);
                        }
                        else
                        {
                            TwoSaddleBend twoSaddleBend = new TwoSaddleBend(beginMep, endMep, sharedPoint1, sharedPoint2,
                                beginSurveyDir, beginOffsetDist, endOffsetDist, angle, angle);
                            result.Add(twoSaddleBend);
                        }
                    }
                    // JUST SINGAL SADDLEBEND MODE
                    else if (beginPt1 != null && beginPt2 != null)
                    {
                        // 两个都在baseRoute上。
                        SingleSaddleBend singleSaddleBend = new SingleSaddleBend(beginMep, beginPt1, beginPt2,
                            beginOffsetDist,
                            angle, beginSurveyDir);
                        // This is reached only when no crossing pair exists and both planes hit
                        // the begin line.
                        result.Add(singleSaddleBend);
                    }
                    // 两个都在另外一个龙骨上，形成了另外一个打弯向量。
                    else if (endPt1 != null && endPt2 != null)
                    {
                        // 两个都在endRoute上。
                        SingleSaddleBend singleSaddleBend = new SingleSaddleBend(endMep, endPt1, endPt2, endOffsetDist,
                            angle,
                            endSurveyDir);
                        // This is the last case, using the end element's rise and survey
                        // direction. If no case matches, the list stays empty.
                        result.Add(singleSaddleBend);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns how far the centre line must move toward bendSideVec. The Second of
        /// ClosestFarthestPoints along bendSideVec is pushed netHeight and then halfHeight along it
        /// to give the target centre. The result is the distance from the element's line to that
        /// target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double NetDistCenterOffset(MEPCurve mainElem, List<XYZ> points, double netHeight,
            XYZ bendSideVec, SizeType sizeType)
        {
            mainElem.AssertRegularMep();
            // Any other SizeType is rejected before GetHalfHeight is called with it.
            if (sizeType != SizeType.Inside && sizeType != SizeType.Outside)
            {
                throw new ArgumentException("sizeType");
            }

            var halfHeight = OsbUtils.GetHalfHeight(mainElem, bendSideVec, sizeType);

            Line mainElemLine = mainElem.GetLine();
            // 找到最邊緣的點然後打彎。
            XYZ nearestPoint = points.ClosestFarthestPoints(bendSideVec).Second;
            XYZ netHeightPoint = nearestPoint + bendSideVec * netHeight;
            XYZ footPoint = netHeightPoint + bendSideVec * halfHeight;
            XYZ intersectPoint = mainElemLine.UnboundProject(footPoint);
            XYZ vec1 = -footPoint.ShortestVectorTo(mainElemLine);
            // The result is accepted only when vec1 is non-zero and points along bendSideVec. For
            // a unit bendSideVec normal to the line, a point 0.2 out with netHeight 0.3 and
            // halfHeight 0.1 gives 0.6.
            if (!vec1.IsZeroLength() && vec1.IsSameDirectionAs(bendSideVec))
            {
                return vec1.GetLength();
            }

            // Otherwise the target is on or behind the line. The exception then carries the
            // point's distance along bendSideVec less halfHeight, so a point on the axis with
            // halfHeight 0.1 reports -0.1.
            XYZ mainElemIntersectPoint = mainElemLine.UnboundProject(nearestPoint);
            double relative = mainElemIntersectPoint.DistanceOnVector(nearestPoint, bendSideVec) - halfHeight;
            throw new InvalidNetHeightException(relative, netHeight);
        }

        /// <summary>
        /// Returns the point on the element's line where the bend leg starts, measured from the
        /// obstacle point that comes first along procDir. The line must be parallel to procDir, and
        /// an unknown mode throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ NetDistFootPoint(MEPCurve mainElem, List<XYZ> points, double netDist, double angle,
            XYZ bendSideVec,
            NetDistDimMode mode, XYZ procDir, SizeType sizeType)
        {
            mainElem.AssertRegularMep();
            // 等腰三角形的计算方程。
            Line baseRouteLine = mainElem.GetLine();
            if (!procDir.IsParallelTo(baseRouteLine.Direction))
            {
                throw new NotParallelException();
            }

            var halfHeight = OsbUtils.GetHalfHeight(mainElem, bendSideVec, sizeType);

            XYZ footPoint = null;
            // 根步长定位弯头：
            if (mode == NetDistDimMode.FootPoint)
            {
                // 从第一点距离定位：
                XYZ closestPoint = points.ClosestFarthestPoints(procDir).First;
                // FootPoint mode moves the first point netDist back along procDir and projects it
                // onto the unbounded line.
                XYZ baseIp = baseRouteLine.UnboundProject(closestPoint - procDir * netDist);
                // π/2 − halfAngle reduces to angle/2, so dist = halfHeight·tan(angle/2). With
                // angle π/2 and halfHeight 0.1, dist is 0.1.
                double halfAngle = (Math.PI - angle) / 2;
                double dist = halfHeight * Math.Tan(Math.PI / 2 - halfAngle);
                footPoint = baseIp - procDir * dist;

                return footPoint;
            }
            else if (mode == NetDistDimMode.Closest || mode == NetDistDimMode.Horizontal)
            {
                // 垂线与打弯路径
                XYZ verticalProc = procDir.RotateTo(-bendSideVec, Math.PI / 2 - angle).Normalize();
                // 从第一点距离定位：
                XYZ closestPoint = points.ClosestFarthestPoints(verticalProc).First;
                // When both rotations share one plane, verticalProc and the bend direction below
                // are (π/2 − angle) + angle = π/2 apart. So verticalProc is normal to the sloped
                // leg.
                XYZ pp = null;
                if (mode == NetDistDimMode.Closest)
                {
                    // Closest mode measures the clear distance normal to the sloped leg, plus half
                    // the height to reach the centre line.
                    pp = closestPoint - verticalProc * (netDist + halfHeight);
                }
                else if (mode == NetDistDimMode.Horizontal)
                {
                    // Horizontal mode measures netDist along procDir, and halfHeight/sin(angle) is
                    // the centre-line offset in that direction. For example, angle π/6 with
                    // halfHeight 0.1 adds 0.2.
                    pp = closestPoint - procDir * (netDist + halfHeight / Math.Sin(angle));
                }
                else
                {
                    throw ExceptionHelper.ArgumentOutOfRange("mode", mode.ToString());
                }

                // egg: 纯Reasoning的话，角度补理解。
                Line bendRoute = Line.CreateUnbound(pp, procDir.RotateTo(bendSideVec, angle));
                // The unbound bend line through pp rises at angle toward bendSideVec. Its first
                // overlap with the element's line, within the given tolerance, is the foot point.
                footPoint = bendRoute.GetOverlappedPoints(baseRouteLine, 0.0001745329251994328).First;
                return footPoint;
            }
            else
            {
                throw ExceptionHelper.ArgumentOutOfRange("mode", mode.ToString());
            }
        }
    }
}
