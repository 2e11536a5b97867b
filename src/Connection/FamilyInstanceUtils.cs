/*
 * Extension methods on FamilyInstance that tell whether a fitting is a transition and look at its
 * direct neighbours. IsTransition decides from the element's MEP part type. HasTransition and
 * CountTransition walk the element's End connectors. For each connected one, they follow only the
 * first Physical connector on the other side and apply IsTransition to its owner when that owner
 * is a FamilyInstance. HasTransition returns at the first match, while CountTransition tallies
 * matches over every connector.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Connection
{
    /// <summary>
    /// 族实体工具
    /// </summary>
    internal static class FamilyInstanceUtils
    {
        /// <summary>
        /// 测试一个族实体是否是机电过渡件
        /// </summary>
        /// <param name="fi">族实体</param>
        /// <returns>True：管件是过渡件，False：不是过渡件</returns>
        /// <exception cref="?">族实体是无效的</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTransition(this FamilyInstance fi)
        {
            // The element is validated before its part type is read.
            fi.AssertValidElement(nameof(fi));
            var mepPartType = fi.GetMepPartType();
            // True for PartType.Transition or for either of the two part-type values given here
            // only by number, 39 and 47.
            return mepPartType == PartType.Transition
                   || mepPartType == (PartType)39
                   || mepPartType == (PartType)47;
        }

        /// <summary>
        /// 测试族实体是否有过渡件相连接
        /// </summary>
        /// <param name="fi">族实体</param>
        /// <returns>true：与过渡件相连，false：与过渡件不相连</returns>
        /// <exception cref="?">族实体无效</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasTransition(this FamilyInstance fi)
        {
            // Gives the same answer as CountTransition(fi) > 0, but stops scanning at the first
            // transition found.
            fi.AssertNotNullAndValid(nameof(fi));
            //获取族实体的连接件并转换成数组
            var connector = fi.GetConnectors(ConnectorType.End).ToArray();
            //遍历数组中的连接件
            foreach (var connector1 in connector)
            {
                //如果连接件已经连接
                if (connector1.IsConnected)
                {
                    //获取与该连接件相连的构件
                    var connectedConnector = connector1.GetConnectedConnectors(ConnectorType.Physical).
                        FirstOrDefault();
                    //依次判断连接件等是否有效
                    if (connectedConnector == null) continue;
                    // These guards skip a neighbour that is missing or no longer valid, so
                    // IsTransition is only called on a live element; an owner that is not a
                    // FamilyInstance is then ignored.
                    if (!connectedConnector.IsValidObject) continue;
                    if (connectedConnector.Owner == null) continue;
                    if (!connectedConnector.Owner.IsValidObject) continue;
                    //如果获取的连接件的所有者是族实体
                    if (connectedConnector.Owner is FamilyInstance)
                    {
                        //将连接件的所有者构件赋值给族实体变量
                        var familyInstance = connectedConnector.Owner as FamilyInstance;
                        //判断相连的族实体构件是否是机电设施过渡件，如果是，返回true
                        if (familyInstance.IsTransition())
                            return true;
                    }
                    //结束本次循环
                    continue;
                }
                //如果连接件没有连接，继续循环
                continue;
            }
            // Reached when no connector leads to a transition, including when the instance has no
            // End connectors or none are connected.
            return false;
        }

        /// <summary>
        /// 获取与族实体相连的过渡件个数
        /// </summary>
        /// <param name="fi">族实体</param>
        /// <returns>返回直接相连的过渡件的个数</returns>
        /// <exception cref="!:">族实体无效</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CountTransition(this FamilyInstance fi)
        {
            fi.AssertNotNullAndValid(nameof(fi));
            //获取族实体的连接件并转换成数组
            var connector = fi.GetConnectors(ConnectorType.End).ToArray();
            // Counts connectors rather than distinct elements, so two connectors reaching the same
            // transition add 2; e.g. three End connectors, two joined to transitions and one open,
            // give 2.
            var transitionCount = 0;
            //遍历数组中的连接件
            foreach (var connector1 in connector)
            {
                //如果连接件已经连接
                if (connector1.IsConnected)
                {
                    //获取与该连接件相连的构件
                    var connectedConnector = connector1.GetConnectedConnectors(ConnectorType.Physical)
                        .FirstOrDefault();
                    //依次判断连接件等是否有效
                    if (connectedConnector == null) continue;
                    // The same validity guards as in HasTransition apply, so an invalid or missing
                    // neighbour contributes nothing to the count.
                    if (!connectedConnector.IsValidObject) continue;
                    if (connectedConnector.Owner == null) continue;
                    if (!connectedConnector.Owner.IsValidObject) continue;
                    //如果获取的连接件的所有者是族实体
                    if (connectedConnector.Owner is FamilyInstance)
                    {
                        //将连接件的所有者构件赋值给族实体变量
                        var familyInstance = connectedConnector.Owner as FamilyInstance;
                        //判断相连的族实体构件是否是机电设施过渡件，如果是，计数加一
                        if (familyInstance.IsTransition())
                            transitionCount += 1;
                    }
                    //结束本次循环
                    continue;
                }
                //如果连接件没有连接，继续循环
                continue;
            }

            // Zero when the instance has no connected End connectors or none of its neighbours is
            // a transition.
            return transitionCount;
        }
    }
}
