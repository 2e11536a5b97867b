/*
 * Revit command that copies user-picked .rule files into the application's rules directory,
 * reloads the rules and optionally opens the rule manager. The multi-select file dialog starts in
 * whatever folder the export folder dialog last held. Picked files are compared by file name with
 * the files already in RULE_DIR. If any match, a DuplicatedWarningWindow decides whether to
 * overwrite, keep both under numbered names, or cancel. The destination of the last copied file is
 * kept in a static property that clears itself when read. Exceptions become the Revit message and
 * a Failed result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Detection;
using RevitCommon;
using DA = Autodesk.Revit.DB.Architecture;
using AX = Autodesk.Revit.Attributes;
using DialogResult = System.Windows.Forms.DialogResult;

namespace MainUi.Detection
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.ReadOnly)]
    public sealed class ImportDetectionRulesCmd : CommandBase
    {
        public static readonly string RULE_DIR = AppContext.AppPathUtils.GetRulesDir();
        public const string RULE_FILE_EXT = ".rule";

        #region Static dialogs

        private static string _LastImportedRuleName = null;

        /// <summary>
        /// Read-once: the getter returns the stored path and resets it to null, so a second read
        /// before the next import yields null.
        /// </summary>
        public static string LastImportedRuleName
        {
            get
            {
                var r = _LastImportedRuleName;
                _LastImportedRuleName = null;
                return r;
            }
            private set { _LastImportedRuleName = value; }
        }

        /// <summary>
        /// Static, so the filter and multi-select settings live for the session; InitialDirectory
        /// is reassigned on every run.
        /// </summary>
        private static readonly OpenFileDialog _File = new OpenFileDialog
        {
            Filter = "规则文件 (*.rule)|*.rule",
            Multiselect = true,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };

        public static OpenFileDialog FileDialog
        {
            get { return _File; }
        }

        #endregion

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            try
            {
                // Ties the import start folder to the export folder dialog, so a folder just
                // exported to is offered for import.
                FileDialog.InitialDirectory = ExportDetectionRulesCmd.FolderDialog.SelectedPath;
                var result = FileDialog.ShowDialog(RevitCommon.Workspace.RevitWindow);

                if (result == DialogResult.OK || result == DialogResult.Yes)
                {
                    // FileName is the first picked path; Any() tests only that this string is
                    // non-empty.
                    if (FileDialog.FileName.Any())
                    {
                        var originals = FileDialog.FileNames;
                        // Every file in RULE_DIR is listed, whatever its extension, and only file
                        // names are compared.
                        var currentDir = System.IO.Directory.EnumerateFiles(RULE_DIR);
                        var duplicated = new List<string>();

                        foreach (var c in currentDir)
                        {
                            foreach (var o in originals)
                            {
                                if (StringExt.OrdinalEquals(Path.GetFileName(c), Path.GetFileName(o), false))
                                {
                                    // A picked file is added once for each existing file it
                                    // matches, but the list is used only to test whether any clash
                                    // exists.
                                    duplicated.Add(o);
                                }
                            }
                        }

                        string success = null;

                        // The choice made in the warning window applies to every picked file, not
                        // just the clashing ones.
                        if (duplicated.Any())
                        {
                            //* 检测到有同名规则，是否覆盖
                            
                            DuplicatedWarningWindow win = new DuplicatedWarningWindow
                            {
                                DispContent = "规则名称重复，是否覆盖？",
                                HasCloseButton = false
                            };
                            // HasCloseButton is false, so the window is left through its own
                            // buttons, and Operation is read only after it closes.
                            win.ShowDialog();
                            
                            var op = win.Operation;
                            switch (op)
                            {
                                case UiCommon.DuplicatedOperation.Overwrite:
                                    foreach (var o in originals)
                                    {
                                        success = Path.Combine(RULE_DIR, Path.GetFileName(o));
                                        // Every picked file replaces any same-named file in
                                        // RULE_DIR.
                                        System.IO.File.Copy(o, success, true);
                                    }
                                    break;

                                case UiCommon.DuplicatedOperation.KeepBoth:
                                    foreach (var o in originals)
                                    {
                                        success = Path.Combine(RULE_DIR, Path.GetFileName(o));

                                        if (System.IO.File.Exists(success))
                                        {
                                            // The number is raised until a free name is found. For
                                            // example, if "A.rule" and "A 副本1.rule" exist, the
                                            // file is copied to "A 副本2.rule". The new name always
                                            // ends in RULE_FILE_EXT, whatever the source extension
                                            // was.
                                            for (int i = 1; i <= 100000; i++)
                                            {
                                                success = Path.Combine(
                                                    RULE_DIR, Path.GetFileNameWithoutExtension(o) + " 副本" + i + RULE_FILE_EXT);
                                                if (!File.Exists(success))
                                                {
                                                    System.IO.File.Copy(o, success);
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            success = Path.Combine(RULE_DIR, Path.GetFileName(o));
                                            System.IO.File.Copy(o, success);
                                        }
                                    }
                                    break;
                                case UiCommon.DuplicatedOperation.Cancel:
                                    // Cancel returns before anything is copied, so no reload runs
                                    // and LastImportedRuleName is not set.
                                    return Result.Cancelled;
                            }
                        }
                        else
                        {
                            // No name clashes, so a plain copy without overwrite is enough.
                            foreach (var o in originals)
                            {
                                success = Path.Combine(RULE_DIR, Path.GetFileName(o));
                                System.IO.File.Copy(o, success);
                            }
                        }

                        // With several files picked, only the destination of the last one copied
                        // is recorded.
                        LastImportedRuleName = success;

                        // Rules are reloaded after copying, so the newly copied files are part of
                        // the loaded set.
                        RuleManager.LoadRules(true);

                        //* 导入成功后是否打开规则管理
                        var win2 = new PortRulesSucceedWindow
                        {
                            MainContext = "导入成功"
                        };
                        // Blocks until the success window closes; its IfShowRuleManager flag is
                        // read afterwards.
                        win2.ShowDialog();

                        // 打开规则管理
                        if (win2.IfShowRuleManager)
                        {
                            var cmdId = RevitCommandId.LookupCommandId("CustomCtrl_%CustomCtrl_%管综易%分析%规则管理");
                            // As in the export command, the command is posted only when the id
                            // resolves and Revit allows posting it now.
                            if (cmdId != null && Aid.UiApp.CanPostCommand(cmdId))
                            {
                                Aid.UiApp.PostCommand(cmdId);
                            }
                        }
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

        protected override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The command is enabled only while a document is open in the UI.
            return applicationData.ActiveUIDocument != null;
        }
    }
}
