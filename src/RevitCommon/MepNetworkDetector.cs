/*
 * Searches a Revit MEP connector graph depth-first to decide whether two elements are linked,
 * optionally recording the elements in between. DfsDetect marks the start element as visited and
 * calls the recursive helper at depth 1. The helper pushes each neighbor onto the shared route
 * before recursing and pops it on failure. GetElementsBetweenDfs returns that route as a list, and
 * MaxDepth is read at every step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    /// <summary>
    /// MEP网络探测类
    /// </summary>
    public sealed class MepNetworkDetector
    {
        /// <summary>
        /// 搜索的最大深度。默认为50级
        /// </summary>
        private int maxDepth = 50;

        /// <summary>
        /// 搜索的最大深度限制。如果为0则不限制
        /// </summary>
        public int MaxDepth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return maxDepth; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.maxDepth = value; }
        }

        /// <summary>
        /// 采用深度优先遍历算法查找。
        /// 注意，采用DFS算法不一定是最快的！可能深度优先递归很深才找到一跳就可连接的。
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <param name="route"></param>
        /// <param name="adjacentMepCurve">当时邻接MEP构件时，只能真正邻接的MEP管件才算邻接，而跨MEP构件的邻接不算</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DfsDetect(Element elem1, Element elem2, Deque<Element> route = null, bool adjacentMepCurve = false)
        {
            // Marking the start first stops any neighbor from leading the search back into it.
            var visited = new HashSet<ElementId> { elem1.Id };
            return DfsHelper(elem1, elem2, visited, route, adjacentMepCurve, 1);
        }

        /// <summary>
        /// 深度优先递归查找相邻构件的算法。
        /// 注意，采用DFS算法不一定是最快的！可能深度优先递归很深才找到一跳就可连接的。
        /// </summary>
        /// <param name="current"></param>
        /// <param name="target"></param>
        /// <param name="visited"></param>
        /// <param name="route"></param>
        /// <param name="adjacentMepCurve"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DfsHelper(Element current, Element target, ISet<ElementId> visited, Deque<Element> route = null,
            bool adjacentMepCurve = false, int depth = 1)
        {
            current.AssertNotNull("elem1");
            target.AssertNotNull("elem2");

            XYZ direction = null;
            if (current.IsRegularMep())
            {
                direction = (current as MEPCurve).GetSelfDirection(RevitOrient.Front);
            }

            // Neighbors come from End, Curve and Logical connectors together; only Item1 of each
            // tuple, the neighboring element, is used.
            var adjacents = MepElementExt.GetAdjacent(current, (ConnectorType.End | ConnectorType.Curve | ConnectorType.Logical));
            var targetId = target.Id;

            foreach (var adjacent in adjacents)
            {
                var item1 = adjacent.Item1;
                var itemId = item1.Id;
                if (!visited.Contains(itemId))
                {
                    // The target is tested before the adjacentMepCurve skip, so a directly
                    // adjacent MEPCurve target is still found. The target itself is never added to
                    // route.
                    if (itemId == targetId)
                    {
                        return true;
                    }

                    // An element is marked visited before the depth check below; one reached at the
                    // depth limit is unmarked again, so a shorter path can still explore it.
                    visited.Add(itemId);
                    if (adjacentMepCurve)
                    {
                        // MEP curves stay marked as visited but are never expanded, so the search
                        // cannot pass through them.
                        if (item1 is MEPCurve)
                        {
                            continue;
                        }
                    }

                    // A MaxDepth of zero or less means no limit. Otherwise, a call at depth d
                    // expands only while d < MaxDepth. With MaxDepth 2, depth 1 expands neighbor
                    // A, and the depth-2 call only checks A's neighbors for the target. Route
                    // therefore holds at most MaxDepth - 1 elements.
                    if (MaxDepth <= 0 || depth < MaxDepth)
                    {
                        route?.AddToBack(item1);
                        if (DfsHelper(item1, target, visited, route, adjacentMepCurve, depth + 1))
                        {
                            return true;
                        }
                        // Popping keeps route equal to the current path. Visited is not reset, so
                        // no element is expanded twice in one call.
                        route?.RemoveFromBack();
                    }
                    else
                    {
                        visited.Remove(itemId);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 获取DFS的路线
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="elem2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<Element> GetElementsBetweenDfs(Element elem1, Element elem2)
        {
            // The route excludes both endpoints. Null means the elements are not connected within
            // MaxDepth, while an empty list means they are directly adjacent.
            var route = new Deque<Element>();
            var flag = DfsDetect(elem1, elem2, route);
            if (!flag)
            {
                return null;
            }

            return route.ToList();
        }
    }
}
