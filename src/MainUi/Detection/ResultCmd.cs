/*
 * Revit command that logs the call and toggles the detection dockable pane between shown and
 * hidden. It fails if the pane cannot be found or an exception occurs. The command is available
 * only while a document is active.
 */
using Autodesk.Revit.Attributes;
using Common;
using RevitCommon;
using System;
using static Autodesk.Revit.UI.Result;

namespace MainUi.Detection
{
	/// <summary>
	/// 检查结果命令
	/// </summary>
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class ResultCmd : CommandBase
	{
		protected override Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			try
			{
				//日志记录
				Logger.Info(new CmdLogEntry(CmdCode.Detect, CmdStage.None));

				var pane = Aid.UiApp.GetDockablePane(AppContext.Global.DetectPaneId);
				// A missing pane fails without a message, unlike the exception path below.
				if (pane == null)
					return Failed;
				if (pane.IsShown())
					pane.Hide();
				else
					pane.Show();
			}
			catch (Exception exc)
			{
				// The message is passed back to Revit through the ref parameter.
				message = exc.Message;
				return Failed;
			}
			return Succeeded;
		}

		protected override bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData,
			Autodesk.Revit.DB.CategorySet selectedCategories)
		{
			return applicationData.ActiveUIDocument != null;
		}
	}
}
