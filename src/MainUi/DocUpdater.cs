/*
 * Batch-upgrades Revit files under a source directory tree into a target directory, keeping each
 * file's relative path. Execute checks its settings, gathers matching files recursively for every
 * extension and reports the total. It then processes the files one at a time. Files already in the
 * current version are copied, files from a later version are skipped, and older ones go to
 * App.ConvertToCurrentVersion. Listeners receive per-file events before and after each file. App,
 * SourceDir and TargetDir must be set before Execute is called.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ViewModelLocator = MainUi.ViewModel.ViewModelLocator;
using Application = Autodesk.Revit.ApplicationServices.Application;
using FileUtils = Common.FileUtils;

namespace MainUi
{
    public class DocUpdater
    {
        #region App
        private Application _App;
        public Application App
        {
            get { return _App; }
            set
            {
                _App = value;
            }
        }
        #endregion

        #region SourceDir
        private string _SourceDir;
        public string SourceDir
        {
            get { return _SourceDir; }
            set
            {
                // Setting the same value again, compared ordinally, returns early and skips
                // normalization.
                if (StringExt.OrdinalEquals(_SourceDir, value)) { return; }
                if (!string.IsNullOrEmpty(value))
                {
                    // A trailing separator is appended, so "C:\in" becomes "C:\in\". A null or
                    // empty value is stored unchanged and is later rejected by ValidateParameters.
                    value = FileUtils.AppendDirectorySeparatorChar(value);
                }
                _SourceDir = value;
            }
        }
        #endregion

        #region TargetDir
        private string _TargetDir;
        public string TargetDir
        {
            get { return _TargetDir; }
            set
            {
                if (StringExt.OrdinalEquals(_TargetDir, value)) { return; }
                if (!string.IsNullOrEmpty(value))
                {
                    // The same normalization is applied as for SourceDir.
                    value = FileUtils.AppendDirectorySeparatorChar(value);
                }
                _TargetDir = value;
            }
        }
        #endregion

        #region Extentions
        /// <summary>
        /// The extensions keep their leading dot because Execute builds search patterns such as
        /// "*.rvt" from them. The set is exposed for editing, and an empty set fails validation.
        /// </summary>
        private readonly ISet<string> _Extentions = new HashSet<string> { ".rvt", ".rfa", ".rte" };
        public ISet<string> Extentions { get { return _Extentions; } }
        #endregion

        #region Overwrite
        /// <summary>
        /// Overwrite governs the plain copy, the conversion call and the early skip of existing
        /// targets.
        /// </summary>
        private bool _Overwrite;
        public bool Overwrite
        {
            get { return _Overwrite; }
            set { _Overwrite = value; }
        }
        #endregion

        #region 验证参数
        private void ValidateParameters()
        {
            App.AssertNotNull("App");
            SourceDir.AssertNotNullOrEmpty("SourceDir");
            TargetDir.AssertNotNullOrEmpty("TargetDir");
            Extentions.AssertNotNullOrEmpty("Extentions");
            // Only the source must exist. The copy branch creates the target folders for each
            // file.
            if (!Directory.Exists(SourceDir))
            {
                throw new ArgumentException("源路径不存在。");
            }
        }
        #endregion

        #region TotalCountFigured
        public event EventHandler<TotalCountEventArgs> TotalCountFigured;
        #endregion

        #region EachDocUpdating
        public event EventHandler<EachDocUpdatingEventArgs> EachDocUpdating;
        #endregion

        #region EachDocUpdated
        public event EventHandler<EachDocUpdatedEventArgs> EachDocUpdated;
        #endregion

        #region OnOneDocConvert
        /// <summary>
        /// updateCancel is set to true only when the user answers Yes after a conversion is
        /// cancelled.
        /// </summary>
        private void OnOneDocConvert(string sourceDocPath, out bool updateCancel)
        {
            updateCancel = false;
            BasicFileInfo basicFileInfo = null;
            string info = null;
            string error = null;
            string relativePath = FileUtils.GetRelativePath(SourceDir, sourceDocPath);
            // For a relative path of a\b.rvt and a TargetDir of D:\out\, the target is
            // D:\out\a\b.rvt.
            string targetDocPath = Path.Combine(TargetDir, relativePath);
            string originalFormat = null;
            bool extracted = false;
            try
            {
                // If reading the file info fails, the error is recorded, no Updating event is
                // raised, and the Updated event still reports the error.
                basicFileInfo = BasicFileInfo.Extract(sourceDocPath);
                originalFormat = basicFileInfo.Format;
                extracted = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            if (extracted)
            {
                // 更新前事件
                EachDocUpdating?.Invoke(this, new EachDocUpdatingEventArgs
                {
                    SourceDocPath = sourceDocPath,
                    TargetDocPath = targetDocPath,
                    OriginalFormat = originalFormat,
                });

                if (basicFileInfo.IsSavedInCurrentVersion)
                {
                    // 目标文档已经是当前 Revit 版本，不需要打开就能执行复制操作了。
                    try
                    {
                        // If the target exists and Overwrite is false, File.Copy throws, and the
                        // exception is recorded as this file's error.
                        Directory.CreateDirectory(Path.GetDirectoryName(targetDocPath));
                        File.Copy(sourceDocPath, targetDocPath, Overwrite);
                        info = "文档已经是当前 Revit 版本，复制到目标位置。";
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                }
                else if (basicFileInfo.IsSavedInLaterVersion)
                {
                    info = "文档格式比当前 Revit 版本更新，不进行处理。";
                }
                else
                {
                    // The file info is released before the conversion starts.
                    basicFileInfo.Dispose();
                    basicFileInfo = null;

                    // 不覆盖时，目标文档已经存在，直接 Return
                    if (File.Exists(targetDocPath) && !Overwrite) return;

                    try
                    {
                        App.ConvertToCurrentVersion(sourceDocPath, targetDocPath, Overwrite);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
                    {
                        error = ex.Message;

                        // After a cancelled conversion, the user is asked whether to stop all
                        // remaining files; answering No continues with the next file.
                        MessageBoxResult res = ViewModelLocator.Instance.DialogService.ShowMessageBox(
                            ViewModelLocator.Instance.DocUpdate, "是否取消其余全部文件升级？", Locale.Application.AppName,
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
                        if (res == MessageBoxResult.Yes)
                        {
                            // The note is appended to the cancellation message, so the Updated
                            // event shows both.
                            updateCancel = true; error += Environment.NewLine + "取消其余文件升级。";
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                }
            }
            // 更新后事件
            EachDocUpdated?.Invoke(this, new EachDocUpdatedEventArgs
            {
                SourceDocPath = sourceDocPath,
                TargetDocPath = targetDocPath,
                OriginalFormat = originalFormat,
                Info = info,
                HasError = !string.IsNullOrEmpty(error),
                Error = error,
            });
        }
        #endregion

        #region Execute
        public void Execute()
        {
            // Invalid settings throw here, before any files are enumerated or any events are
            // raised.
            ValidateParameters();
            var dirInfo = new DirectoryInfo(SourceDir);
            IList<FileInfo> allfiles = new List<FileInfo>();
            foreach (var ext in Extentions)
            {
                // Files are listed per extension across all subfolders, so the processing order
                // follows the set's enumeration order.
                var currExtFiles = dirInfo.GetFiles("*" + ext, SearchOption.AllDirectories);
                foreach (var item in currExtFiles)
                {
                    allfiles.Add(item);
                }
            }
            // The total is announced before any file is processed, so listeners can size progress
            // displays.
            TotalCountFigured?.Invoke(this, new TotalCountEventArgs(allfiles.Count));

            foreach (var item in allfiles)
            {
                bool updateCancel; OnOneDocConvert(item.FullName, out updateCancel);
                // After a cancel, the remaining files are neither processed nor reported.
                if (updateCancel) { return; }
            }
        }
        #endregion
    }

    #region TotalCountEventArgs
    /// <summary>
    /// Carries the number of files that Execute found.
    /// </summary>
    public class TotalCountEventArgs : EventArgs
    {
        #region Count
        private int _Count;
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        #endregion

        #region 构造函数
        public TotalCountEventArgs(int count) { Count = count; }
        #endregion
    }


    #endregion

}
