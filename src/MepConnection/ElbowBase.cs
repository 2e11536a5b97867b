/*
 * Holds what every elbow builder needs: the main and branch curve ids, their normalized connector
 * directions and the configured short-piece length, all checked and set once in the constructor.
 * Subclasses keep only the ids and re-fetch the curves with TryGetMepCurve inside Execute.
 * GetElbowVectors infers such connector directions from two curves alone.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;
using Line = Autodesk.Revit.DB.Line;

#endregion

namespace MepConnection
{
  /// <summary>
  /// 此类创建弯头，能识别支弯头以及直角弯头
  /// </summary>
  public abstract partial class ElbowBase: ConnectionBase
  {
    /// <summary>
    /// 这个数应该是一个不变的量，用于生成直角曲管时截取的位置
    /// 用于生成锐角弯头时，也会计算这个数值来修改整体位置
    /// </summary>
    protected double TWO_ELBOW_SHORT_LENGTH { get; }
    /// <summary>
    /// 主管线的Id
    /// </summary>
    protected ElementId MasterId { get; set; }
    /// <summary>
    /// 支管线的Id
    /// </summary>
    protected ElementId SlaveId { get; set; }
    /// <summary>
    /// 主管线的连接器方向
    /// </summary>
    protected XYZ MasterConnZ { get; set; }
    /// <summary>
    /// 支管线的连接器方向
    /// </summary>
    protected XYZ SlaveConnZ { get; set; }

    /// <summary>
    /// 使用主管线、支管线以及各自朝向连接处的连接件方向初始化弯头
    /// </summary>
    protected ElbowBase(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
      : base(master, slave)
    {
      // Both directions must be non-zero, and the end connectors they select must be free, or
      // construction fails before any id is stored.
      masConnZ.AssertNotZeroVector(nameof(masConnZ));
      slaConnZ.AssertNotZeroVector(nameof(slaConnZ));
      // 要连接的两端必须是空闲的
      master.GetConnectorByVector(masConnZ, ConnectorType.End).AssertNotConnected(nameof(master));
      slave.GetConnectorByVector(slaConnZ, ConnectorType.End).AssertNotConnected(nameof(slave));
      MasterId = master.Id;
      SlaveId = slave.Id;
      MasterConnZ = masConnZ.Normalize();
      SlaveConnZ = slaConnZ.Normalize();
      TWO_ELBOW_SHORT_LENGTH = MepConnectionConfig.TwoElbowShortLength;
    }

    /// <summary>
    /// 获取到此工具创建弯头需要的两个方向向量
    /// </summary>
    /// <param name="elem1"></param>
    /// <param name="elem2"></param>
    /// <returns></returns>
    public static Pair<XYZ, XYZ> GetElbowVectors(MEPCurve elem1, MEPCurve elem2)
    {
      elem1.AssertValidElement("elem1");
      elem2.AssertValidElement("elem2");

      // if need:
      if ((Element)elem1 is InsulationLiningBase) elem1 = ((InsulationLiningBase)(Element)elem1).GetHost() as MEPCurve;

      if ((Element)elem2 is InsulationLiningBase) elem2 = ((InsulationLiningBase)(Element)elem2).GetHost() as MEPCurve;

      elem1.AssertRegularMep();
      elem2.AssertRegularMep();

      // Parallel center lines have no single pair of closest points, so no direction can be
      // inferred from them.
      var isParallel = elem1.IsCenterParallelTo(elem2, ANGLE_TOLERANCE);
      if (isParallel) throw new InvalidOperationException("无法从一对平行的直管线推断出要生成弯头连接的方向。");

      using (var line1 = elem1.GetLine()) // 获取元素的中心线
      using (var line2 = elem2.GetLine()) {
        // 先求出中点
        var overlappedPoints = line1.GetOverlappedPoints(line2);
        var result = new Pair<XYZ, XYZ>();
        // Each direction points from a line's midpoint toward its closest point on the other line.
        // For example, a line from (0,0,0) to (10,0,0) whose closest point is (10,0,0) gives
        // (1,0,0). When the closest point is the midpoint itself, the line's own direction is used
        // instead.
        result.First = (overlappedPoints.First - line1.GetMidpoint()).Normalize();
        if (result.First.IsZeroLength()) result.First = line1.Direction;
        result.Second = (overlappedPoints.Second - line2.GetMidpoint()).Normalize();
        if (result.Second.IsZeroLength()) result.Second = line2.Direction;
        return result;
      }
    }
  }
}
