/*
 * Revit command that opens the export-filter window as a modal dialog, but only when at least one
 * document is open. The shared folder dialog is built once, when the class is first used, and
 * starts at the user's desktop. It is kept in FolderDlg so that other code can reuse it across
 * runs.
 */
using System.Windows;
using System.Windows.Forms;
using AppContext;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;
using FileUtils = Common.FileUtils;

namespace MainUi.PortFilter
{
  [Transaction(TransactionMode.Manual)]
  public sealed class ExportFilterCmd : CommandBase
  {
    static ExportFilterCmd()
    {
      ExportFilterCmd.FolderDlg = new FolderBrowserDialog()
      {
        Description = "选择导出 .filter 文件的目标路径",
        ShowNewFolderButton = true,
        SelectedPath = FileUtils.GetUserDesktopDir()
      };
    }

    public static ExportFilterWindow WindowEntry { get; private set; }

    public static FolderBrowserDialog FolderDlg { get; private set; }

    /// <summary>
    /// Returns true when the application has any open document. Otherwise it sets msg to the reason
    /// and returns false.
    /// </summary>
    protected override bool CanExecute(ref string msg)
    {
      if (!Aid.App.Documents.IsEmpty)
        return true;
      msg = "没有任何打开的文档";
      return false;
    }

    protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
    {
      try
      {
        // A new window is built only when none is held or the held one is not loaded. ShowDialog
        // blocks until the window closes.
        if (ExportFilterCmd.WindowEntry == null || !ExportFilterCmd.WindowEntry.IsLoaded)
        {
          ExportFilterCmd.WindowEntry = new ExportFilterWindow();
          ExportFilterCmd.WindowEntry.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          ExportFilterCmd.WindowEntry.ShowDialog();
        }
        return Result.Succeeded;
      }
      finally
      {
        // This runs after the dialog closes or after an exception, so WindowEntry is null between
        // runs.
        ExportFilterCmd.WindowEntry = null;
      }
    }
  }
}
