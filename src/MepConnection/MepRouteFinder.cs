/*
 * Finds connection paths between Revit MEP elements (main elements such as pipes and ducts,
 * fittings and accessories) by walking connector adjacency through MepAdjacentInfo. A
 * breadth-first search finds the shortest route between two elements, and a depth-first search
 * collects a whole connected network. The public flags set where a walk stops: tap connections,
 * tee branches, cross branches, accessory branches, U-turns and a maximum path length.
 * IsConnected, IsDirectlyConnected and BfsRegroup all build on BfsGetRoute. TurningPoint is
 * instance state shared by both searches and the branch tests; each search clears it before it
 * starts and again in finally, so two searches running at once on one instance would share the
 * same value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// 寻找两个几何元素的管网路径的工具类
    /// </summary>
    public sealed class MepRouteFinder
    {
        /// <summary>
        /// Tolerance passed to every IsParallelTo check in the tee, cross and accessory branch
        /// tests.
        /// </summary>
        private const double AngleTolerance = 0.0017453292519943279;

        /// <summary>
        /// 在Tap连接处中断管网路径
        /// </summary>
        public bool ExcludeTap { get; set; } = true;

        /// <summary>
        /// 在T三通支路连接处中断管网路径
        /// </summary>
        public bool ExcludeTeeBranch { get; set; } = true;

        /// <summary>
        /// 在4通管件的另一对连接处中断管网路径
        /// </summary>
        public bool ExcludeCrossBranch { get; set; } = true;

        /// <summary>
        /// 在MEP附件的另一对连接处中断管网路径
        /// </summary>
        public bool ExcludeAccessoryBranch { get; set; } = true;

        /// <summary>
        /// 允许管网路径出现掉头现象，默认允许掉头;
        /// 不允许时，若后级连接方向与前级连接方向夹角大于90度，则认为是掉头现象;
        /// </summary>
        public bool AllowTurnAround { get; set; } = true;

        /// <summary>
        /// 管网路径最大元素个数，默认50，小于等于0时不限制;
        /// </summary>
        public int MaxDepth { get; set; } = 50;

        /// <summary>
        /// Reference direction for IsCrossBranchConnector and IsAccessoryBranchConnector, set by
        /// UpdateTurningPoint just before each of those tests; when it is null both tests return
        /// false, so no cross or accessory branch is excluded.
        /// </summary>
        private XYZ TurningPoint { get; set; }

        /// <summary>
        /// 检测两个元素之间是否存在管网路径;
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <returns>当elem1和elem2均为管线或管件且之间存在管网路径时返回true;其它情况均返回false;</returns>
        /// <exception cref="Exception">其它异常</exception>
        public bool IsConnected(Element elem1, Element elem2)
        {
            // Accessories pass BfsGetRoute's type checks but are rejected here, so an accessory
            // argument returns false without any search.
            if ((elem1.IsMepMainElem() || elem1.IsMepFitting()) &&
                (elem2.IsMepMainElem() || elem2.IsMepFitting()))
            {
                MepNetworkRoute route = BfsGetRoute(elem1, elem2);
                // BfsGetRoute returns null when the target is never reached, so the null check
                // alone decides the usual case; the Count check guards an empty route.
                return route != null && route.Count > 0;
            }

            return false;
        }

        /// <summary>
        /// 是否直接连接的两个管路
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <returns></returns>
        /// <exception cref="Exception">其它异常</exception>
        public bool IsDirectlyConnected(MEPCurve elem1, MEPCurve elem2)
        {
            // Unlike IsConnected, fittings are not accepted as endpoints here; both arguments must
            // be main elements.
            if (elem1.IsMepMainElem() && elem2.IsMepMainElem())
            {
                MepNetworkRoute route = BfsGetRoute(elem1, elem2);
                // Fittings and accessories may lie between the two curves, but any other MEPCurve
                // on the route makes it indirect; pipe A, elbow, pipe B is direct, while pipe A,
                // elbow, pipe C, elbow, pipe B is not.
                return route != null && route.Count > 0 &&
                       !route.ElementSequence.Any(a => a.Id != elem1.Id && a.Id != elem2.Id && a is MEPCurve);
            }

            return false;
        }

        /// <summary>
        /// 将散乱的构件分组;
        /// 构件两两寻找管网路径，首尾相接的路径合并为较长的路径;
        /// </summary>
        /// <param name="elems">待分组的构件</param>
        /// <param name="suppressEx">抑制异常</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public List<MepNetworkRoute> BfsRegroup(IEnumerable<Element> elems, bool suppressEx = false)
        {
            List<MepNetworkRoute> toReturn = new List<MepNetworkRoute>();

            // Duplicates are removed first so one element never appears twice among the pair ends
            // or as its own single-element group.
            elems = elems.Distinct(SameElemComparer.Default);
            if (elems != null && elems.Any())
            {
                // Holds the interior ids of routes already collected; an element inside a route is
                // skipped as either end of a pair, while route ends stay out of the set so later
                // routes can join at them.
                HashSet<ElementId> checkedIds = new HashSet<ElementId>();
                // This lazy query is evaluated again by each loop; the nested loops try every
                // ordered pair, so both (A,B) and (B,A) are searched unless one of them was
                // absorbed in between.
                IEnumerable<Element> mepMainAndConn = elems.Where(e =>
                    e.IsMepMainElem() || e.IsMepFitting() || e.IsMepAccessory());
                foreach (Element element in mepMainAndConn)
                {
                    foreach (Element elem1 in mepMainAndConn)
                    {
                        if (element.Id == elem1.Id || checkedIds.Contains(element.Id) ||
                            checkedIds.Contains(elem1.Id))
                        {
                            continue;
                        }

                        MepNetworkRoute route = BfsGetRoute(element, elem1, suppressEx);
                        if (route != null)
                        {
                            // 绝大多数情况下只有一个较短管网相接, 或零个较短管网相接
                            MepNetworkRoute shorterRoute = toReturn.FirstOrDefault(a => a.HasSameEnd(route));
                            if (shorterRoute != null)
                            {
                                // The shared end is counted once: a 4-element route joined to a
                                // 3-element route gives 6; when that exceeds a positive MaxDepth
                                // the new route is dropped and the existing one is kept as it was.
                                int totalDepth = route.Count + shorterRoute.Count - 1;
                                if (MaxDepth <= 0 || MaxDepth > 0 && totalDepth <= MaxDepth)
                                {
                                    if (toReturn.Remove(shorterRoute))
                                    {
                                        // The old ends are taken out of checkedIds and the
                                        // combined route's interior ids are added, so the merged
                                        // route's own ends remain free for further pairing.
                                        bool toRemoved_First =
                                            checkedIds.Remove(shorterRoute.IdSequence.First());
                                        bool toRemoved_Last =
                                            checkedIds.Remove(shorterRoute.IdSequence.Last());

                                        MepNetworkRoute combineRoute = shorterRoute.CombineEndToEnd(route);
                                        toReturn.Add(combineRoute);
                                        checkedIds.UnionWith(combineRoute.IdSequenceWithoutEnds);
                                    }
                                    else
                                    {
                                        // shorterRoute was just found in toReturn, so a failed
                                        // Remove means the list is in an inconsistent state.
                                        throw new InvalidOperationException("从toReturn集合中Remove较短的管网路径返回false");
                                    }
                                }
                            }
                            else
                            {
                                // No collected route shares an end with this one, so it starts a
                                // new group.
                                toReturn.Add(route);
                                checkedIds.UnionWith(route.IdSequenceWithoutEnds);
                            }
                        }
                    }
                }

                // Every id on any route, ends included, is marked so the final pass picks up only
                // elements that lie on no route.
                foreach (MepNetworkRoute route in toReturn)
                {
                    foreach (ElementId id in route.IdSequence)
                    {
                        // 已包含该Id则返回false
                        checkedIds.Add(id);
                    }
                }

                // Each qualifying element that no route covers becomes a single-element route;
                // inputs that are not main elements, fittings or accessories were filtered out and
                // do not appear in the result.
                foreach (Element elem in mepMainAndConn)
                {
                    if (!checkedIds.Contains(elem.Id))
                    {
                        toReturn.Add(new MepNetworkRoute(elem));
                        checkedIds.Add(elem.Id); // 已包含该Id则返回false
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Depth First Search检索管网
        /// </summary>
        /// <param name="startElem"></param>
        /// <param name="visited">visited为null时，创建新的visited实例来保存本次检索到的Id;</param>
        /// <param name="suppressEx">抑制异常</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public HashSet<ElementId> DfsGetNetwork(Element startElem, HashSet<ElementId> visited = null,
            bool suppressEx = false)
        {
            try
            {
                // Cleared here and again in finally, so a direction left over from an earlier
                // search cannot affect the branch tests.
                TurningPoint = null;

                if (visited == null)
                {
                    visited = new HashSet<ElementId>();
                }

                // The walk starts from the network-start info for startElem; suppressEx is passed
                // on as SearchNetwork_Dfs's third argument.
                return SearchNetwork_Dfs(MepAdjacentInfo.GenNetworkStart(startElem), visited, suppressEx);
            }
            finally
            {
                TurningPoint = null;
            }
        }

        /// <summary>
        /// Recursive depth-first walk: marks the element in the shared visited set and returns its
        /// id plus the ids of every neighbour subtree not cut off by an exclusion flag; a neighbour
        /// that is neither a main element nor a fitting reaches the throw at the end.
        /// </summary>
        private HashSet<ElementId> SearchNetwork_Dfs(MepAdjacentInfo adjacentInfo, HashSet<ElementId> visited,
            bool isElecPath)
        {
            Element elem = adjacentInfo.AdjacentElem;
            if (elem.IsMepMainElem() || elem.IsMepFitting())
            {
                if (visited == null)
                {
                    throw ExceptionHelper.ArgumentNull(nameof(visited));
                }

                if (!visited.Contains(elem.Id))
                {
                    visited.Add(elem.Id);
                }

                HashSet<ElementId> toReturn = new HashSet<ElementId> {elem.Id};
                IList<MepAdjacentInfo> adjacentInfos = MepAdjacentInfo.GetAdjacents(elem, isElecPath);
                foreach (MepAdjacentInfo nextAdjacentInfo in adjacentInfos)
                {
                    // visited is shared across the whole recursion, so cycles are cut and an
                    // element already reached through another branch is not entered again.
                    if (!visited.Contains(nextAdjacentInfo.AdjacentElem.Id))
                    {
                        if (ExcludeTap && IsTapConnector(nextAdjacentInfo)) continue;
                        if (ExcludeTeeBranch && IsTeeBranchConnector(nextAdjacentInfo)) continue;
                        if (ExcludeCrossBranch)
                        {
                            // UpdateTurningPoint throws unless nextAdjacentInfo.ParentId equals
                            // adjacentInfo.AdjacentId, so the pair passed in must be a parent step
                            // and its child step.
                            UpdateTurningPoint(adjacentInfo, nextAdjacentInfo);
                            if (IsCrossBranchConnector(nextAdjacentInfo, TurningPoint)) continue;
                        }

                        if (ExcludeAccessoryBranch)
                        {
                            UpdateTurningPoint(adjacentInfo, nextAdjacentInfo);
                            if (IsAccessoryBranchConnector(nextAdjacentInfo, TurningPoint)) continue;
                        }

                        // The same visited set is passed down, so sibling subtrees never return
                        // overlapping ids.
                        toReturn.UnionWith(SearchNetwork_Dfs(nextAdjacentInfo, visited, isElecPath));
                    }
                }

                return toReturn;
            }

            throw new InvalidOperationException("管网检索只支持管线或管件图元");
        }

        /// <summary>
        /// Breadth First Search检索管网;
        /// 管网检索只支持管线、管件、MEP附件图元;未找到路径时返回null;
        /// </summary>
        /// <param name="startElem"></param>
        /// <param name="targetElem"></param>
        /// <param name="suppressEx">抑制异常</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public MepNetworkRoute BfsGetRoute(Element startElem, Element targetElem, bool suppressEx = false)
        {
            // The private overload returns an empty list rather than null when the target is
            // unreachable; this public form turns that into null.
            List<Element> elements =
                BfsGetRoute(startElem, targetElem, out var turnPoints, suppressEx);

            if (elements.Any())
            {
                return new MepNetworkRoute(elements, turnPoints);
            }

            return null;
        }

        /// <summary>
        /// Each queue item is the whole path so far as a list of steps, starting with the
        /// network-start info; paths leave the queue in FIFO order, so the first one that ends at
        /// the target has the fewest elements.
        /// </summary>
        private List<Element>
            BfsGetRoute(Element startElem, Element targetElem, out List<XYZ> turnPoints, bool suppressEx)
        {
            try
            {
                startElem.AssertNotNullAndValid(nameof(startElem));
                targetElem.AssertNotNullAndValid(nameof(targetElem));
                // Elements from two different documents are rejected before any search starts.
                RevitCommon.NaiveArgumentHelperExtensions.AssertSameDocument(startElem, targetElem, nameof(startElem),
                    nameof(targetElem));
                ElementId startId = startElem.Id;
                ElementId targetId = targetElem.Id;

                TurningPoint = null;

                if (!startElem.IsMepMainElem() && !startElem.IsMepFitting() && !startElem.IsMepAccessory())
                {
                    throw ExceptionHelper.ArgumentWrongType("startElem 不是管线或管件");
                }

                if (!targetElem.IsMepMainElem() && !targetElem.IsMepFitting() && !targetElem.IsMepAccessory())
                {
                    throw ExceptionHelper.ArgumentWrongType("targetElem 不是管线或管件");
                }

                List<XYZ> toReturnConns = null;
                // Ids are marked when a path is dequeued, not when it is queued, so one element
                // can be queued on several paths; only the first of them to be dequeued is
                // expanded.
                HashSet<ElementId> checkedIds = new HashSet<ElementId>();
                if (startElem.IsMepMainElem() || startElem.IsMepFitting() || startElem.IsMepAccessory())
                {
                    Queue<List<MepAdjacentInfo>> queue = new Queue<List<MepAdjacentInfo>>();
                    List<MepAdjacentInfo>
                        infos = new List<MepAdjacentInfo> {MepAdjacentInfo.GenNetworkStart(startElem)};
                    queue.Enqueue(infos);

                    List<Element> toReturn = null;
                    while (queue.Count > 0)
                    {
                        List<MepAdjacentInfo> adjacentInfos = queue.Dequeue();
                        // Only the last step of a path is expanded, and its element is the one
                        // compared with the target.
                        MepAdjacentInfo lastInfo = adjacentInfos[adjacentInfos.Count - 1];
                        Element checkElem = lastInfo.AdjacentElem;
                        ElementId checkId = checkElem.Id;
                        checkedIds.Add(checkId);

                        if (targetId == checkId)
                        {
                            toReturn = adjacentInfos.Select(a => a.AdjacentElem).ToList();
                            // Turn points are the ParentConnZ values along the path, skipping
                            // steps where it is null.
                            toReturnConns = adjacentInfos.Where(a => a.ParentConnZ != null)
                                .Select(a => a.ParentConnZ).ToList();
                            break;
                        }

                        // With MaxDepth 50, a path that already holds 50 elements is still checked
                        // against the target but is not extended, so a returned route never has
                        // more than 50 elements.
                        if (MaxDepth <= 0 || adjacentInfos.Count < MaxDepth)
                        {
                            IList<MepAdjacentInfo> nextInfos = MepAdjacentInfo.GetAdjacents(checkElem, suppressEx);
                            foreach (MepAdjacentInfo nextInfo in nextInfos)
                            {
                                if (!checkedIds.Contains(nextInfo.AdjacentId))
                                {
                                    if (!AllowTurnAround)
                                    {
                                        // The reference is the ParentConnZ of the first step whose
                                        // parent has a definite direction; a candidate whose
                                        // ParentConnZ makes an angle greater than π/2, beyond the
                                        // tolerance, with it counts as a U-turn and is skipped.
                                        // Example: with reference (1,0,0), a candidate at (0,1,0)
                                        // is exactly π/2 and is kept, while one at (-1,0.1,0) is
                                        // skipped.
                                        XYZ preUpConnectedZ = adjacentInfos.FirstOrDefault(IsStRaightMepMainElem)
                                            ?.ParentConnZ;
                                        if (preUpConnectedZ != null && nextInfo.ParentConnZ != null)
                                        {
                                            double actualAngle = preUpConnectedZ.AngleTo(nextInfo.ParentConnZ);
                                            double tolerance = 0.0001745329251994328;
                                            if (actualAngle.GreaterThan(Math.PI / 2, tolerance))
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    if (ExcludeTap && IsTapConnector(nextInfo))
                                        continue;
                                    if (ExcludeTeeBranch && IsTeeBranchConnector(nextInfo))
                                        continue;
                                    if (ExcludeCrossBranch)
                                    {
                                        // TurningPoint is computed from the current frontier step
                                        // and the candidate, then the candidate's connector
                                        // directions are compared against it.
                                        UpdateTurningPoint(lastInfo, nextInfo);

                                        if (IsCrossBranchConnector(nextInfo, TurningPoint))
                                            continue;
                                    }

                                    if (ExcludeAccessoryBranch)
                                    {
                                        UpdateTurningPoint(lastInfo, nextInfo);

                                        if (IsAccessoryBranchConnector(nextInfo, TurningPoint))
                                            continue;
                                    }

                                    // Each candidate gets its own copy of the path, so sibling
                                    // branches never share or change one list.
                                    List<MepAdjacentInfo> tempInfos = new List<MepAdjacentInfo>(adjacentInfos)
                                        {nextInfo};
                                    queue.Enqueue(tempInfos);
                                }
                            }
                        }
                    }

                    // Unreachable target: an empty element list with null turn points.
                    if (toReturn == null)
                    {
                        turnPoints = null;
                        return new List<Element>();
                    }
                    {
                        turnPoints = toReturnConns;
                        return toReturn;
                    }
                }

                throw new InvalidOperationException("管网检索只支持管线、管件、MEP附件图元");
            }
            finally
            {
                TurningPoint = null;
            }
        }

        /// <summary>
        /// 查询方向上更正
        /// 1、ParentInfo的ParentConn应当和CurrentInfo的AdjacentConn, ParentInfo的ParentElem应当和CurrentInfo的AdjacentElem
        /// </summary>
        /// <param name="currentInfo"></param>
        /// <param name="nextInfo"></param>
        private void UpdateTurningPoint(MepAdjacentInfo currentInfo, MepAdjacentInfo nextInfo)
        {
            // Precondition: the candidate must be a child of the current step, so its ParentId has
            // to match the current step's AdjacentId; otherwise the method throws.
            if (nextInfo.ParentId == null || nextInfo.ParentId != currentInfo.AdjacentId)
            {
                throw new InvalidOperationException("前代邻接图元ID与当前代父级图元ID不一致");
            }

            FamilyInstance adjacentFi = nextInfo.AdjacentElem as FamilyInstance;
            FamilyInstance parentFi = nextInfo.ParentElem as FamilyInstance;
            // boolLeft is true when the candidate's adjacent element is a cross or accessory,
            // boolRight when its parent element is one.
            var boolLeft = adjacentFi != null && adjacentFi.IsMepCross() || (adjacentFi != null &&
                adjacentFi.IsMepAccessory());
            var boolRight = parentFi != null && parentFi.IsMepCross() || (parentFi != null && parentFi.IsMepAccessory());
            // The path is entering a cross or accessory from an element that is neither, so the
            // reference becomes the candidate's ParentConnZ.
            if (boolLeft && !boolRight)
            {
                // 从4通交叉管件开始新的方向检查, 则上一个方向记录需要在下一次判别前重置;
                TurningPoint = nextInfo.ParentConnZ;
            } else if (boolRight && !boolLeft)
            {
                // The path is leaving a cross or accessory, so the exit leg is compared with the
                // connector direction of the step that entered it; leaving on the opposite leg can
                // stay parallel and continue, while a sideways leg counts as a branch.
                TurningPoint = currentInfo.AdjacentConnZ;
            } else
            {
                // When both sides or neither side is a cross or accessory, the candidate's own
                // ParentConnZ is used.
                TurningPoint = nextInfo.ParentConnZ;
            }
        }

        /// <summary>
        /// 管路有方向则为标准管路;无方向可能为管路附件;
        /// </summary>
        /// <param name="adjacentInfo"></param>
        /// <returns></returns>
        private static bool IsStRaightMepMainElem(MepAdjacentInfo adjacentInfo)
        {
            // The test is on the step's parent element, not on its adjacent element; a parent
            // without a definite direction cannot serve as the U-turn reference.
            if (adjacentInfo != null && adjacentInfo.ParentElem.HasDefiniteDirection())
            {
                return true;
            }

            return false;
        }

        private static bool IsTapConnector(MepAdjacentInfo nextInfo)
        {
            // Curve connectors are the ones placed along a curve, as used by taps; a Curve
            // connector on either side of the step makes it a tap connection.
            if (nextInfo?.ParentConn?.ConnectorType == ConnectorType.Curve ||
                nextInfo?.AdjacentConn?.ConnectorType == ConnectorType.Curve)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否T管件支路连接
        /// </summary>
        /// <param name="nextInfo"></param>
        /// <returns></returns>
        private static bool IsTeeBranchConnector(MepAdjacentInfo nextInfo)
        {
            FamilyInstance teeFi = null;
            Connector teeConn = null;
            // The tee may be on either side of the step; the parent side is checked first, and its
            // connector is the one tested.
            if (nextInfo.ParentElem is FamilyInstance parentFi && parentFi.IsMepTee())
            {
                teeFi = nextInfo.ParentElem as FamilyInstance;
                teeConn = nextInfo.ParentConn;
            }
            else if (nextInfo.AdjacentElem is FamilyInstance adjacentFi && adjacentFi.IsMepTee())
            {
                teeFi = nextInfo.AdjacentElem as FamilyInstance;
                teeConn = nextInfo.AdjacentConn;
            }

            if (teeFi == null || teeConn == null)
            {
                return false;
            }

            // Only End connectors of the tee are examined. For the connector used by this step,
            // the other two must be parallel to each other and neither parallel to it. Example:
            // run connectors along +X and -X with a branch along +Y; stepping through the +Y
            // connector returns true, while stepping through +X leaves -X and +Y, which are not
            // parallel, so it returns false.
            IList<Connector> connectors = teeFi.GetConnectors(ConnectorType.End);
            foreach (Connector curConn in connectors)
            {
                IEnumerable<Connector>
                    otherConnector = connectors.Except(new List<Connector> {curConn});
                if (teeConn.IsSameAs(curConn))
                {
                    // T管件支路连接时，有两个连接件的方向平行、另一连接件的方向与它们垂直
                    XYZ basisZ1 = otherConnector.First().BasisZ();
                    XYZ basisZ2 = otherConnector.Last().BasisZ();
                    XYZ basisZ3 = curConn.BasisZ();
                    if (basisZ1.IsParallelTo(basisZ2, AngleTolerance) &&
                        !basisZ1.IsParallelTo(basisZ3, AngleTolerance) &&
                        !basisZ2.IsParallelTo(basisZ3, AngleTolerance))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 是否4通支路连接
        /// </summary>
        /// <param name="adjacentInfo"></param>
        /// <param name="dirZ"></param>
        /// <returns></returns>
        private static bool IsCrossBranchConnector(MepAdjacentInfo adjacentInfo, XYZ dirZ)
        {
            // With no usable reference direction nothing is ever treated as a cross branch.
            if (dirZ == null || dirZ.IsZeroLength())
            {
                return false;
            }

            // 方向不等于退出路径的方向则返回true
            bool parentCross = adjacentInfo.ParentElem is FamilyInstance parentFi && parentFi.IsMepCross();
            bool adjacentCross = adjacentInfo.AdjacentElem is FamilyInstance adjacentFi && adjacentFi.IsMepCross();

            // A step touching a cross on either side is a branch only when neither its adjacent
            // nor its parent connector direction is parallel to the reference direction.
            return (parentCross || adjacentCross) && (
                       !adjacentInfo.AdjacentConnZ.IsParallelTo(dirZ, AngleTolerance) &&
                       !adjacentInfo.ParentConnZ.IsParallelTo(dirZ, AngleTolerance));
        }

        /// <summary>
        /// 是否MEP附件支路连接
        /// </summary>
        /// <param name="adjacentInfo"></param>
        /// <param name="dirZ"></param>
        /// <returns></returns>
        private static bool IsAccessoryBranchConnector(MepAdjacentInfo adjacentInfo, XYZ dirZ)
        {
            // With no usable reference direction nothing is ever treated as an accessory branch.
            if (dirZ == null || dirZ.IsZeroLength())
            {
                return false;
            }

            // 方向不等于退出路径的方向则返回true
            bool parentCross = adjacentInfo.ParentElem is FamilyInstance parentFi && parentFi.IsMepAccessory();
            bool adjacentCross = adjacentInfo.AdjacentElem is FamilyInstance adjacentFi && adjacentFi.IsMepAccessory();

            // Same rule as the cross test, applied when an accessory is on either side of the
            // step.
            return (parentCross || adjacentCross) && (
                       !adjacentInfo.AdjacentConnZ.IsParallelTo(dirZ, AngleTolerance) &&
                       !adjacentInfo.ParentConnZ.IsParallelTo(dirZ, AngleTolerance));
        }

        /// <summary>
        /// 正向连接判别
        /// </summary>
        /// <param name="adjacentInfo"></param>
        /// <param name="nextInfo"></param>
        /// <returns></returns>
        private static bool IsSameDirection_Normal(MepAdjacentInfo adjacentInfo, MepAdjacentInfo nextInfo)
        {
            // True only when the current step joins an End connector on its parent to a Curve
            // connector on its adjacent element, and the next step joins a Curve connector on its
            // parent to an End connector on its adjacent element.
            bool isParentEnd = adjacentInfo.ParentConn?.ConnectorType == ConnectorType.End &&
                               adjacentInfo.AdjacentConn?.ConnectorType == ConnectorType.Curve;
            bool isAdjacentEnd = nextInfo.ParentConn?.ConnectorType == ConnectorType.Curve &&
                                 nextInfo.AdjacentConn?.ConnectorType == ConnectorType.End;
            return isParentEnd && isAdjacentEnd;
        }
    }
}
