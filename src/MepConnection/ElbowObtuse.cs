/*
 * Connects two curves meeting at 90 degrees or more with a single elbow fitting. Execute first
 * tries a direct elbow between the two free end connectors. If that elbow needs a transition, or
 * the fitting is refused, it rolls back and builds the elbow against the main curve's profile,
 * then closes the gap to the branch with a transition fitting. Each curve's Top direction is
 * recorded first and restored at the end, and the returned list holds only the copied insulation
 * or lining instances.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using static RevitCommon.AngleUtils;
using static RevitCommon.FamilyInstanceExtensions;
using static RevitCommon.RevitOrient;
using static System.Math;

#endregion

namespace MepConnection
{
  /// <summary>
  ///   创建钝角弯头
  /// </summary>
  public sealed class ElbowObtuse: ElbowBase
  {
    /// <summary>
    /// 使用已经被重排序过区分出来的主网管和这网管来初始化弯头
    /// </summary>
    /// <param name="master"></param>
    /// <param name="slave"></param>
    /// <returns></returns>
    public ElbowObtuse(MEPCurve master, MEPCurve slave, XYZ masConnZ, XYZ slaConnZ)
      : base(master, slave, masConnZ, slaConnZ)
    {
      var mmAngle = MasterConnZ.AngleTo(SlaveConnZ).ToHalfCircular();
      // Angles under 90 degrees within tolerance are rejected, so exactly 90 degrees passes here
      // while ElbowAcute rejects it.
      if (mmAngle.LessThan(Math.PI / 2, ANGLE_TOLERANCE)) {
        throw new InvalidOperationException("要连接的两个连接件夹角小于90度，不能生成钝角弯头。");
      }
    }

    /// <summary>
    /// 执行 直角吧执行小于要求的夹角的逻辑会被挪到此逻辑中，所以在此默认核准过master slaveConnZ实例校验
    /// </summary>
    /// <returns>生成的钝角和直角 不包含之前创建过的管道</returns>
    public override IEnumerable<Element> Execute()
    {
      var outputElements = new List<Element>();
      MEPCurve master = null; // 主管线
      MEPCurve slave = null; // 支管线
      TryGetMepCurve(MasterId, ref master);
      TryGetMepCurve(SlaveId, ref slave);

      Connector con1 = master.GetEndConnector(MasterConnZ); // 主管道的指定方向的连接件
      Connector con2 = slave.GetEndConnector(SlaveConnZ); // 支管道的连接件
      // Top directions are kept for the final rotation correction, and Front directions for
      // checking the curves after each fitting is inserted.
      var mp = master.GetSelfDirection(Top);
      var sp = slave.GetSelfDirection(Top);
      var mp1 = master.GetSelfDirection(Front);
      var sp1 = slave.GetSelfDirection(Front);
      var cR = false;
      using (var t = new SubTransaction(Doc)) {
        t.Start();
        try {
          var fi = Doc.Create.NewElbowFitting(con1, con2);
          Doc.Regenerate();
          ValidMepCurve(master, mp1);
          ValidMepCurve(slave, sp1);
          // An elbow that needs a transition is undone, and cR sends control to the second
          // attempt.
          if (fi != null && fi.IsValidObject && fi.HasTransition()) {
            t.RollBack();
            cR = true;
          }
          else {
            IEnumerable<FamilyInstance> linings;
            fi.CopyInsulationLining(slave, new Element[] { master, slave }, out linings);
            outputElements.AddRange(linings);
            t.Commit();
            cR = false;
          }
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert")) {
          throw new FailedInsertMepFittingException(e);
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer")) {
          throw new FailedInsertMepFittingException(e);
        }
        catch (MepCurveException) { // 风管会因为这个报错
          t.RollBack();
          cR = true;
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.Contains("Fitting cannot be created between the input connectors")) {
          t.RollBack();
          cR = true;
        }
      }

      if (cR) {
        using (var t2 = new SubTransaction(Doc)) {
          t2.Start();
          try {
            // The curves and connectors are read again by id because the first sub-transaction may
            // have been rolled back.
            TryGetMepCurve(MasterId, ref master);
            TryGetMepCurve(SlaveId, ref slave);
            con1 = master.GetEndConnector(MasterConnZ);
            con2 = slave.GetEndConnector(SlaveConnZ); // 连接器

            // 开始尝试绘制直吧
            var jPlane = PlaneRevit.CreateByNormalAndOrigin(MasterConnZ.CrossProduct(SlaveConnZ),
                                                            master.Midpoint()); // 创建中分面，用于让支主管相连时候不再旋转
            // The branch center line is projected onto the plane through the main curve's midpoint
            // spanned by both connector directions, and a copy of the main curve is laid there.
            // The elbow is built against this copy, the copy is deleted, and the transition then
            // joins the branch to the elbow's free end.
            var ppp = master.CopyMepCurve(slave.GetLine().Project(jPlane));
            var con3 = ppp.GetConnectorByVector(SlaveConnZ);
            var ii = Doc.Create.NewElbowFitting(con1, con3);
            Doc.Delete(ppp.Id);
            var conFti = ii.GetConnectorByVector(-SlaveConnZ);
            Doc.Create.NewTransitionFitting(con2, conFti);

            ValidMepCurve(master, mp1); // 主要用于校验方向是否发生意外的变化，如果发生了变化，则回滚操作
            ValidMepCurve(slave, sp1);
            IEnumerable<FamilyInstance> linings;
            ii.CopyInsulationLining(slave, new Element[] { master, slave }, out linings);
            outputElements.AddRange(linings);
            t2.Commit();
            cR = false;
          }
          catch (MepCurveException) {
            t2.RollBack(); // 回滚并在总体上标记回滚过
            cR = true;
            throw;
          }
          catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("failed to insert")) {
            throw new FailedInsertMepFittingException(e);
          }
          catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message.ToLower().Contains("no routing prefer")) {
            throw new FailedInsertMepFittingException(e);
          }
          catch (Exception e) {
            // Any other error commits what this sub-transaction made and is rethrown wrapped.
            t2.Commit();
            cR = true;
            throw new Exception("最终尝试钝角/直角弯头失败", e);
          }
        }
      }

      // 理论上，不会见生成的直角弯头起连接作用的管道扭曲过，所以，在最后直接检查是否存在扭曲的情形，扭曲了直接校正
      TryGetMepCurve(MasterId, ref master);
      TryGetMepCurve(SlaveId, ref slave);
      RectifySelfRotation(master, mp);
      RectifySelfRotation(slave, sp);
      return outputElements;
    }
  }
}
