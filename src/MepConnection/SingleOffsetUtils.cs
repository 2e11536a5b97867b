/*
 * Builds SingleOffset objects for a set of MEP curves around obstacles in two modes. Net-distance
 * mode pools the obstacle sample points from all curves, removes duplicates, and for each curve
 * asks RouteNetDistSBUtils for a foot point and centre offset. Length mode, for each curve, cuts
 * every obstacle with four planes around the curve and takes one point per obstacle. It then
 * centres a run of the given distance on the span of those points. In both modes a curve whose
 * offset construction throws one of the caught exceptions is left out, so the result can be
 * shorter than the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;


namespace MepConnection
{
    public static class SingleOffsetUtils
    {
        /// <summary>
        /// 生成距离偏移(Net Dist)的单管偏移计算所需数据信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SingleOffset> GenNetDistOffsets(List<MEPCurve> mainElems, List<ElemWrap> obstWraps, double netDist,
            double netHeight, double angle, NetDistDimMode mode, RevitOrient uiSideOrient, XYZ procDir, SizeType sizeType)
        {
            List<SingleOffset> sOffsets = new List<SingleOffset>();
            // Empty input returns early, before a base element is chosen from the list.
            if (mainElems.Count <= 0) return sOffsets;
            // 选择最平行的管道元素
            MEPCurve baseElem = OsbUtils.GetMostParalCount(mainElems, sizeType);
            // 基准举架障碍物的曲线采点点集
            List<XYZ> obstPnts = new List<XYZ>();
            // 计算障碍物的干扰曲线

            foreach (MEPCurve elem in mainElems)
            {
                var wrap = new ElemWrap(elem);
                // Points from every curve are pooled, so each curve below is measured against the
                // same obstacle set.
                obstPnts.AddRange(OsbUtils.CalcObstSolidPoints(wrap, obstWraps, netHeight, uiSideOrient, sizeType));
            }
            obstPnts = obstPnts.Distinct(XyzEqualityComparer.Fast).ToList();

            // 判断能否执行
            if (obstPnts.Count <= 0) return sOffsets;

            // 生成基准座标系
            XYZ rightSid = baseElem.GetDirectionVector().CrossProduct(baseElem.GetSurveyDirection(uiSideOrient)).Normalize();

            // 生成第一个偏移管附往开始点
            foreach (MEPCurve elem in mainElems)
            {
                XYZ surveryVec = elem.GetSurveyDirection(uiSideOrient);

                // Back only when procDir is obtuse to the curve; a perpendicular procDir gives
                // Front.
                RevitOrient procHO = procDir.AngleTo(elem.GetDirectionVector()).GreaterThan(Math.PI / 2, Constants.Epsilon)
                    ? RevitOrient.Back
                    : RevitOrient.Front;
            
                Plane centerPlane = OsbUtils.GenCenterPlane(elem, surveryVec);

                // Only the base curve passes null; every other curve passes rightSid, the cross
                // product of the base curve's direction and survey direction, so all share the
                // base curve's side axis.
                var parallelPnts = elem.Id == baseElem.Id
                    ? OsbUtils.PointsOnCenterPlane(obstPnts, elem, uiSideOrient, null)
                    : OsbUtils.PointsOnCenterPlane(obstPnts, elem, uiSideOrient, rightSid);

                XYZ start = RouteNetDistSBUtils.NetDistFootPoint(elem, parallelPnts,
                    netDist, angle, surveryVec, mode, elem.GetSelfDirection(procHO), sizeType);

                double offset = RouteNetDistSBUtils.NetDistCenterOffset(elem, parallelPnts,
                    netHeight, surveryVec, sizeType);

                // Curves rejected by the constructor are skipped; other exception types still
                // reach the caller.
                try
                {
                    SingleOffset offsetSaddleBend = new
                        SingleOffset(elem, start, offset, angle, surveryVec, elem.GetSelfDirection(procHO));
                    sOffsets.Add(offsetSaddleBend);
                }
                catch (PointNotInCurveExcepion)
                {
                }
                catch (MepCurveException)
                {
                }
            }

            return sOffsets;
        }

        /// <summary>
        /// 生成顺长偏移的单管偏移计算所需数据信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SingleOffset> GenLengthOffsets(IEnumerable<MEPCurve> mainElems,
            IEnumerable<ElemWrap> obstWraps, double distance, double height, double angle,
            RevitOrient uiSideOrient, XYZ procDir, SizeType st)
        {
            // An empty input gives an empty list; results come back in input order.
            List<SingleOffset> sOffsets = new List<SingleOffset>();

            foreach (var elem in mainElems)
                try
                {
                    var offset = CalcLsOffset(elem, obstWraps, distance, height, angle, uiSideOrient, procDir, st);
                    // Null means the curve met no obstacle or its offset could not be built.
                    if (offset != null)
                    {
                        sOffsets.Add(offset);
                    }
                }
                catch (PointNotInCurveExcepion)
                {
                }
                catch (MepCurveException)
                {
                }

            return sOffsets;
        }

        /// <summary>
        /// 把距离偏移原先的计算过程提取出来, 使之也能服务于顺长偏移.
        /// 过程参见 : 20180530 - 02 - 需求五 - 顺长节管、直通数据的自动生成
        /// </summary>
        /// <param name="mep">管道元素</param>
        /// <param name="obstWraps">障碍物集合</param>
        /// <param name="distance">顺长偏移的举架</param>
        /// <param name="angle">节管角度</param>
        /// <param name="height">净高</param>
        /// <param name="uiSideOrient">UI确定的测量方位</param>
        /// <param name="procDir">节管行进方向</param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SingleOffset CalcLsOffset(MEPCurve mep,
            IEnumerable<ElemWrap> obstWraps, double distance, double height, double angle,
            RevitOrient uiSideOrient, XYZ procDir, SizeType st)
        {
            XYZ surveyVec = mep.GetSurveyDirection(uiSideOrient);

            // 计算 管道 相对于障碍物们的方向 :  左 / 中 / 右, 这和uiSideOrient是没关系的.
            var pointNotInLine = CalcObstStartPoints(mep, obstWraps, surveyVec, st);


            // 顺长偏移计算
            if (pointNotInLine.Any())
            {
                // Obstacle points are projected onto the unbounded line so that points beside or
                // beyond the curve still get a position along it.
                var line = mep.GetLine();

                var unbound = line.GetUnbound();

                XYZ avgStart = null;

                // 有多个干扰
                // ReSharper disable once PossibleMultipleEnumeration
                if (pointNotInLine.Count == 1)
                {
                    // 只有一个干扰, 那就以干扰为中点对称生成管.
                    // ReSharper disable once PossibleMultipleEnumeration
                    avgStart = pointNotInLine.First().UnboundProject(unbound);
                }
                else
                {
                    // ReSharper disable once PossibleMultipleEnumeration
                    var tupleList = pointNotInLine.Select(e => e.UnboundProject(unbound)).ToList();

                    // Sorting along the line direction makes First and Last the two extreme
                    // projections. For projections at 2, 5 and 9 along the line, avgStart is at
                    // 5.5.
                    tupleList.Sort(PointDirectionComparer.Create(unbound.Direction));

                    avgStart = (tupleList.First() + tupleList.Last()) / 2;
                }

                var front = mep.GetSelfDirection(RevitOrient.Front);
                // 节管行进的方向
                var processDir = procDir.AngleTo(front).GreaterThan(Math.PI / 2, Constants.Epsilon) ? -front : front;

                // 行进方向开始点
                var start = avgStart - (processDir * (distance / 2));
                // With avgStart at 5.5 along processDir and distance 4, start is at 3.5, so the
                // run covers 3.5 to 7.5, centred on the obstacles. The height is passed as the
                // offset and surveyVec as the side vector.
                SingleOffset offset;
                try
                {
                    // Any constructor failure is logged and turned into null, so GenLengthOffsets
                    // skips this curve.
                    offset = new SingleOffset(mep, start, height, angle, surveyVec, processDir);
                }
                catch (Exception e)
                {
                    e.Diagnostic();
                    offset = null;
                }

                return offset;
            }

            // No obstacle reached the curve, so there is nothing to offset around.
            return null;
        }

        /// <summary>
        /// 计算一个管道元素（起点）相对于控件们的方位点集
        /// </summary>
        /// <param name="mep">管道元素引用</param>
        /// <param name="obstWraps">控件们的引用</param>
        /// <param name="surveyVec">测量方向</param>
        /// <param name="sizeType"></param>
        /// <returns>点集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<XYZ> CalcObstStartPoints(MEPCurve mep, IEnumerable<ElemWrap> obstWraps,
            XYZ surveyVec, SizeType sizeType)
        {
            List<XYZ> intersectPoints = new List<XYZ>();

            // The side orientation is derived once from surveyVec and reused for every obstacle.
            RevitOrient orient = mep.GetSelfSideOrient(surveyVec);

            foreach (var obstWrap in obstWraps)
            {
                var pnt = CalcObstStartPoint(mep, obstWrap, orient, sizeType);

                // Obstacles that leave nothing after the plane cuts give null and add no point.
                if (pnt != null)
                {
                    intersectPoints.Add(pnt);
                }
            }

            return intersectPoints;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ CalcObstStartPoint(MEPCurve mep, ElemWrap obstWrap,
            RevitOrient orient, SizeType sizeType)
        {
            // 建立4个平面以切割障碍物.
            mep.AssertRegularMep();
            obstWrap.AssertNotNullAndValid("obstWrap");
            orient.AssertSideOrient();

            // Each plane cut narrows the obstacle solid; the result is null once nothing of it
            // remains.
            var fourPlanes = mep.GenSelfFourPlanes(orient, sizeType);

            var solid = obstWrap.GetUnionSolid(false);

            foreach (var plane in fourPlanes.Values)
            {
                solid = solid.IntersectAllowNull(solid.CutByAllowNull(plane));
            }

            if (solid != null)
            {
                XYZ wise = mep.GetSelfDirection(orient);

                // The First point of the pair returned for the -wise direction is used as this
                // obstacle's position.
                var pair = solid.ClosestFarthestPoints(-wise, 100);

                return pair.First;
            }

            return null;
        }
    }
}
