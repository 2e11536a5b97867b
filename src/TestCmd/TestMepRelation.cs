/*
 * Revit test command that has the user pick two MEP curves and reports their geometric relations
 * in a task dialog. It always evaluates orthogonality and collinearity, and runs the L, T,
 * reversed T and cross checks only when the curves are coplanar and not parallel. Every check uses
 * the same tolerance, which is printed first. The work runs inside a transaction that is committed
 * after the modal dialog closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RevitCommon;
using Mep;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using Autodesk.Revit.Attributes;
using System;

namespace TestCmd
{
  //** 类名: TestMepRelation（测试命令）
  //** 说明: 水管命令型插件
  //****************************************************************
  [Transaction(TransactionMode.Manual)]
  internal class TestMepRelation : IExternalCommand
  {
    private CmdAid aid;
    #region 接口实现函数
    /// <summary>
    /// Revit调用命令时，本函数为实际的入口
    /// </summary>
    public Result Execute(ExternalCommandData commandData,
                          ref string message, ElementSet elements)
    {
      this.aid = new CmdAid(commandData);

      try
      {
        using (Transaction trans = new Transaction(this.aid.Doc, "Testing Command"))
        {
          trans.Start();

          double outerTol = 0;

          // The cast throws if a picked element is not an MEPCurve; that exception lands in the
          // general catch and fails the command.
          MEPCurve mepCurve1 = (MEPCurve)this.aid.Doc.GetElement(this.aid.UiDoc.Selection.PickObject(ObjectType.Element));
          MEPCurve mepCurve2 = (MEPCurve)this.aid.Doc.GetElement(this.aid.UiDoc.Selection.PickObject(ObjectType.Element));

          // 正交关系
          bool isOrthogonal = mepCurve1.IsOrthogonalTo(mepCurve2);

          // 共线关系
          bool isCollinear = mepCurve1.IsCollinearTo(mepCurve2, outerTol);

          // 平行共面
          bool isParallel = mepCurve1.IsCoplanarParallelTo(mepCurve2, out XYZ nml, outerTol);

          // 不平行共面
          bool isUnparallel = mepCurve1.IsCoplanarUnparallelTo(mepCurve2, out XYZ xyz, outerTol);

          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          sb.AppendLine("容差值：" + outerTol.ToString());
          sb.AppendLine("正交：" + isOrthogonal.ToString());
          sb.AppendLine("共线：" + isCollinear.ToString());
          if (isUnparallel)
          {
            // L
            bool isL = mepCurve1.IsLCoplanar(mepCurve2, out XYZ lNormal, outerTol);
            sb.AppendLine("L: " + isL.ToString());
            // T
            bool isT = mepCurve1.IsTCoplanar(mepCurve2, out XYZ tDir, outerTol);
            sb.AppendLine("T: " + isT.ToString());

            // 反向T
            bool isupT = mepCurve2.IsTCoplanar(mepCurve1, out XYZ lup_tDir, outerTol);
            sb.AppendLine("反向T: " + isupT.ToString());

            bool isCross = mepCurve1.IsCrossedBy(mepCurve2, out XYZ crossDir, outerTol);
            sb.AppendLine("+: " + isCross.ToString());
          }

          TaskDialog.Show("正交、共线、平行共面、不平行共面判据结果：", sb.ToString());

          trans.Commit();
        }

        return Result.Succeeded;
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return Result.Cancelled;
      }
      catch (Exception ex)
      {
        ErrorUtil.ShowExceptionMessage(ex, null);
        return Result.Failed;
      }
    }
    #endregion
  }
}
