/*
 * Opens the view overrides dialog as a modal window owned by the Revit main window, with a fresh
 * view model as its data context.
 */
using RevitCommon;
using static RevitCommon.Workspace;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows;


namespace MainUi.ViewOverrides
{
    /// <summary>
    ///     显示替换选中视图的线型填充样式等
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ViewOverridesCmd : RevitCommon.TransactionCmdBase
    {
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            var w = new ViewOverridesWindow();
            RevitWindow.SetWpfOwner(w);
            var vm = new ViewOverridesWindowViewModel();
            w.DataContext = vm;
            try
            {
                bool? res = w.ShowDialog();
            }
            catch (Exception e)
            {
                // If the dialog throws, the window is closed and the exception message is returned
                // with Failed. Otherwise Succeeded is returned whether the dialog was applied or
                // cancelled.
                w.Close();
                msg = e.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
