/*
 * Builds an acute-angle joint between two MEP curves from two obtuse elbows joined by a short
 * copied piece of the branch. Execute first measures, inside sub-transactions that are rolled
 * back, how far a trial right-angle elbow on each curve sets its connector off. It then uses those
 * offsets to place the short piece beside the main curve and hands each end of the piece to
 * ElbowObtuse. All of this runs in one outer sub-transaction that is committed at the end, so the
 * returned list holds the short piece plus whatever both obtuse elbows return.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;
using Line = Autodesk.Revit.DB.Line;

#endregion

namespace MepConnection
{
  /// <summary>
  ///   创建锐角弯头
  /// </summary>
  public sealed class ElbowAcute: ElbowBase
  {
    /// <summary>
    /// 使用已经被重排序过区分出来的主网管和这网管来初始化弯头
    /// </summary>
    /// <param name="master"></param>
    /// <param name="slave"></param>
    /// <returns></returns>
    public ElbowAcute(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
      : base(master, slave, masConnZ, slaConnZ)
    {
      // The angle is folded into a half circle before the test, so only directions under 90
      // degrees within the angle tolerance are accepted; 90 degrees itself is rejected here.
      var mmAngle = MasterConnZ.AngleTo(SlaveConnZ).ToHalfCircular();
      if (!mmAngle.LessThan(Math.PI / 2, Constants.AngleTolerance)) {
        throw new InvalidOperationException("要连接的两个连接件夹角大于等于90度，不能生成锐角弯头。");
      }
    }

    /// <summary>
    ///   先生成连接用的短支管，再用两个钝角弯头分别连接主管线和支管线。
    /// </summary>
    /// <returns></returns>
    public override IEnumerable<Element> Execute()
    {
      var outputElements = new List<Element>();
      // 准备好在过程中需要使用的变量
      MEPCurve master = null; // 主管线
      MEPCurve slave = null; // 支管线
      MEPCurve copiedSlave = null; // 复制的支管线

      // 分解组合要连接的网管
      using (var t1 = new SubTransaction(Doc)) {
        t1.Start();

        // 获取主管线和支管线
        TryGetMepCurve(MasterId, ref master);
        TryGetMepCurve(SlaveId, ref slave);

        // 1) 创建分离的弯头
        // 首先确定支管线的连接方向
        var sideVec = !master.IsRound()
                        ? master.GetSideVector(-SlaveConnZ) // 获取矩形网管的连接方向
                        : master.GetRoundSideVector(-SlaveConnZ); // 获取圆形网管的连接方向
        // 获取创建临时弯头需要的支管向量
        XYZ sVec1 = null, sVec2 = null;
        // 现将主管线和支管线复制得到临时主管线和链接为直角
        using (var t = new SubTransaction(Doc)) {
          t.Start();

          // 获取主管线和支管线
          TryGetMepCurve(MasterId, ref master);
          TryGetMepCurve(SlaveId, ref slave);

          // 再进行复制操作
          var fakeMaster = master.CopyMepCurve(XYZ.Zero, -MasterConnZ * TEMP_LINE_LENGTH);
          var fakeSlave = slave.CopyMepCurve(XYZ.Zero, sideVec * TEMP_LINE_LENGTH);
          var sPair = TestElbowSize(fakeMaster, fakeSlave, MasterConnZ, -sideVec);
          // sVec1 is the span between the two points TestElbowSize returns for a trial elbow on
          // the main curve; the trial copies are rolled back right after, so only the vector
          // survives.
          sVec1 = sPair.Second - sPair.First;
          t.RollBack();

          //   修改复制出来的三根管线来生成要连接的第二根直角弯头
          t.Start();
          TryGetMepCurve(MasterId, ref master);
          TryGetMepCurve(SlaveId, ref slave);
          var rFakeMaster = slave.CopyMepCurve(XYZ.Zero, -SlaveConnZ * TEMP_LINE_LENGTH);
          fakeSlave = slave.CopyMepCurve(XYZ.Zero, -sideVec * TEMP_LINE_LENGTH);
          var rPair = TestElbowSize(rFakeMaster, fakeSlave, SlaveConnZ, sideVec);
          sVec2 = rPair.Second - rPair.First;
          t.RollBack();
        }

        // 准备矩形直角弯头的临时管线
        TryGetMepCurve(MasterId, ref master);
        TryGetMepCurve(SlaveId, ref slave);

        // 第三步，计算两个分离弯头的最小距离
        var distance = (sVec1 + sideVec * TWO_ELBOW_SHORT_LENGTH - sVec2).DotProduct(sideVec);

        // 将主管线按照计算出来的研究沿着偏移矢量偏移提取相关点
        var line = Line.CreateUnbound(master.Midpoint() + sideVec * distance, MasterConnZ);
        // 获取两根线段的最近点
        var p = slave.GetLine().GetOverlappedPoints(line).First; // .Second是line上的，不使用
        // 获取支管偏移过后的端点
        var offP = p + sVec2;
        // 获取用于生成直角弯头的短支管的两个端点位置
        var pStart = offP - sideVec * TWO_ELBOW_SHORT_LENGTH;
        var pEnd = offP;

        // 支管偏移后，生成新管线用于生成弯头
        copiedSlave = slave.CopyMepCurve(pStart, pEnd);

        if (copiedSlave != null && copiedSlave.IsValidObject) outputElements.Add(copiedSlave);

        // 然后使用生成的短支管来生成钝角弯头
        var obtuse = new ElbowObtuse(master, copiedSlave, MasterConnZ, -sideVec);
        var eles1 = obtuse.Execute();
        var f1 = eles1.FirstOrDefault(a => a is FamilyInstance fi && fi.IsMepElbow());
        outputElements.AddRange(eles1);

        var obtuse1 = new ElbowObtuse(slave, copiedSlave, SlaveConnZ, sideVec);
        var eles2 = obtuse1.Execute();
        var f2 = eles2.FirstOrDefault(a => a is FamilyInstance fi && fi.IsMepElbow());
        outputElements.AddRange(eles2);

        t1.Commit();
      }

      return outputElements;
    }
  }
}
