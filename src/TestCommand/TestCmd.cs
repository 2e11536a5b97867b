/*
 * Test command built on CommandBase that runs cmdFxn3 inside one transaction: the user picks a
 * point on an MEP curve and the curve is broken there. cmdFxn2 instead moves the curve's connector
 * nearest the origin and auto-joins elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;
using Autodesk.Revit.Attributes;
using System;

namespace TestCommand
{
  //** 类名: TestCmd（测试命令）
  //** 说明: 测试命令型插件（命令由本程序执行）
  //****************************************************************
  [Transaction(TransactionMode.Manual)]
  public class TestCmd : CommandBase
  {
    #region 重载函数
    /// <summary>
    /// 程序命令主执行函数
    /// </summary>
    protected override
      Result Execute(ExternalCommandData commandData,
                     ref string message, ElementSet elements)
    {
      try
      {
        using (Transaction trans = new Transaction(this.Aid.Doc))
        {
          trans.Start("模板命令事务");

          this.cmdFxn3();

          trans.Commit();
        }
      }
      catch (Exception ex)
      {
        // A failure leaves the transaction uncommitted, so disposing it rolls back any change.
        message = ex.Message;
        return Result.Failed;
      }

      return Result.Succeeded;
    }
    #endregion

    #region 命令执行

    private void cmdFxn3()
    {
      Reference refer = this.Aid.UiDoc.SelectOneRef();

      ElementId eid = refer.ElementId;

      Element elem = this.Aid.Doc.GetElement(refer.ElementId);

      MEPCurve mepCurve = elem as MEPCurve;

      Line matLine = mepCurve.GetLine();

      // 投影
      XYZ point = matLine.UnboundProject(refer.GlobalPoint);

      // 打断
      MepUtils.BreakCurve(mepCurve, point); ;

    }

    private void cmdFxn2()
    {
      Reference refer = this.Aid.UiDoc.SelectOneRef();

      ElementId eid = refer.ElementId;

      Element elem = this.Aid.Doc.GetElement(refer.ElementId);

      MEPCurve mepCurve = elem as MEPCurve;

      // 找到距离XYZ点最近的连接件
      Connector conn = mepCurve.GetConnectorCloseTo(XYZ.Zero);

      // 设置连接件的位置
      var pnt = conn.Origin;
      // Keeps X and Z and sets Y to 0; for example, (5, 3, 2) becomes (5, 0, 2).
      XYZ newPnt = new XYZ(pnt.X, 0, pnt.Z);
      conn.Origin = newPnt;

      // 连接调整的图元
      this.Aid.Doc.AutoJoinElements();
    }

    #endregion
  }
}
