/*
 * Revit external command that logs a command entry, then shows the registration window modally
 * with the Revit main window as its WPF owner. If ShowDialog throws, the window is closed and the
 * exception message is returned with Result.Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;

namespace MainUi.Protector
{
    [Transaction(TransactionMode.Manual)]
    public class RegisterCmd : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Logger.Info(new CmdLogEntry(CmdCode.About, CmdStage.None));
            var lv = new RegisterWindow();
            Workspace.RevitWindow.SetWpfOwner(lv);
            try
            {
                lv.ShowDialog();
            }
            catch (Exception e)
            {
                lv.Close();
                message = e.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns true for any selection, so the command is offered in every context.
        /// </summary>
        protected override bool IsCommandAvailable(UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }
    }
}
