/*
 * Decides whether two Revit elements are joined through a chain of physically connected elements,
 * either by depth-first search (used by IsConnected and GetElementsBetween) or by breadth-first
 * search. Both searches take their neighbours from GetAdjacent over physical connectors and skip
 * tap family instances when ExcludeTap is set. Neither expands past MaxDepth hops, where 0 means
 * no limit. The depth-first search can also record its route in a queue that is trimmed on each
 * dead end. The settings are read on every call, so one instance can be reused for many searches.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Collections;

namespace RevitCommon
{
    /// <summary>
    /// 探测两个指定的构件是否相连
    /// 
    /// 基本原理：先获取一个构件的 ConnectorManager，获取 Connectors，获取 AllRefs，通过当前
    /// 的对象转换为 MEPCurve 或其它具有 MEP 连接器的构件，从而从一个构件移动到与之相连的构件
    /// （注意：如果通过保温移动到另一个构件，则保温是该构件的一部分，不是两个构件的一部分）
    /// </summary>
    public sealed class ConnectionDetector
    {
        private bool _excludeTap;

        public bool ExcludeTap
        {
            get => _excludeTap;
            set => _excludeTap = value;
        }

        /// <summary>
        /// The default is 0, meaning no depth limit. A positive N lets the target be found at most
        /// N hops from the start element.
        /// </summary>
        private int _maxDepth;

        public int MaxDepth
        {
            get => _maxDepth;
            set
            {
                if (value == _maxDepth) return;
                // The guard tests the new value, so a negative value is never stored.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(MaxDepth), "值不能为负数。");
                }
                _maxDepth = value;
            }
        }

        /// <summary>
        /// 探测两个指定的元素是否相连
        /// </summary>
        public bool IsConnected(Element elem1, Element elem2)
        {
            return DfsDetect(elem1, elem2);
        }

        /// <summary>
        /// 获取两个指定的元素之间的构件
        /// </summary>
        public IList<Element> GetElementsBetween(Element elem1, Element elem2)
        {
            // Returns null when no connection is found. Otherwise the list holds only the elements
            // strictly between the two, in order from elem1, with both ends left out.
            Queue<Element> route = new Queue<Element>();
            bool success = DfsDetect(elem1, elem2, route);
            if (!success)
                return null;
            return route.ToList();
        }

        private bool IsValid(Element a)
        {
            // Only neighbours are tested, never the start element. A tap given as the target
            // therefore can't be reached while ExcludeTap is on.
            if (_excludeTap)
            {
                // 排除 Tap
                if (a is FamilyInstance f && f.IsMepTap())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 这是一种“深度优先搜索”算法
        /// </summary>
        public bool DfsDetect(Element elem1, Element elem2, Queue<Element> route = null, bool adjacentMepCurve = false)
        {
            // The start is marked visited up front, so no path can loop back through it.
            HashSet<ElementId> visited = new HashSet<ElementId>();
            visited.Add(elem1.Id);
            return DfsDetect_1(elem1, elem2, visited, route, adjacentMepCurve, 1);
        }

        /// <summary>
        /// Depth is the hop count of the neighbours examined in this call, and the neighbours of
        /// elem1 are at depth 1.
        /// </summary>
        private bool DfsDetect_1(Element elem1, Element elem2, HashSet<ElementId> visited,
            Queue<Element> route = null, bool adjacentMepCurve = false, int depth = 1)
        {
            IList<Element> elems = elem1.GetAdjacent(ConnectorType.Physical).Select(x => x.Item1).ToList();
            ElementId id = elem2.Id;
            foreach (var elem in elems)
            {
                if (!IsValid(elem))
                {
                    continue;
                }
                var neigbhorId = elem.Id;
                if (visited.Contains(neigbhorId))
                {
                    continue;
                }

                // The target is accepted before it could be queued, so the route never contains
                // it.
                if (neigbhorId == id)
                {
                    return true;
                }

                // Marked visited before descending; with a depth limit the mark is cleared on
                // backtrack, so a shorter route through the element can still be tried.
                visited.Add(neigbhorId);

                // AdjacentMepCurve
                if (adjacentMepCurve && elem is MEPCurve)
                {
                    // With adjacentMepCurve set, MEP curves are never walked through, and they
                    // stay marked visited even under a depth limit. They can still be matched as
                    // the target above.
                    continue;
                }

                if (MaxDepth > 0)
                {
                    // For example, with MaxDepth 1 the neighbours of elem1 are compared to the
                    // target but none is descended into, so only a direct connection counts.
                    if (depth >= MaxDepth)
                    {
                        visited.Remove(neigbhorId);
                        continue;
                    }
                }

                route?.Enqueue(elem);
                // Success returns straight up through every level and leaves the route as built.
                if (DfsDetect_1(elem, elem2, visited, route, adjacentMepCurve, depth + 1))
                {
                    return true;
                }
                else
                {
                    // The queue is rotated so the element just added reaches the front and is
                    // removed after a dead end.
                    if (route != null)
                    {
                        for (int i = 1; i < route.Count; i++) route.Enqueue(route.Dequeue());
                        route.Dequeue();
                    }
                    // Without a limit the mark stays, so each element is explored at most once per
                    // search.
                    if (MaxDepth > 0) visited.Remove(neigbhorId);
                }
            }
            return false;
        }

        /// <summary>
        /// 广度优先搜索算法
        /// </summary>
        public bool BfsDetect(Element elem1, Element elem2)
        {
            // Each entry pairs an element with its hop count from elem1, which starts at 0.
            Queue<Tuple<Element, int>> tuples = new Queue<Tuple<Element, int>>();
            tuples.Enqueue(Tuple.Create(elem1, 0));
            HashSet<ElementId> visited = new HashSet<ElementId>();
            while (!tuples.IsEmpty())
            {
                var temp = tuples.Dequeue();
                var elem = temp.Item1;
                var id = elem.Id;
                var depth = temp.Item2;

                // An element can be queued several times before its first dequeue, because it is
                // marked only on dequeue. The later copies are dropped here.
                if (visited.Contains(id))
                {
                    continue;
                }
                // Since the comparison happens on dequeue, an elem1 equal to elem2 is reported as
                // connected at once.
                if (elem.SameId(elem2))
                {
                    return true;
                }
                visited.Add(id);
                if (MaxDepth > 0)
                {
                    // A node at MaxDepth hops is still compared to the target above but not
                    // expanded, which gives the same reach as the depth-first search.
                    if (depth >= MaxDepth)
                    {
                        continue;
                    }
                }
                var adjacencies = elem.GetAdjacent(ConnectorType.Physical).Select(x => x.Item1);
                foreach (var neigbhor in adjacencies)
                {
                    if (!IsValid(neigbhor))
                    {
                        continue;
                    }
                    var neigbhorId = neigbhor.Id;
                    if (visited.Contains(neigbhorId))
                    {
                        continue;
                    }
                    tuples.Enqueue(Tuple.Create(neigbhor, depth + 1));
                }
            }
            return false;
        }
    }
}
