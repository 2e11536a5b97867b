/*
 * Computes saddle bends (SingleSaddleBend) and offsets (SingleOffset) that route MEP curves around
 * obstacle elements, in two modes. In net-distance mode, the obstacles' clipped solids are merged
 * into one Rectangle3D on the survey plane of a chosen reference curve. That rectangle is
 * projected onto each main curve's own survey plane, and GetBendPosition and GetNetHeight turn it
 * into bend points and a real height. In length mode, each main curve is handled alone: one point
 * per obstacle is found, the points are centred on the curve's axis, and the given length or
 * distance is laid around that centre. Throughout, obstacle solids are cut by planes built from
 * the curve's size, and unbound position lines plus closest-edge points turn the cut solids into
 * coordinates.
 */
namespace Connection
{
    #region Using Directives
    using Autodesk.Revit.DB;
    using Common;
    using RevitCommon;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    #endregion
    /// <summary>
    /// Holds no fields, so every result depends only on the arguments and the Revit geometry passed
    /// in, and the public methods can be called in any order.
    /// </summary>
    public static class OsbUtils
    {
        /// <summary>
        /// Builds the merged rectangle once, using netHeight to limit how far the obstacle solids
        /// reach, and returns an empty list when no obstacle produces one. Start and end points
        /// come from the Back and Front orients, so they fall on opposite sides of the rectangle.
        /// Only PointNotInCurveExcepion and ValidMepCurveException are swallowed, and only around
        /// the constructor; exceptions thrown by GetBendPosition or GetNetHeight escape and end the
        /// whole call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SingleSaddleBend> GenNetDistSaddleBends(IEnumerable<MEPCurve> mainElems, IEnumerable<Element> obstElems, double netDist, double netHeight, double angle, RevitOrient uiSideOrient, SizeType st)
        {
            var res = new List<SingleSaddleBend>();
            // The chosen curve supplies the plane onto which the other curves' rectangles are
            // projected before merging; GetMostParallelCount asserts that mainElems is not empty.
            MEPCurve majorElement = GetMostParallelCount(mainElems, st);
            Rectangle3D intersection = GetIntersectionRectangle(majorElement, mainElems, obstElems, uiSideOrient, st,
                netHeight);
            if (intersection != null)
            {
                foreach (MEPCurve elem in mainElems)
                {
                    XYZ survey_direction = elem.GetSurveyDirection(uiSideOrient);
                    Plane survey_plane = GetSurveyPlane(elem, survey_direction);
                    // A null projection skips this curve only; the remaining curves are still
                    // processed.
                    Rectangle3D proj_intersect = intersection.ProjectTo(survey_plane);
                    if (proj_intersect != null)
                    {
                        XYZ position_start = GetBendPosition(elem, proj_intersect, netDist, angle, survey_direction, RevitOrient.Back, st);
                        XYZ position_end = GetBendPosition(elem, proj_intersect, netDist, angle, survey_direction, RevitOrient.Front, st);
                        Double netHeightReal = GetNetHeight(elem, proj_intersect, netHeight, survey_direction, st);
                        try
                        {
                            var saddleBend = new SingleSaddleBend(elem, position_start, position_end, netHeightReal, angle, survey_direction);
                            if (saddleBend != null)
                            {
                                res.Add(saddleBend);
                            }
                        }
                        catch (PointNotInCurveExcepion) { }
                        catch (ValidMepCurveException) { }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Unlike the net-distance variant, no rectangle is shared: each curve is measured only
        /// against the obstacles, and a null from CreateLengthSaddleBend (no obstacle hit, or
        /// failed construction) is simply not added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SingleSaddleBend> GenLengthSaddleBends(IEnumerable<MEPCurve> mainElems, IEnumerable<Element> obstElems, double length, double height, double angle, RevitOrient uiSideOrient, SizeType st)
        {
            var res = new List<SingleSaddleBend>();
            foreach (MEPCurve mainElem in mainElems)
            {
                try
                {
                    var saddleBend = CreateLengthSaddleBend(mainElem, obstElems, 
                        length, height, angle, uiSideOrient, st);
                    if (saddleBend != null)
                    {
                        res.Add(saddleBend);
                    }
                }
                catch (PointNotInCurveExcepion) { }
                catch (ValidMepCurveException) { }
            }
            return res;
        }

        /// <summary>
        /// Returns null when no obstacle yields an intersection point. Constructor failures are
        /// caught here as any Exception, shown through ErrorUtil and turned into null, so the
        /// caller's catches only see exceptions raised while finding the survey direction or the
        /// intersections.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SingleSaddleBend CreateLengthSaddleBend(MEPCurve mainElem, IEnumerable<Element> obstElems, double length, double height, 
            double angle, RevitOrient uiSideOrient, SizeType st)
        {
            XYZ surveyDirection = mainElem.GetSurveyDirection(uiSideOrient);
            List<XYZ> intersections = GetObstacleIntersections(mainElem, obstElems, surveyDirection, st);
            SingleSaddleBend mainSaddleBend;
            if(intersections.Any())
            {
                // 计算交点的合适的中点
                var mainItemCurve = mainElem.GetLine().GetUnbound();

                XYZ intersectionMid = null;
                // With one point, its projection onto the unbound axis is the centre. With
                // several, all are projected, sorted along the axis direction, and the first and
                // last are averaged, so the centre is the middle of the span covering every
                // obstacle. For example, projections at 2, 8 and 5 units give a centre at 5; with
                // length 4 the bend runs from 3 to 7.
                if(intersections.Count == 1)
                {
                    intersectionMid = intersections.First().UnboundProject(mainItemCurve);
                }
                else
                {
                    // 利用包络体求平均位置
                    // 投影
                    intersections = intersections.Select(a => a.UnboundProject(mainItemCurve))
                        .ToList();
                    // 排序
                    intersections.Sort(
                        PointDirectionComparer.Create(mainItemCurve.Direction));
                    // 计算合适的位置
                    intersectionMid =
                        (intersections.First() + intersections.Last()) / 2;
                }
                // 开始位置
                XYZ pointStart = intersectionMid - mainItemCurve.Direction * length / 2;
                // 结束位置
                XYZ pointEnd = intersectionMid + mainItemCurve.Direction * length / 2;
                // 构造返回值
                try
                {
                    // Start and end sit length/2 either side of the centre along the curve's
                    // direction, so their order follows the unbound line's direction, not the
                    // survey side.
                    mainSaddleBend = new SingleSaddleBend(mainElem,
                        pointStart, pointEnd, height, angle,
                        surveyDirection);
                }
                catch(Exception ex)
                {
                    ErrorUtil.ShowExceptionMessage(ex);
                    mainSaddleBend = null;
                }
               
            }
            else
            {
                return null;
            }

            return mainSaddleBend;
        }

        /// <summary>
        /// Shares the merged-rectangle steps of GenNetDistSaddleBends but produces one offset point
        /// per curve instead of a start and end pair. procDir decides which side of the rectangle
        /// that point is placed on, and it is passed to SingleOffset unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SingleOffset> GenNetDistOffsets(IEnumerable<MEPCurve> mainElems,
            IEnumerable<Element> obstElems, double netDist, double netHeight, double angle, RevitOrient uiSideOrient,
            XYZ procDir, SizeType st)
        {
            var res = new List<SingleOffset>();
            MEPCurve majorElement = GetMostParallelCount(mainElems, st);
            Rectangle3D intersection = GetIntersectionRectangle(majorElement, mainElems, obstElems, uiSideOrient, st, 
                netHeight);
            if (intersection != null)
            {
                foreach (MEPCurve elem in mainElems)
                {
                    // other_orient becomes Back when procDir points more than a right angle away
                    // from this curve's direction vector, otherwise Front, so curves running
                    // against procDir still have their point placed on the side procDir heads
                    // toward.
                    XYZ survey_direction = elem.GetSurveyDirection(uiSideOrient);
                    // 根据与偏位方向的同向性确定行进方向的另一侧
                    RevitOrient other_orient =
                        procDir.AngleTo(elem.GetDirectionVector()).GreaterThan(Math.PI / 2, 1e-09) ?
                        RevitOrient.Back : RevitOrient.Front;

                    Plane survey_plane = GetSurveyPlane(elem, survey_direction);
                    Rectangle3D proj_intersect = intersection.ProjectTo(survey_plane);
                    if (proj_intersect != null)
                    {
                        // GetBendPosition and GetNetHeight run outside the try, so their
                        // InvalidOperationException or InvalidNetHeightException aborts the loop
                        // for all curves.
                        XYZ position = GetBendPosition(elem, proj_intersect, netDist, angle, survey_direction, other_orient, st);
                        Double netHeightReal = GetNetHeight(elem, proj_intersect, netHeight, survey_direction, st);
                        try
                        {
                            var offset = new SingleOffset(elem, position, netHeightReal, 
                                angle, survey_direction, procDir);
                            if (offset != null)
                            {
                                res.Add(offset);
                            }
                        }
                        catch (PointNotInCurveExcepion) { }
                        catch (ValidMepCurveException) { }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Handles each curve on its own, like GenLengthSaddleBends; curves with no obstacle hit or
        /// a failed construction are left out of the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SingleOffset> GenLengthOffsets(IEnumerable<MEPCurve>mainElems, 
            IEnumerable<Element> obstElems, double distance, double height, double angle,
            RevitOrient uiSideOrient, XYZ procDir, SizeType st)
        {
            var res = new List<SingleOffset>();
            foreach (MEPCurve mainElem in mainElems)
            {
                try
                {
                    var offset = CreateLengthOffset(mainElem, obstElems, distance,
                        height, angle, uiSideOrient, procDir, st);
                    if (offset != null)
                    {
                        res.Add(offset);
                    }
                }
                catch (PointNotInCurveExcepion) { }
                catch (ValidMepCurveException) { }
            }
            return res;
        }

        /// <summary>
        /// Finds the centre exactly as CreateLengthSaddleBend does, then backs off half the
        /// distance along the offset direction. Unlike GenNetDistOffsets, the direction handed to
        /// SingleOffset is the curve's own Front direction (possibly flipped), not procDir.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SingleOffset CreateLengthOffset(MEPCurve mainElem, IEnumerable<Element> obstElems, double distance, double height,
            double angle , RevitOrient uiSideOrient, XYZ procDir, SizeType st)
        {
            XYZ surveyDirection = mainElem.GetSurveyDirection(uiSideOrient);
            List<XYZ> intersections = GetObstacleIntersections(mainElem, obstElems, surveyDirection, st);
            SingleOffset mainOffset;
            if(intersections.Any())
            {
                // 计算交点的合适的中点
                var mainItemCurve = mainElem.GetLine().GetUnbound();
                
                XYZ intersectionMid = null;
                if(intersections.Count == 1)
                {
                    intersectionMid = intersections.First().UnboundProject(mainItemCurve);
                }
                else
                {
                    // 利用包络体求平均位置
                    // 投影
                    intersections = intersections.Select(a => a.UnboundProject(mainItemCurve))
                        .ToList();
                    // 排序
                    intersections.Sort(
                        PointDirectionComparer.Create(mainItemCurve.Direction));
                    // 计算合适的位置
                    intersectionMid =
                        (intersections.First() + intersections.Last()) / 2;
                }
                // 偏移方向
                XYZ selfTop = mainElem.GetSelfDirection(RevitOrient.Front);
                // Front is negated when it is more than a right angle from procDir, so the offset
                // always heads the same general way as procDir. Example: with the centre at 5
                // along that direction and distance 4, the offset position is at 3.
                XYZ selfOffsetDirection = procDir.AngleTo(selfTop).GreaterThan(Math.PI / 2, 1e-09) ? -selfTop : selfTop;
                // 开始位置
                XYZ position = intersectionMid - selfOffsetDirection * distance / 2;
                // 构造
                try
                {
                    // Any failure here is reported through ErrorUtil and gives null, which
                    // GenLengthOffsets skips.
                    mainOffset = new SingleOffset(mainElem,
                        position, height, angle, surveyDirection, selfOffsetDirection);
                }
                catch(Exception ex)
                {
                    ErrorUtil.ShowExceptionMessage(ex);
                    mainOffset = null;
                }
               
            }
            else
            {
                return null;
            }

            return mainOffset;
        }

        
        /// <summary>
        /// 生成图面中的碰撞相交矩形
        /// </summary>
        /// <param name="cutable">被障碍穿过的侧边方向</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Rectangle3D GetIntersectionRectangle(MEPCurve cutable, IEnumerable<MEPCurve> mainElems, IEnumerable<Element> obstElems,
            RevitOrient obstCrossSideOrient,
            SizeType sizeType, double height)
        {
            // 保存包络体
            Rectangle3D intersection;
            // Stays null when no curve gets a rectangle from any obstacle; callers treat null as
            // nothing to generate.
            intersection = null;
            // 相交矩形
            foreach (MEPCurve elem in mainElems)
            {
                // Per curve, all obstacle rectangles are combined into one that contains them all;
                // ExpandSelfToContain's result is not assigned, so the merge happens through item
                // itself.
                Rectangle3D item = null;
                foreach (Element obst in obstElems)
                {
                    // 生成障碍物穿过的矩形
                    Rectangle3D itemIntersect = GetObstacleRectangle(elem,
                        obst, obstCrossSideOrient, sizeType, height);
                    // 将所有的矩形（选定高度部分）收集合并到一起
                    if (itemIntersect != null)
                    {
                        // The first non-null rectangle becomes the accumulator, and later ones
                        // grow it.
                        if (item == null)
                        {
                            item = itemIntersect;
                        }
                        else
                        {
                            // 进行合并
                            item.ExpandSelfToContain(itemIntersect);
                        }
                    }
                }
                if (item != null)
                {
                    // 将多个矩形合并
                    if (intersection == null)
                    {
                        // The first curve that has any rectangle supplies the base unchanged,
                        // without projection onto the cutable plane.
                        intersection = item;
                    }
                    else
                    {
                        // 将其它的矩形投影到cutable所在平面上
                        XYZ surveyDir = cutable.GetSurveyDirection(obstCrossSideOrient);
                        // Later curves' rectangles are projected onto the cutable curve's survey
                        // plane so they lie in the same plane as the accumulator before merging; a
                        // null projection is dropped.
                        Plane plane = GetSurveyPlane(cutable, surveyDir);
                        Rectangle3D item2 = item.ProjectTo(plane);
                        // 做合并
                        if (item2 != null)
                        {
                            intersection.ExpandSelfToContain(item2);
                        }
                    }
                }
            }
            return intersection;
        }

        /// <summary>
        /// 得到与指定方向垂直的、通过取类的中点的平面
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="sur_dir"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Plane GetSurveyPlane(MEPCurve elem, XYZ sur_dir)
        {
            // The plane passes through the curve's middle point with X along its Front direction
            // and Y along the survey direction, so it contains the axis and the direction of the
            // bend.
            XYZ survey_pos = elem.MiddlePoint();
            XYZ survey_front = elem.GetSelfDirection(RevitOrient.Front);
            return PlaneRevit.CreateByOriginAndBasis(survey_pos, survey_front, sur_dir);
        }

        /// <summary>
        /// 得到与走向相同的尺寸
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="survey_direction"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetHalfSizeBySurvey(MEPCurve elem, XYZ survey_direction, SizeType st)
        {
            // Returns half the size measured along the survey direction: half the diameter for
            // round curves, half the height when the survey direction meets the Top or Bottom
            // side, and half the width for Left or Right. Example: a 400 by 200 rectangular duct
            // surveyed toward Top gives 100. Any other side orient throws.
            if (elem.IsRound())
            {
                return elem.GetDiameter(st) / 2;
            }
            #region 如果是矩形风管，根据所在的截面情况，提取相应的尺寸
            RevitOrient elem_so = elem.GetSelfSideOrient(survey_direction);
            switch (elem_so)
            {
                case RevitOrient.Top:
                case RevitOrient.Bottom:
                    {
                        return elem.GetHeight(st) / 2;
                    }
                case RevitOrient.Left:
                case RevitOrient.Right:
                    {
                        return elem.GetWidth(st) / 2;
                    }
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("sideOrient", elem_so.ToString());
            }
            #endregion
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Line CreateMidLine(XYZ start, XYZ end, XYZ line_dir)
        {
            // Produces an unbound line through the midpoint of the two points; for example, points
            // (0,0,0) and (4,2,0) give a line through (2,1,0) along line_dir.
            start.AssertNotNull("p0");
            end.AssertNotNull("p1");
            line_dir.AssertNotZeroVector("lindDir");
            return Line.CreateUnbound((start + end) / 2, line_dir); ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetClosestPoint(Line positionLine, Curve curve)
        {
            // May return null; both callers check or sort the results.
            return positionLine.ComputeClosestPoint(curve);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetClosestPoint(Line positionLine, Solid solid)
        {

            // A null solid or one without positive volume (tolerance 1e-9) gives null. Otherwise
            // each edge's closest point to the line is collected, and the candidate nearest the
            // line is returned; no edge yielding a point also gives null.
            if (solid != null && solid.Volume.IsPositive(1e-09))
            {
                #region 取最近点
                List<XYZ> points = new List<XYZ>();
                foreach (Edge edge in solid.Edges)
                {
                    XYZ item = GetClosestPoint(positionLine, edge.AsCurve());
                    if (item != null)
                    {
                        points.Add(item);
                    }
                }
                if (points.Count > 0)
                {
                    points = points.OrderBy(a => a.DistanceTo(positionLine)).ToList();
                    return points.First();
                }
                else
                {
                    return null;
                }
                #endregion
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 通过穿越障碍物求点
        /// </summary>
        /// <param name="mainElem"></param>
        /// <param name="obstElems"></param>
        /// <param name="selfSurveyDir"></param>
        /// <param name="sizeType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<XYZ> GetObstacleIntersections(MEPCurve mainElem, IEnumerable<Element> obstElems, XYZ selfSurveyDir, SizeType sizeType)
        {
            // The survey direction is turned into a side orient once and reused for every
            // obstacle; obstacles that give no point are skipped, and the order of the result
            // follows obstElems.
            List<XYZ> res = new List<XYZ>();

            RevitOrient selfSureyOrient = mainElem.GetSelfSideOrient(selfSurveyDir);

            foreach (Element obstElem in obstElems)
            {
                XYZ intersection = GetObstacleIntersection(mainElem, obstElem, selfSureyOrient, sizeType);
                if (intersection != null)
                {
                    res.Add(intersection);
                }
            }

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetObstacleIntersection(MEPCurve mainElem, Element obstElem, RevitOrient selfSureyOrient, SizeType sizeType)
        {
            #region 参数检查
            mainElem.AssertRegularMep();
            obstElem.AssertNotNullAndValid("obstElem");
            selfSureyOrient.AssertSideOrient();
            #endregion
            // The four planes come from the curve's own size for the given orient; the obstacle's
            // solid is cut by each in turn, keeping only the part inside all of them.
            Dictionary<RevitOrient, Plane> osbs_otherFourplanes = mainElem.GenSelfFourPlanes(selfSureyOrient, sizeType);

            #region 得到障碍物与四平面相交的立体
            Solid otherSolid = obstElem.GetSolid();
            foreach (Plane plane in osbs_otherFourplanes.Values)
            {
                // Each step replaces the solid with its intersection with the piece CutBy leaves,
                // so the result narrows with every plane.
                otherSolid = otherSolid.IntersectSolid(otherSolid.CutBy(plane));
            }
            #endregion
            #region 计算相交点
            if (otherSolid != null)
            {
                // The survey direction and a centre plane for the swapped orient are used to build
                // position lines around the obstacle's bounding box.
                XYZ selfSurveyDirection = mainElem.GetSelfDirection(selfSureyOrient);
                Plane selfCenterPlane = mainElem.GetSelfCenterPlane(selfSureyOrient.Swap());

                #region 构造线
                // The curve direction and the survey direction must be perpendicular and both lie
                // in the centre plane, or CreatePositionLines throws; only the Top line, offset
                // along the survey direction, is used to pick the point.
                var positionLines = CreatePositionLines(mainElem.GetDirectionVector(), selfSurveyDirection, obstElem, selfCenterPlane);
                #endregion
                return GetClosestPoint(positionLines[RevitOrient.Top],
                    otherSolid);
            }
            else
            {
                return null;
            }
            #endregion
        }

        /// <summary>
        /// 复杂的求相交点的函数
        /// </summary>
        /// <param name="dirX"></param>
        /// <param name="dirY"></param>
        /// <param name="elem"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dictionary<RevitOrient, Line> CreatePositionLines(XYZ dirX, XYZ dirY, Element elem, Plane plane)
        {
            // 参数检查
            elem.AssertNotNullAndValid("elem");
            #region 检查参数，需要
            // 3：根据坐标方向
            // 根据所属的坐标轴确定三个方向,另外一个方向直接计算
            // 需要检查是否保证dirX与diY、diZ垂直
            dirX.AssertNotZeroVector("dirX");
            // Both directions must be non-zero, perpendicular within 1e-9 and parallel to the
            // plane, otherwise NotPerpendicularException or NotParallelException is thrown before
            // any geometry is built.
            dirY.AssertNotZeroVector("dirY");
            if (!dirX.DotProduct(dirY).IsAlmostZero(1e-09))
            {
                throw new NotPerpendicularException();
            }
            if (!dirX.DotProduct(plane.Normal).IsAlmostZero(1e-09)
                || !dirY.DotProduct(plane.Normal).IsAlmostZero(1e-09))
            {
                throw new NotParallelException();
            }
            #endregion

            // 得到几何包围盒
            BoundingBoxXYZ boundingBox = elem.get_BoundingBox(null);
            // 包围盒中心点
            XYZ bbCenter = boundingBox.Center();
            XYZ bbCenterOnPlane = bbCenter.Project(plane);
            // Offsetting by the full bounding-box diagonal, twice the box's half-diagonal, places
            // every line outside the element's box. Example: a 2 by 2 by 1 box has diagonal 3, so
            // the Top line passes 3 units along dirY from the projected centre.
            double length = (boundingBox.Max - boundingBox.Min).GetLength();
            XYZ leftPoint = bbCenterOnPlane - dirX * length;
            XYZ rightPoint = bbCenterOnPlane + dirX * length;
            XYZ bottomPoint = bbCenterOnPlane - dirY * length;
            XYZ topPoint = bbCenterOnPlane + dirY * length;
            // 生成线
            Line lineOfLeft = Line.CreateUnbound(leftPoint, dirY);
            Line lineOfRight = Line.CreateUnbound(rightPoint, dirY);
            Line lineOfBottom = Line.CreateUnbound(bottomPoint, dirX);
            Line lineOfTop = Line.CreateUnbound(topPoint, dirX);
            // Back and Front are the lines offset along minus and plus dirX and run along dirY;
            // Bottom and Top are offset along minus and plus dirY and run along dirX.
            var res = new Dictionary<RevitOrient, Line>
            {
                { RevitOrient.Back, lineOfLeft},
                { RevitOrient.Front, lineOfRight },
                { RevitOrient.Bottom, lineOfBottom },
                { RevitOrient.Top, lineOfTop }
            };
            return res;
        }

        /// <summary>
        /// 得到障碍物穿过指定方向（走向方向，侧边外接截面方向）的相交矩形
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="obstElem"></param>
        /// <param name="surveyDirection"></param>
        /// <param name="st"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Rectangle3D GetObstacleRectangle(MEPCurve elem, Element obstElem, RevitOrient surveyDirection,
        SizeType st, double height)
        {
            // Nothing is returned for an obstacle whose cut solid is not valid. Otherwise the four
            // position lines are built around the main curve in its survey plane, and each line's
            // closest point on the cut solid is taken. Those points are sorted along Front to get
            // the X extent and mid-line, then along the survey direction to get the Y extent and
            // mid-line. The meeting point of the two mid-lines, projected onto the survey plane,
            // becomes the rectangle centre.
            Solid intersection = GetObstacleSolid(elem, obstElem, surveyDirection, st, height);
            if (intersection.IsValid())
            {
                XYZ survey_front = elem.GetSurveyFront();
                XYZ survey_direction = elem.GetSurveyDirection(surveyDirection);
                Plane survey_plane = GetSurveyPlane(elem, elem.GetSurveyDirection(surveyDirection));
                #region 定位点与定位线
                var position = CreatePositionLines(survey_front,
                    survey_direction, elem, survey_plane);
                #endregion
                var positionLines = position.Values;
                #region 1. 生成矩形边界
                List<XYZ> intersectionPoints = positionLines.Select(line => GetClosestPoint(line, intersection)).ToList();
                intersectionPoints.Sort(
                    PointDirectionComparer.Create(survey_front));
                Line line1 = CreateMidLine(intersectionPoints.First(), intersectionPoints.Last(), survey_direction);
                // Example: points at 1, 2, 6 and 7 along Front give an X size of 6, and the
                // mid-line passes through the midpoint of the points at 1 and 7.
                Double sizeBySurveyTop = intersectionPoints.First().DistanceOnVector(intersectionPoints.Last(), survey_front);

                intersectionPoints.Sort(
                    PointDirectionComparer.Create(survey_direction));
                // The second sort reorders the same list, so the second extent and mid-line use
                // the extreme points along the survey direction.
                Line line2 = CreateMidLine(intersectionPoints.First(), intersectionPoints.Last(), survey_front);
                Double sizeBySelfDirection = intersectionPoints.First().DistanceOnVector(intersectionPoints.Last(), survey_direction);
                var result_point_on_line1 = line1.GetOverlapedPoints(line2).First;
                // 投影部分
                XYZ result_point = result_point_on_line1.Project(survey_plane);
                // 矩形
                Rectangle3D res = new Rectangle3D(result_point, survey_front, survey_direction, sizeBySurveyTop, sizeBySelfDirection);
                #endregion
                return res;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 得到障碍穿过指定方向（走向方向，侧边外接截面方向）在高度方向的交集
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="obstElem"></param>
        /// <param name="surveyDirection"></param>
        /// <param name="st"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Solid GetObstacleSolid(MEPCurve elem, Element obstElem, RevitOrient surveyDirection, SizeType st, double height)
        {
            #region 参数检查
            // Cuts the obstacle with the four boundary planes of the curve and then with one more
            // plane. That plane's normal is the survey direction, and it sits halfSize + height
            // back from the middle point along that direction. Example: with half-size 0.5 and
            // height 2, it is 2.5 back from the middle point, which limits how deep the kept part
            // of the obstacle may reach.
            elem.AssertRegularMep();
            obstElem.AssertNotNullAndValid("obstElem");
            #endregion
            var otherBs = GetBoundaryPlanes(elem, surveyDirection, st);
            #region 初始化自身的检查平面
            XYZ direction = elem.GetSurveyDirection(surveyDirection);
            double heightOfSelf = GetHalfSizeBySurvey(elem, direction, st);
            Plane selfPlaneOpt = PlaneRevit.CreateByNormalAndOrigin(direction,
                elem.MiddlePoint() - direction * (heightOfSelf + height));
            #endregion
            List<Plane> allPlanes = new List<Plane>();
            allPlanes.AddRange(otherBs);
            allPlanes.Add(selfPlaneOpt);

            Solid otherSolid = obstElem.GetSolid();
            foreach (Plane plane in allPlanes)
            {
                otherSolid = otherSolid.IntersectSolid(otherSolid.CutBy(plane));
            }
            return otherSolid;
        }

        /// <summary>
        /// 得到构成管段边界的四个平面（前后与两侧，按照尺寸切割）
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="surveyDirection"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Plane> GetBoundaryPlanes(MEPCurve elem, RevitOrient surveyDirection, SizeType st)
        {
            // sideDirection is perpendicular to both the survey direction and the curve's Front,
            // so the two side planes bound the curve across the bend direction.
            XYZ selfSurveyDirection = elem.GetSurveyDirection(surveyDirection);
            XYZ sideDirection = selfSurveyDirection.CrossProduct(elem.GetSurveyFront());

            double height = double.MinValue;
            if (elem.IsRound())
            {
                height = elem.GetDiameter(st) / 2;
            }
            else
            {
                // The mapping is the reverse of GetHalfSizeBySurvey: when the survey meets Top or
                // Bottom, half the width is used, because these planes measure across the survey
                // direction, not along it; the initial double.MinValue is always replaced or an
                // exception is thrown.
                RevitOrient selfSOrient = elem.GetSelfSideOrient(selfSurveyDirection);
                switch (selfSOrient)
                {
                    case RevitOrient.Top:
                    case RevitOrient.Bottom:
                        height = elem.GetWidth(st) / 2;
                        break;
                    case RevitOrient.Left:
                    case RevitOrient.Right:
                        height = elem.GetHeight(st) / 2;
                        break;
                    default:
                        throw ExceptionHelper.ArgumentOutOfRange("selfOrientBySurveyTop", selfSOrient.ToString());
                }
            }
            List<Plane> list = new List<Plane>();

            #region 得到这四个平面
            Line mepline = elem.GetLine();
            XYZ surveyBack = mepline.GetEndPointByDirection(elem.GetSurveyFront());
            // The two end planes sit at the line's end points with opposite normals along Front,
            // bounding the cut to the curve's length.
            Plane fromPlane = PlaneRevit.CreateByNormalAndOrigin(-elem.GetSurveyFront(), surveyBack);
            list.Add(fromPlane);
            XYZ surveyFront = mepline.GetEndPointByDirection(-elem.GetSurveyFront());
            Plane toPlane = PlaneRevit.CreateByNormalAndOrigin(elem.GetSurveyFront(), surveyFront);
            list.Add(toPlane);
            // The side planes sit half-size either side of the axis with normals pointing back
            // toward it.
            Plane topPlane = PlaneRevit.CreateByNormalAndOrigin(-sideDirection, surveyBack + sideDirection * height);
            list.Add(topPlane);
            Plane bottomPlane = PlaneRevit.CreateByNormalAndOrigin(sideDirection, surveyBack - sideDirection * height);
            list.Add(bottomPlane);

            #endregion
            return list;
        }

        /// <summary>
        /// 得到高度尺寸
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="netHeight"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Double GetNetHeight(MEPCurve elem, Rectangle3D intersection, double netHeight,
            XYZ surveyDirection, SizeType sizeType)
        {
            // 1. 净高度是否有效
            if (!netHeight.IsPositive(1e-09))
            {
                // Zero and negative heights are rejected, by IsPositive with a 1e-9 tolerance.
                throw new ArgumentOutOfRangeException("netHeight", "净高度必须为非负数");
            }
            // 2. 障碍穿越截面与主管穿越方向的平行性
            if (!(intersection.BasisX).IsParallelTo(elem.GetDirectionVector(),
                Math.PI / 180 / 10))
            {
                // The rectangle's X axis must run along the curve within one tenth of a degree, as
                // produced by the projection onto the curve's survey plane.
                throw new InvalidOperationException("障碍截面的X方向与翻弯/偏移主管的行进方向不平行。");
            }
            #region 3. 可以确定与偏移/翻弯方向是同一个方向
            // Only Inside and Outside size types are accepted, and the rectangle's Y axis must
            // point the same way as the survey direction.
            if (sizeType != SizeType.Inside && sizeType != SizeType.Outside)
            {
                throw new ArgumentException("st");
            }
            if (!intersection.BasisY.IsSameDirectionAs(surveyDirection))
            {
                throw new InvalidOperationException("障碍截面的Y方向与翻弯/偏移的方向不一致。");
            }
            #endregion
            // 4. 计算主管在行进方向的尺寸
            double sizeBySelfSurvey = GetHalfSizeBySurvey(elem, surveyDirection, sizeType);
            // 得到主管线
            Line elemCurve = elem.GetLine();
            #region 计算原始尺寸值
            // 得到主管线上最接近截面矩形avoidanceRectangle相对于矩形中心点的偏左点
            XYZ unboundProject1 = (intersection.GetFeaturePoint(Rectangle3DPosition.MaxY));
            // The rectangle's MaxY point is projected onto the unbound curve line; originalDiff is
            // its distance from that projection minus the curve's half-size, and it is used only
            // in the exception message.
            XYZ closestPoint1 = elemCurve.UnboundProject(unboundProject1);
            // 原始的差值
            double originalDiff = closestPoint1.DistanceTo(unboundProject1) - sizeBySelfSurvey;
            #endregion
            // 其它两点，X向右一个截面尺寸
            XYZ unboundProject = (unboundProject1 + surveyDirection * netHeight);
            // The target point moves netHeight plus the curve's half-size past the MaxY point
            // along the survey direction. Example: MaxY 3 from the axis, netHeight 1 and half-size
            // 0.5 give a point 4.5 from the axis, so 4.5 is returned.
            XYZ unboundProject2 = unboundProject + surveyDirection * sizeBySelfSurvey;
            // 最近点，X向右一个截面尺寸
            XYZ closestPoint2 = elemCurve.UnboundProject(unboundProject2);
            // 小截面的尺寸
            XYZ diff = unboundProject2 - closestPoint2;
            // 如果验证平行，计算两点的距离
            bool sameDirectoin = !diff.IsZeroLength() &&
                diff.IsSameDirectionAs(surveyDirection);
            // If the moved point sits on the axis or on the opposite side of it, no valid height
            // exists and InvalidNetHeightException is thrown.
            if (!sameDirectoin)
            {
                // 如果出错，就报相应的错
                throw new InvalidNetHeightException(originalDiff, netHeight);
            }
            return diff.GetLength();
        }

        /// <summary>
        /// 生成障碍物穿越主管段翻弯情况下的开始位置点：起点或者终点
        /// </summary>
        /// <param name="mainElem">主管风管</param>
        /// <param name="avoidanceRectangle">障碍穿越截面矩形</param>
        /// <param name="netDist">净距</param>
        /// <param name="angle">角度（弧度）</param>
        /// <param name="surveyDirection">翻弯方向</param>
        /// <param name="orient">查询方式</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static XYZ GetBendPosition(MEPCurve mainElem, Rectangle3D avoidanceRectangle, double netDist, double angle, XYZ surveyDirection,
            RevitOrient orient, SizeType st)
        {
            #region 参数检查
            mainElem.AssertNotNullAndValid("mainElem");
            // Only Front and Back are allowed; the rectangle's X axis must run along the chosen
            // self direction within a tenth of a degree.
            orient.AssertFrontBack();
            #endregion
            // 被碰撞截面（碰撞区域）的行进方向
            // 定位方向的另一侧
            // 计算位置之前的准备条件
            XYZ itemSelfDirection = mainElem.GetSelfDirection(orient);
            //　如果主管的行进方向不平行于截面矩形的高度方向，则报错
            if (!(avoidanceRectangle.BasisX).IsParallelTo(itemSelfDirection, Math.PI / 180 / 10))
            {
                throw new InvalidOperationException("障碍穿越截面矩形的方向与翻弯主管行进方向不平行");
            }
            //(0) 主管与路由障碍物的最近点
            XYZ closestPoint = avoidanceRectangle.Center - itemSelfDirection * avoidanceRectangle.SizeX / 2;
            //(1)计算开始偏位的起始定位点；障碍管道的下边沿中心位置点
            XYZ vertexOfNetDist = mainElem.GetLine().UnboundProject(closestPoint - itemSelfDirection * netDist);
            //　弧度->角度(180)，annulus_角度
            double annulus_Degree = (Math.PI - angle) / 2;
            // 获取障碍管道的尺寸（height）
            RevitOrient selfOrient = mainElem.GetSelfSideOrient(surveyDirection);
            // The half-size is taken along the survey side. Because (PI - angle)/2 subtracted from
            // PI/2 equals angle/2, the extra set-back is tan(angle/2) * halfSize.
            double halfSize = mainElem.GetSizeBySelfOrient(selfOrient, st) / 2;
            // 主管沿主管走向轴线翻弯后（沿障碍底部偏移），障碍管道之间距离变化的高度 netHeightX
            double mainSizeChangedXDirection = Math.Tan(Math.PI / 2 - annulus_Degree) * halfSize;
            //　障碍管道与主管相交,障碍物在主管下方
            // 行进方向上确定的最终点，位置
            XYZ result = vertexOfNetDist - itemSelfDirection * mainSizeChangedXDirection;
            // Example: centre 10 along the direction, SizeX 4, netDist 1, angle PI/2 and half-size
            // 0.5 give 10 - 2 - 1 - 0.5 = 6.5.
            return result;
        }
        #region 可公开生成的工具
        /// <summary>
        /// 得到沿服务方向的最为平行的最粗糙风管
        /// </summary>
        /// <param name="elems"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve GetMostParallelCount(IEnumerable<MEPCurve> elems, SizeType st)
        {
            // One curve is returned as is, and two go straight to the roughness comparison.
            elems.AssertNotNullOrEmpty("elems");
            if (elems.Count() == 1)
            {
                return elems.First();
            }
            else if (elems.Count() == 2)
            {
                // 如果只有两个，选择最为粗糙的那个
                return MepRoughnessComparer.GetMostRoughElem(st, elems);
            }
            else
            {
                Dictionary<MEPCurve, int> saveInfos = new Dictionary<MEPCurve, int>();
                // 获取最粗糙的计数最高的风管
                var height_elems = elems.ToList();

                // Each curve counts only later curves that are centre-parallel to it, so in a
                // parallel group the earliest one scores highest. Example: three mutually parallel
                // curves A, B and C score 2, 1 and 0, so only A reaches the maximum and is
                // returned.
                for (int count = 0; count < height_elems.Count; count++)
                {
                    var item = height_elems[count];
                    // A curve appearing twice in elems makes Dictionary.Add throw
                    // ArgumentException.
                    saveInfos.Add(item, 0);
                    for (int count2 = count + 1; count2 < height_elems.Count; count2++)
                    {
                        var item2 = height_elems[count2];
                        if (item.IsCenterParallelTo(item2))
                        {
                            saveInfos[item]++;
                        }
                    }
                }

                #region 根据计数的最大值保留风管
                int maxCount = saveInfos.Values.Max();
                // With no parallel pair at all, the roughest of all the curves is chosen.
                if (maxCount == 0)
                {
                    return MepRoughnessComparer.GetMostRoughElem(st, elems);
                }
                else
                {
                    // 根据计数的最大值保留风管
                    var resultelems = new List<MEPCurve>();
                    foreach (var info in saveInfos)
                    {
                        if (info.Value == maxCount)
                        {
                            resultelems.Add(info.Key);
                        }
                    }
                    // Ties at the maximum count are settled by MepRoughnessComparer among the tied
                    // curves only.
                    return MepRoughnessComparer.GetMostRoughElem(st, resultelems);
                }
                #endregion
            }
        }
        #endregion





        /// <summary>
        /// 判断偏移过程中与elem管的哪个方向与行进方向的角度更小
        /// </summary>
        /// <param name="proceduringElem"></param>
        /// <param name="refElem"></param>
        /// <param name="refOrient"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static RevitOrient GetProceedingOrient(MEPCurve proceduringElem, MEPCurve refElem, RevitOrient refOrient)
        {
            #region 参数检查
            proceduringElem.AssertRegularMep();
            refElem.AssertRegularMep();
            refOrient.AssertFrontBack();
            #endregion
            // Compares refElem's direction for the given orient with proceduringElem's Front
            // direction. An acute angle gives Front, any other gives Back, and a perpendicular
            // pair throws InvalidOperationException.
            XYZ dir = refElem.GetSelfDirection(refOrient);
            // 参照方向
            XYZ standard = proceduringElem.GetSelfDirection(RevitOrient.Front);
            // 行进与参照方向垂直，报错
            if (dir.IsPerpendicularTo(standard))
            {
                throw new InvalidOperationException("由参照管线计算其它管线的偏移行进方向时，其它管线与参照管线不能垂直。");
            }
            if (dir.AngleTo(standard).IsAcuteAngle())
            {
                return RevitOrient.Front;
            }
            else
            {
                return RevitOrient.Back;
            }
        }
    }
}
