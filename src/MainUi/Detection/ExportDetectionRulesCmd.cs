/*
 * Revit read-only command that opens the rule export window centred on its owner and waits for it
 * to close. Afterwards, if the window's IfShowRuleManager flag is set, it posts a ribbon command
 * looked up by a fixed id. A static folder dialog that starts on the Desktop is shared with the
 * export window and the import command, so a folder picked in one is the starting point in the
 * others. Any exception becomes the Revit message and a Failed result.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitCommon;
using DA = Autodesk.Revit.DB.Architecture;
using AX = Autodesk.Revit.Attributes;

namespace MainUi.Detection
{
    [Transaction(TransactionMode.ReadOnly)]
    [Regeneration(RegenerationOption.Manual)]
    public class ExportDetectionRulesCmd : CommandBase
    {
        #region Static dialogs

        /// <summary>
        /// Static, so one instance lives for the whole session and keeps the user's last
        /// SelectedPath between runs.
        /// </summary>
        private static readonly FolderBrowserDialog _Folder = new FolderBrowserDialog
        {
            ShowNewFolderButton = false,
            SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
            Description = "选择要导出的目录"
        };

        public static FolderBrowserDialog FolderDialog
        {
            get { return _Folder; }
        }

        #endregion

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            try
            {
                ExportRulesWindow win = new ExportRulesWindow
                {
                    Aid = new CmdAid(cmd),
                    IfAutoNewFolder = true,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Blocks until the window closes, so IfShowRuleManager is read only after the user
                // has finished.
                win.ShowDialog();
                // 打开规则管理
                if (win.IfShowRuleManager)
                {
                    var cmdId = RevitCommandId.LookupCommandId("CustomCtrl_%CustomCtrl_%管综易%分析%规则管理");
                    // The command is queued only when the id resolves and Revit allows posting it
                    // now; otherwise nothing is posted and the command still returns Succeeded.
                    if (cmdId != null && Aid.UiApp.CanPostCommand(cmdId))
                    {
                        Aid.UiApp.PostCommand(cmdId);
                    }
                }
            }
            catch (Exception e)
            {
                msg = e.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        protected override bool IsCommandAvailable(UIApplication applicationData,
                                                   CategorySet selectedCategories)
        {
            // The command is enabled only while a document is open in the UI.
            return applicationData.ActiveUIDocument != null;
        }
    }
}
