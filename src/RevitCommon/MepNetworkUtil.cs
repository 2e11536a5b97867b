/*
 * Groups MEP curves into connected sets and inspects the tap fittings on them. RegroupConnected
 * drains a working copy of the input: each pass takes the group classifySingle builds from the
 * first remaining curve and removes it. HasTapConnection and GetTaps follow each used physical
 * connector to its first connected connector and test for a mechanical fitting of part type
 * TapPerpendicular or Cap. GetTapMasterSlavePair sorts the two curves on a fully connected tap by
 * connector type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon;

/// <summary>
/// 管线机电系统连接工具。
/// </summary>
internal static class MepNetworkUtil
{
    /// <summary>
    /// 将管线按照彼此的连接分组，分别处于不同组的管线保证不相连。
    /// </summary>
    /// <param name="elems"></param>
    /// <param name="excludeTap">如果为<c>false</c>，Tap管件会作为连接分割的点。</param>
    /// <returns>的管线的List。每个List中的管线都是连接的。</returns>
    /// <exception cref="ArgumentNullException">调试阶段。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static List<List<MEPCurve>> RegroupConnected(IEnumerable<MEPCurve> elems, bool excludeTap)
    {
        elems.AssertNotNull(nameof(elems));
        // The pool is a new list, so the caller's sequence stays untouched while the pool shrinks.
        List<MEPCurve> unclassified = [.. elems];
        List<List<MEPCurve>> classified = [];
        do
        {
            // Only direct connections to the pool's first curve count: with A joined to B and B
            // joined to C, but A not joined to C, the first pass yields [A, B], and C forms its
            // own group later.
            var tempList = classifySingle(unclassified, excludeTap);
            if (tempList != null && tempList.Any())
            {
                classified.Add(tempList);
                // Each group contains the pool's first curve, so every pass removes at least one
                // curve and the loop ends; Except also drops duplicates. Empty input returns an
                // empty list.
                unclassified = unclassified.Except(tempList).ToList();
            }
        }
        while (unclassified != null && unclassified.Any());
        return classified;
    }

    /// <summary>
    /// 将curves的第一个值和后面所有能和第一个直接连起来的值按照顺序输出到一个List中。
    /// </summary>
    /// <param name="curves"></param>
    /// <param name="excludeTap">为true时，不将Tap的两段处理为相连。</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static List<MEPCurve> classifySingle(IEnumerable<MEPCurve> curves, bool excludeTap)
    {
        // excludeTap affects the result only through the detector's ExcludeTap setting.
        ConnectionDetector detector = new() { ExcludeTap = excludeTap };
        if (curves == null || !curves.Any())
        {
            return null;
        }
        if (curves.Count() == 1)
        {
            // 只有一个的，也不能拿卡尺量， 所以只当一个。
            return [..curves];
        }

        List<MEPCurve> all = curves.ToList();
        List<MEPCurve> group = new() { all[0] };

        for (int i = 1; i < all.Count; i++)
        {
            if (detector.IsConnected(all[0], all[i]))
            {
                group.Add(all[i]);
            }
        }

        return group;
    }

    /// <summary>
    /// 查找Tap连接时使用的连接件类型。
    /// </summary>
    private const ConnectorType TAP_TYPE = ConnectorType.Physical;

    /// <summary>
    /// 判断一个管道是否连接到了Tap上。
    /// </summary>
    /// <param name="elem"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool HasTapConnection(MEPCurve elem)
    {
        ArgumentHelperExtensions.AssertNotNullAndValid(elem, "elem");
        if (!elem.IsRegularMep())
        {
            throw new ArgumentOutOfRangeException(nameof(elem));
        }

        List<Connector> cs1 = [];
        cs1.AddRange(elem.GetUsedConnectors(TAP_TYPE));

        // Only the first partner of each used connector is examined, and the method returns at the
        // first match.
        for (int i = 0; i < cs1.Count(); i++)
        {
            Connector cs2 = cs1[i].GetConnectedConnectors(TAP_TYPE).FirstOrDefault();
            if (cs2 is not null
                && cs2.Owner is FamilyInstance fi
                && fi.MEPModel is not null
                && fi.MEPModel is MechanicalFitting mf
                && (mf.PartType == PartType.TapPerpendicular || mf.PartType == PartType.Cap))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取一个管道连接的管件中是Tap或者插入连接的族实例。
    /// </summary>
    /// <param name="elem"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static IEnumerable<FamilyInstance> GetTaps(MEPCurve elem)
    {
        ArgumentHelperExtensions.AssertNotNullAndValid(elem, nameof(elem));
        if (!elem.IsRegularMep())
        {
            throw new ArgumentOutOfRangeException(nameof(elem));
        }

        List<FamilyInstance> taps = [];
        List<Connector> cs1 = [];
        cs1.AddRange(elem.GetUsedConnectors(TAP_TYPE));
        for (int i = 0; i < cs1.Count(); i++)
        {
            Connector cs2 = cs1[i].GetConnectedConnectors(TAP_TYPE).FirstOrDefault();
            // This is the same test as HasTapConnection, but every matching fitting is collected;
            // no match gives an empty list.
            if (cs2?.Owner is FamilyInstance fi
                && fi.MEPModel is not null
                && fi.MEPModel is MechanicalFitting mf
                && (mf.PartType == PartType.TapPerpendicular || mf.PartType == PartType.Cap))
            {
                taps.Add(fi);
            }
        }
        return taps;
    }

    /// <summary>
    /// 获取Tap的上下游
    /// </summary>
    /// <param name="tap"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="NotSupportedException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Pair<MEPCurve, MEPCurve> GetTapMasterSlavePair(FamilyInstance tap)
    {
        ArgumentHelperExtensions.AssertNotNullAndValid(tap, "tap");
        if (!tap.IsMepTap())
        {
            throw new InvalidOperationException("GetTapMasterSlavePair can operate only tap fitting.");
        }

        // Exactly two connectors, with none unused, ensure that both ends of the tap are attached
        // before the pair is built.
        if (tap.MEPModel.ConnectorManager.Connectors.Size != 2)
        {
            throw new InvalidOperationException("Number of tap connectors is not 2.");
        }

        if (tap.MEPModel.ConnectorManager.UnusedConnectors.Size >= 1)
        {
            throw new InvalidOperationException("Tap is not fully connected.");
        }

        Pair<MEPCurve, MEPCurve> masterSlavePair = default;
        foreach (Connector cTap in tap.MEPModel.ConnectorManager.Connectors)
        {
            // A partner of type Curve marks the curve the tap sits on, stored in First; a partner
            // of type End marks the curve whose end joins the tap, stored in Second. If both
            // partners share a type, the other slot stays null.
            var mep = cTap.GetConnectedConnectors(TAP_TYPE).FirstOrDefault();
            if (mep.ConnectorType == ConnectorType.Curve)
            {
                masterSlavePair.First = (MEPCurve)mep.Owner;  // Master pipe
            }
            else if (mep.ConnectorType == ConnectorType.End)
            {
                masterSlavePair.Second = (MEPCurve)mep.Owner;  // Slave pipe
            }
            else
            {
                throw new NotSupportedException("GetTapMasterSlavePair: " + mep.ConnectorType.ToString());
            }
        }

        return masterSlavePair;
    }
}
