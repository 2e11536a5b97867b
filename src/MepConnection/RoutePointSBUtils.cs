/*
 * Builds saddle bends between two cut planes normal to a run direction, with a fixed centre
 * height. The public overload checks its arguments, makes the planes from two points and runs the
 * route overload for every valid route. The route overload intersects both planes with the lines
 * of the route's first and last parallel elements and builds at most one bend. RouteLengthSBUtils
 * calls the route overload directly with planes of its own.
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
    public static class RoutePointSBUtils
    {
        /// <summary>
        /// Argument checks throw before any route is touched. Per-route failures are caught, so one
        /// bad route does not stop the others.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IOffsetSaddleBend> GenPointSaddleBends(List<MepNetworkRoute> roughRoutes, XYZ point1,
            XYZ point2, XYZ paralDir, double centerHeight,
            double angle, RevitOrient uiSideOrient)
        {
            point1.AssertNotNull("point1");
            point2.AssertNotNull("point2");
            paralDir.AssertNotZeroVector("paralDir");
            // point2 must lie ahead of point1 along paralDir. Swapped or coincident points give a
            // non-positive distance and throw.
            double actualDist = point1.DistanceOnVector(point2, paralDir);
            if (!actualDist.IsPositive())
            {
                throw ExceptionHelper.ArgumentMustBePositive("paralDist", actualDist.ToString());
            }

            // ReSharper disable once PossibleNullReferenceException
            centerHeight.AssertPositive("centerHeight");
            uiSideOrient.AssertSideOrient();
            angle = angle.ToAcute2();

            List<IOffsetSaddleBend> result = new List<IOffsetSaddleBend>();
            List<MepNetworkRoute> validRoutes = OsbUtils.GetValidRoutes(roughRoutes).ToList();

            // Both planes share paralDir as their normal, so every route is cut at the same two
            // positions.
            Plane intersectPln1 = PlaneRevit.CreateByNormalAndOrigin(paralDir, point1);
            Plane intersectPln2 = PlaneRevit.CreateByNormalAndOrigin(paralDir, point2);
            foreach (MepNetworkRoute route in validRoutes)
            {
                // The three listed exceptions skip the route silently, and any other is passed to
                // DiagnosticUtils.Diagnostic.
                try
                {
                    List<IOffsetSaddleBend> osbs = GenPointSaddleBends(route, intersectPln1, intersectPln2, centerHeight,
                        angle,
                        uiSideOrient);
                    result.AddRange(osbs);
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

            // Each route adds at most one bend, so any route dropped by validation, failing, or
            // missing the planes triggers the warning.
            if (result.Count < roughRoutes.Count)
            {
                OsbUtils.SetShowWarning("翻弯尺寸不足，请尝试增加角度、距离，或减少高度。");
            }

            return result;
        }

        /// <summary>
        /// Plane hits on the begin and end element lines choose the case. The same centreHeight
        /// serves as the rise for every bend, and each element's own survey direction sets the
        /// side.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<IOffsetSaddleBend> GenPointSaddleBends(MepNetworkRoute route, Plane intersectPln1,
            Plane intersectPln2,
            double centerHeight, double angle, RevitOrient uiSideOrient)
        {
            List<IOffsetSaddleBend> result = new List<IOffsetSaddleBend>();
            if (route.GetParallelElems(false).Count > 0)
            {
                MEPCurve beginMep = route.GetParallelElems(false).First();
                MEPCurve endMep = route.GetParallelElems(false).Last();
                Line beginMepLine = beginMep.GetLine();
                Line endMepLine = endMep.GetLine();
                XYZ beginPt1 = intersectPln1.Intersect(beginMepLine);
                XYZ beginPt2 = intersectPln2.Intersect(beginMepLine);
                XYZ endPt1 = intersectPln1.Intersect(endMepLine);
                XYZ endPt2 = intersectPln2.Intersect(endMepLine);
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

                    // Beginning and end being one element always passes the first test, so a
                    // SingleSaddleBend is built.
                    if (beginMep.Id == endMep.Id)
                    {
                        SingleSaddleBend singleSaddleBend = new SingleSaddleBend(beginMep,
                            sharedPoint1,
                            sharedPoint2,
                            centerHeight,
                            angle, beginMep.GetSurveyDirection(uiSideOrient));
                        result.Add(singleSaddleBend);
                    }
                    else
                    {
                        TwoSaddleBend twoSaddleBend = new TwoSaddleBend(beginMep, endMep,
                            sharedPoint1,
                            sharedPoint2,
                            beginMep.GetSurveyDirection(uiSideOrient), centerHeight,
                            centerHeight, angle, angle);
                        result.Add(twoSaddleBend);
                    }
                }
                else if (beginPt1 != null && beginPt2 != null)
                {
                    // 两个都在baseRoute上。
                    SingleSaddleBend singleSaddleBend = new SingleSaddleBend(beginMep,
                        beginPt1, beginPt2,
                        centerHeight,
                        angle,
                        beginMep.GetSurveyDirection(uiSideOrient));
                    // This is reached when no crossing pair exists and both planes hit only the
                    // begin line.
                    result.Add(singleSaddleBend);
                }
                else if (endPt1 != null && endPt2 != null)
                {
                    // 两个都在endRoute上。
                    SingleSaddleBend singleSaddleBend = new SingleSaddleBend(endMep,
                        endPt1, endPt2,
                        centerHeight,
                        angle,
                        endMep.GetSurveyDirection(uiSideOrient));
                    // If the end line is not hit by both planes either, the route returns an empty
                    // list.
                    result.Add(singleSaddleBend);
                }
            }

            return result;
        }
    }
}
