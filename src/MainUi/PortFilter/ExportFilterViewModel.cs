/*
 * Backs the export-filter window. It builds a check tree of the document's filters and, on
 * confirm, writes every checked parameter filter to its own .filter file in a folder the user
 * picks. Init fills the root with one check-all node that holds a node per filter, sorted by name.
 * The confirm command reads the checked nodes back from that same check-all node. Enter and Escape
 * key presses run the confirm and cancel commands, which close the window held by ExportFilterCmd.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using RevitCommon;
using UiCommon;

#endregion

namespace MainUi.PortFilter
{
    public sealed class ExportFilterViewModel : NaiveVmBase
    {
        public const string FILTER_EXT = ".filter";
        private TreeViewElement _treeRootNode = new TreeRootNode();
        private bool _ifAutoNewFolder = true;

        /// <summary>
        ///     初始化
        /// </summary>
        protected override void Init()
        {
            // Every node starts unchecked, so nothing is exported until the user ticks it.
            TreeRootNode.Children.Add(new CheckAllNode{IsInitiallySelected = false});

            // Init and the confirm command both take the first root child as the check-all node,
            // so the root must be empty before Init runs; Reset clears it.
            CheckAllNode checkAllNode = TreeRootNode.Children.First() as CheckAllNode;

            FilterElement[] filters = FilterUtils.GetAllParameterFilters(Workspace.Doc).OrderBy(a => a.Name).ToArray();
            foreach (FilterElement filter in filters)
                checkAllNode.Add(new FilterElementNode(filter){ IsInitiallySelected = false});
        }

        protected override void Reset()
        {
            // Clearing the root lets a later Init rebuild the tree rather than add filters under a
            // check-all node that is already there.
            TreeRootNode.Children.Clear();
        }
        public TreeViewElement TreeRootNode
        {
            get => _treeRootNode;
            set => Set(() => TreeRootNode, ref _treeRootNode, value);
        }         
        public bool IfAutoNewFolder
        {
            get => _ifAutoNewFolder;
            set => Set(() => IfAutoNewFolder, ref _ifAutoNewFolder, value);
        }

        private RelayCommand _enterClickCommand;
        public RelayCommand EnterClickCommand => _enterClickCommand ?? (
            _enterClickCommand = new RelayCommand(() =>
            {
                CheckAllNode checkAllNode = TreeRootNode.Children.First() as CheckAllNode;
                // Only checked children that wrap a ParameterFilterElement are exported; other
                // FilterElement kinds in the tree are skipped.
                ParameterFilterElement[] parameterFilters
                    = checkAllNode.Children.Where(a => a.IsChecked == true)
                       .Where(a => a is FilterElementNode)
                       .Where(a => (a as FilterElementNode).FilterElem is ParameterFilterElement)
                       .Select(a => (a as FilterElementNode).FilterElem as ParameterFilterElement).ToArray();

                // With nothing checked, a task dialog asks the user to choose filters and no
                // folder dialog is shown.
                if (parameterFilters.Any())
                {
                    try
                    {
                        FolderBrowserDialog fbd = ExportFilterCmd.FolderDlg;
                        System.Windows.Forms.DialogResult dr = fbd.ShowDialog();
                        if (dr == DialogResult.OK || dr == DialogResult.Yes)
                        {
                            var exportFolderPath = fbd.SelectedPath;
                            // With auto folder on, output goes to a new subfolder named after the
                            // document: 'Project.rvt' gives 'Project_过滤器'. If that already exists,
                            // ' 副本1', ' 副本2' and so on are tried, and the first free name is
                            // created.
                            if (IfAutoNewFolder)
                            {
                                string fileName = Path.GetFileNameWithoutExtension(Workspace.Doc.PathName);
                                exportFolderPath = Path.Combine(fbd.SelectedPath, fileName + "_过滤器");
                                if (Directory.Exists(exportFolderPath))
                                {
                                    // The number of tries is the count of subfolders in the chosen
                                    // folder. That count is at least one here, because the base
                                    // folder already exists inside it.
                                    for (int i = 0; i < Directory.GetDirectories(fbd.SelectedPath).Length; i++)
                                    {
                                        exportFolderPath = Path.Combine(fbd.SelectedPath, fileName + "_过滤器 副本" + (i + 1));
                                        if (!Directory.Exists(exportFolderPath))
                                        {
                                            Directory.CreateDirectory(exportFolderPath);
                                            break;
                                        }
                                    }
                                }
                                else { Directory.CreateDirectory(exportFolderPath); }
                            }

                            // DetermineFileNames keeps the order of models, so index i pairs each
                            // model with its own file name.
                            ParameterFilterElementModel[] models = parameterFilters.Select(ParameterFilterElementModel.FromParameterFilterElement).ToArray();
                            IList<string> fileNames = DetermineFileNames(models);

                            for (int i = 0; i < models.Length; i++)
                                FilterIO.SaveFilterModelXml(models[i], Path.Combine(exportFolderPath, fileNames[i]));
                            System.Windows.MessageBox.Show("导出成功");
                            // The window closes only after every file is written. An exception in
                            // any step shows the error and leaves the window open.
                            ExportFilterCmd.WindowEntry.Close();
                        }
                    }
                    catch (Exception ex) { System.Windows.MessageBox.Show("导出过滤器发生错误：" + ex.Message);  }
                }
                else TaskDialog.Show(Locale.Application.AppName, "请选择过滤器", TaskDialogCommonButtons.Ok);
            }));

        private RelayCommand _cancelClickCommand;
        public RelayCommand CancelClickCommand => _cancelClickCommand ?? (
            _cancelClickCommand = new RelayCommand(() => { { ExportFilterCmd.WindowEntry.Close(); } }));

        protected override void HandleMsg(MessageToken mt) { }
        protected override void HandleKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape) { CancelClickCommand.Execute(null); }
            else if (e.KeyData == Keys.Return) { EnterClickCommand.Execute(null); }
        }

        /// <summary>
        /// Each file name is the model's name plus .filter, so 'Walls' gives 'Walls.filter'.
        /// </summary>
        private static IList<string> DetermineFileNames(IList<ParameterFilterElementModel> models)
        {
            List<string> fileNames = new List<string>();
            foreach (ParameterFilterElementModel model in models)
                fileNames.Add(model.Name + FILTER_EXT);
            return fileNames;
        }
    }
}
