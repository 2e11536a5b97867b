/*
 * Imports parameter filters into the active document from .filter files the user chooses, all
 * inside one transaction. Each file is read into a model, and a failed read is added to a report
 * instead of stopping the import. If a model's name matches an existing filter, a dialog lets the
 * user delete the existing filters or rename the models. Every model is then created as a filter
 * and the transaction is committed. Errors collected along the way appear in one warning box at
 * the end.
 */
#region

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using RevitCommon;
using UiCommon;

#endregion

namespace MainUi.PortFilter
{
    [Transaction(TransactionMode.Manual)]
    public sealed class ImportFilterCmd : TransactionCmdBase
    {
        public const string FILTER_EXT = ".filter";

        /// <summary>
        /// The same dialog instance is reused across runs of the command. Multiselect lets several
        /// files be imported at once.
        /// </summary>
        public static System.Windows.Forms.OpenFileDialog FileDialog { get; private set; }
            = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Filter File (*.filter)|*.filter" + string.Empty,
                Multiselect = true
            };

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            UIView activeView = Aid.UiDoc.GetActiveUIView();
            StringBuilder report = new StringBuilder();

            using (Transaction tran = new Transaction(Aid.Doc, "导入过滤器"))
            {
                using (FailureHandlingOptions txOptions = tran.GetFailureHandlingOptions()) { }
                // The transaction starts before the file dialog. If the user cancels, it is never
                // committed and is rolled back when the using block disposes it.
                tran.Start();

                System.Windows.Forms.DialogResult dr = FileDialog.ShowDialog(Workspace.RevitWindow);
                if (dr == System.Windows.Forms.DialogResult.OK || dr == System.Windows.Forms.DialogResult.Yes)
                {
                    string[] filePaths = FileDialog.FileNames.ToArray();
                    List<ParameterFilterElementModel> filterModels = new List<ParameterFilterElementModel>();
                    foreach (string filteFilePath in filePaths)
                    {
                        ParameterFilterElementModel model = null;
                        // A file that cannot be read leaves model null and only adds a line to the
                        // report, keyed by file name.
                        try { model = FilterIO.ReadFilterModelXml(filteFilePath); }
                        catch (Exception ex)
                        {
                            string filterName = Path.GetFileNameWithoutExtension(filteFilePath);
                            report.AppendLine(filterName + ": " + ex.Message);
                        }
                        if (model != null) { filterModels.Add(model); }
                    }

                    // 查找当前文档已经存在的过滤器，通过名称比对
                    List<ParameterFilterElement> existingParameterFilters
                        = FilterUtils.GetAllParameterFilters(Aid.Doc).OrderBy(a => a.Name).ToList();
                    // Maps each imported model to the existing filter of the same name, compared
                    // with exact, case-sensitive string equality.
                    Dictionary<ParameterFilterElementModel, FilterElement> duplicatedModels = new Dictionary<ParameterFilterElementModel, FilterElement>();
                    foreach (ParameterFilterElementModel model in filterModels)
                    {
                        foreach (ParameterFilterElement parametereFilter in existingParameterFilters)
                        {
                            if (model.Name.Equals(parametereFilter.Name))
                                duplicatedModels.Add(model, parametereFilter);
                        }
                    }

                    DuplicatedWarningWindow warningWindow
                        = new DuplicatedWarningWindow
                          {
                              HasCloseButton         = false,
                              DispContent            = "规则名称重复，是否覆盖？",
                              WindowStartupLocation  = WindowStartupLocation.CenterOwner
                          };
                    if (duplicatedModels.Any())
                    {
                        warningWindow.ShowDialog();
                        switch (warningWindow.Operation)
                        {
                        // Overwrite deletes the clashing existing filters first, so the imported
                        // models can be created under their original names.
                        case DuplicatedOperation.Overwrite:
                            foreach (KeyValuePair<ParameterFilterElementModel, FilterElement> dupPair in duplicatedModels)
                                Aid.Doc.Delete(dupPair.Value.Id);
                            break;
                        // KeepBoth renames the imported model objects in place, so both the
                        // existing and the new filters remain.
                        case DuplicatedOperation.KeepBoth:
                            DetermineModelNames(duplicatedModels, Aid.Doc);
                            break;
                        // Any other choice leaves names unchanged; an exception from creating such
                        // a model is caught below and reported.
                        default: break;
                        }
                    }

                    // The transaction name carries the count of models read, so three readable
                    // files give '导入过滤器 * 3'.
                    tran.SetName("导入过滤器 * " + filterModels.Count);
                    foreach (ParameterFilterElementModel model in filterModels)
                    {
                        // Each model is created on its own, so one failure does not stop the rest;
                        // its error is reported under the model's name.
                        try { FilterIO.CreateFilterFromModel(model, Aid.Doc); }
                        catch (Exception ex) { report.AppendLine(model.Name + ": " + ex.Message); }
                    }

                    tran.Commit();

                    string text = report.ToString();
                    // The warning box appears only when some file failed to read or some filter
                    // failed to be created.
                    if (!text.IsNullOrEmpty())
                    {
                        text = "以下过滤器在升级的时候，出现错误，没有导入：\n\n" + text;
                        UiUtil.ShowMessageBox(text, "警告"
                                            , MessageBoxButton.OK, MessageBoxImage.Warning
                                            , MessageBoxResult.None);
                    }
                }

                return Result.Succeeded;
            }
        }
        /// <summary>
        /// Gives each clashing model the first name of the form 'base N' that
        /// FilterElement.IsNameUnique accepts. A name ending in spaces and digits keeps its base
        /// and starts from that number: 'Walls 2' gives template 'Walls' and suffix 2, so 'Walls 2'
        /// is tried first, then 'Walls 3'. A name without a trailing number starts at 1, so 'Walls'
        /// tries 'Walls 1' first. The models are changed in place and the keys are returned.
        /// </summary>
        private static ICollection<ParameterFilterElementModel> DetermineModelNames(Dictionary<ParameterFilterElementModel, FilterElement> filterDict, Document doc)
        {
            foreach (var kv in filterDict)
            {
                string template = kv.Key.Name.TrimEnd();
                int suffix = 1;
                if (Regex.IsMatch(kv.Key.Name, " +(\\d+)$"))
                {
                    // Match.Value includes the leading spaces, and int.Parse accepts leading
                    // whitespace, so ' 12' yields 12; a digit run too large for int makes it
                    // throw.
                    suffix = int.Parse(Regex.Match(template, " +(\\d+)$").Value);
                    template = Regex.Replace(template, " +(\\d+)$", string.Empty);
                }
                // The search is capped. Once suffix reaches 10000 without a free name, the method
                // throws, and the exception leaves Execute before the transaction is committed.
                do
                {
                    string newName = template + " " + suffix;
                    if (FilterElement.IsNameUnique(doc, newName))
                    {
                        kv.Key.Name = newName;
                        break;
                    }
                    suffix++;
                } while (suffix < 10000);

                if (suffix >= 10000)
                    throw new InvalidOperationException("DetermineModelNames 方法体内无限循环");
            }
            return filterDict.Keys;
        }
    }
}
