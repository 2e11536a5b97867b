/*
 * Builds saddle bends that span a fixed length centred on the obstacles each route meets. For
 * every route kept by OsbUtils.GetValidRoutes, the obstacle points are ordered along the route's
 * run direction. The first and last of them give a centre, and two planes normal to that direction
 * are placed half the length either side of it. The route and both planes go to
 * RoutePointSBUtils.GenPointSaddleBends, and its bends are collected. A route with no obstacle
 * points, or whose bend fails, adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using MepConnection;
using RevitCommon;

namespace MepConnection
{
    public static class RouteLengthSBUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<IOffsetSaddleBend> GenLengthSaddleBends(List<MepNetworkRoute> mainRoutes,
            List<ElemWrap> obstWraps, double length, double centerHeight, double angle,
            RevitOrient uiSideOrient, SizeType sizeType)
        {
            List<IOffsetSaddleBend> result = new List<IOffsetSaddleBend>();
            List<MepNetworkRoute> validRoutes = OsbUtils.GetValidRoutes(mainRoutes).ToList();
            if (validRoutes.Count > 0)
            {
                foreach (MepNetworkRoute route in validRoutes)
                {
                    var obstSolidPoints =
                        OsbUtils.CalcObstSolidPoints(route, obstWraps, centerHeight, uiSideOrient, sizeType);
                    XYZ paralDir = route.GetParallelDirection(false);
                    if (obstSolidPoints.Count > 0)
                    {
                        obstSolidPoints.Sort(PointDirectionComparer.Create(paralDir));
                        // The centre is the midpoint of the two end points after sorting, so
                        // interior obstacle points never move it.
                        XYZ centerPt = (obstSolidPoints.First() + obstSolidPoints.Last()) / 2;
                        var halfLength = length / 2.0; // 以正中心为界限。
                        var plane1Origin = centerPt - paralDir * halfLength;
                        var intersectPln1 = PlaneRevit.CreateByNormalAndOrigin(paralDir, plane1Origin);
                        var plane2Origin = centerPt + paralDir * halfLength;
                        var intersectPln2 = PlaneRevit.CreateByNormalAndOrigin(paralDir, plane2Origin);
                        // 特殊处理
                        var actualDist = plane1Origin.DistanceTo(plane2Origin);
                        // A length of 10 puts the planes 5 either side of the centre, 10 apart for
                        // a unit direction. A zero length gives zero distance, so the route is
                        // skipped.
                        if (actualDist.IsPositive())
                        {
                            // The three listed exceptions drop the route silently, and any other
                            // goes to DiagnosticUtils.Diagnostic. Either way the loop moves on to
                            // the next route, and no warning is raised here.
                            try
                            {
                                result.AddRange(RoutePointSBUtils.GenPointSaddleBends(route, intersectPln1, intersectPln2,
                                    centerHeight, angle, uiSideOrient));
                            }
                            catch (MepCurveLineInvertedException)
                            {
                            }
                            catch (PointNotInCurveExcepion)
                            {
                            }
                            catch (NotParallelException)
                            {
                            }
                            catch (Exception e)
                            {
                                DiagnosticUtils.Diagnostic(e);
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
