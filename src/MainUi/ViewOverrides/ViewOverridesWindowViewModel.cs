/*
 * View model for a modal window that copies view filter overrides, each tied to a
 * ParameterFilterElement, between Revit views and to and from ".vv" files. Start has to run first:
 * it reads the active view's overrides into importedFilterOverrides and builds the ViewGroup tree
 * from every View element in the document, with nothing checked. Import creates a file's filters
 * in the document inside a transaction and then makes that file the source; Export writes the
 * current source to a file. importedFilterOverrides is the shared state behind Source, SourceTip,
 * FilterOverrides and ApplyModelToView, which applies the SelectedFilterOverrides items to the
 * checked views in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Common;
using FluentValidation.Results;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using RevitCommon;
using UiCommon;
using FileUtils = Common.FileUtils;

namespace MainUi.ViewOverrides
{
    public sealed class ViewOverridesWindowViewModel : ViewModelBase, IModalDialogViewModel
    {
        #region 字段

        /// <summary>
        /// Current source of overrides, null until Start or a successful import. When Tag is a
        /// View, the model came from that view; otherwise it is treated as loaded from a file and
        /// FilePath is used.
        /// </summary>
        private ViewOverridesModel importedFilterOverrides;

        /// <summary>
        /// Readonly so the bound instance never changes; UpdateFilterOverrideCollection clears and
        /// refills it, and the ObservableCollection notifies the list of each change.
        /// </summary>
        private readonly ObservableCollection<CheckListItemData<FilterOverrideModel>> viewFilterOverrides;

        /// <summary>
        /// Nothing in this class adds to this list. ApplyModelToView reads whatever the window puts
        /// here, so only these items are applied, not the IsSelected flags on FilterOverrides.
        /// </summary>
        private readonly IList<CheckListItemData<FilterOverrideModel>> selectedFilterOverrides = new List<CheckListItemData<FilterOverrideModel>>();

        /// <summary>
        /// Tree of candidate target views, null until Start has built it; ApplyModelToView reads
        /// the checked views from it.
        /// </summary>
        private ViewGroupNodeElement viewGroup;
        private bool? dialogResult;
        private readonly RelayCommand startCmd;
        private readonly ICommand exportCmd;
        private readonly ICommand importCmd;
        private readonly ICommand applyToViewCmd;
        private readonly ICommand okCmd;

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ViewOverridesWindowViewModel()
        {
            viewFilterOverrides = new ObservableCollection<CheckListItemData<FilterOverrideModel>>();

            startCmd = new RelayCommand(Start);
            exportCmd = new RelayCommand(Export);
            importCmd = new RelayCommand(Import);
            applyToViewCmd = new RelayCommand(ApplyToView);
            okCmd = new RelayCommand(Ok);
        }

        #region 属性

        /// <summary>
        /// 界面中需要显示的属性
        /// </summary>
        public string Source
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Before any source is loaded, the bound text is empty rather than null.
                if (importedFilterOverrides == null)
                {
                    return string.Empty;
                }

                // Example: a view titled "Level 1" whose family name is "Floor Plan" shows "Level
                // 1（Floor Plan）". A file C:\data\a.vv shows the file name with the external-file
                // suffix.
                var view = importedFilterOverrides.Tag as View;
                if (view != null)
                {
                    var familyName = view.GetViewFamilyName();
                    if (!familyName.IsNullOrEmpty())
                    {
                        return view.Title + "（" + familyName + "）";
                    }
                    return view.Title;
                }
                return Path.GetFileName(importedFilterOverrides.FilePath) + "（外部文件）";
            }
        }

        /// <summary>
        /// 鼠标放在Source属性上提供的提示
        /// </summary>
        public string SourceTip
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Gives the view title for a view source, the full file path for a file source, or
                // an empty string when nothing is loaded.
                var view = importedFilterOverrides?.Tag as View;
                return view != null ? view.Title : importedFilterOverrides?.FilePath ?? string.Empty;
            }
        }

        public ObservableCollection<CheckListItemData<FilterOverrideModel>> FilterOverrides
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return viewFilterOverrides; }
        }

        /// <summary>
        /// 界面上选中的项目
        /// </summary>
        public IList<CheckListItemData<FilterOverrideModel>> SelectedFilterOverrides
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return selectedFilterOverrides; }
        }

        public bool? DialogResult
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return dialogResult; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set
            {
                // Set raises PropertyChanged only when the value changes, and that notification is
                // how the modal dialog learns the result.
                Set("DialogResult", ref dialogResult, value);
            }
        }

        public ViewGroupNodeElement ViewGroup
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return viewGroup; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { viewGroup = value; }
        }

        #endregion

        #region 命令

        public RelayCommand StartCmd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return startCmd; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Start()
        {
            // With no active view, Start returns without loading a source or building the tree.
            var activeView = Workspace.Doc.ActiveView;
            if (activeView == null)
            {
                return;
            }

            // Loads the source before the tree is built, so Source and the list are already filled
            // when the tree appears.
            InitData(activeView);

            var viewList =
                new FilteredElementCollector(Workspace.Doc).OfClass(typeof (View))
                    .Cast<View>()
                    .ToList();
            ViewGroup = ElemFilterManager.CreateViewFilter(viewList);
            // Starts the tree unchecked, so ApplyModelToView has no target until the user checks
            // views.
            ViewGroup.SetIsChecked(false, true, true);
            // Needed because the ViewGroup setter does not notify the binding.
            RaisePropertyChanged("ViewGroup");
        }

        /// <summary>
        /// 根据当前视图信息初始化数据
        /// </summary>
        /// <param name="activeView"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitData(View activeView)
        {
            activeView.AssertNotNull("view");
            //从视图获取数据
            importedFilterOverrides = ViewOverrideUtils.GetViewOverridesModel(activeView);
            //更新绑定的属性
            RaisePropertyChanged("Source");
            RaisePropertyChanged("SourceTip");
            //更新界面上的数据
            UpdateFilterOverrideCollection();
        }

        //导入ParameterFilterElement数据
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ImportParameterFilter(string filePath)
        {
            // Bad paths fail here, before any message box or transaction is opened.
            filePath.AssertNotNullOrWhiteSpace("filePath");
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }
            //ParameterFilterElement导入步骤

            //获取数据
            ViewOverridesModel viewOverrides;
            try
            {
                // A load failure is shown as a message, and the previous source, list and document
                // stay unchanged.
                viewOverrides = ViewOverridesModel.Load(filePath);
            }
            catch (Exception ex)
            {
                UiUtil.ShowMessageBox(ex.Message);
                return;
            }

            // An empty file returns silently and keeps the previous source.
            if (viewOverrides.IsEmpty())
            {
                return;
            }
            //检查文档中是否已存在同名过滤器
            ICollection<string> fileFilterNames = viewOverrides.GetFilterNames();
            //模型文档已经存在ParameterFilterElement导入会跳过已经存在的ParameterFilterElement,并进行提示
            bool docHasAnyFilter = ViewOverrideUtils.DocumentHasAnyFilter(Workspace.Doc, fileFilterNames);
            // This is only a warning and the import goes on. As the message states, a filter whose
            // name already exists in the project keeps its project version.
            if (docHasAnyFilter)
            {
                var msg = "注意：已存在的过滤器以项目中的为准！";
                UiUtil.ShowMessageBox(msg, "提醒", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            // All filter creation is one transaction. Any exception rolls it back and returns
            // before the source is switched, so the document and the window stay consistent.
            using (var t = new Transaction(Workspace.Doc))
            {
                t.Start("导入过滤器");
                try
                {
                    ViewOverrideUtils.ImportParameterFilters(Workspace.Doc, viewOverrides);
                }
                catch (Exception e)
                {
                    UiUtil.ShowMessageBox(e.Message);
                    t.RollBack();
                    return;
                }
                t.Commit();
            }

            // The source becomes the file model. Tag is not a View, so Source shows the file name
            // and ApplyModelToView skips no selected view.
            importedFilterOverrides = viewOverrides;
            RaisePropertyChanged("Source");
            RaisePropertyChanged("SourceTip");
            UpdateFilterOverrideCollection();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateFilterOverrideCollection()
        {
            // Clears first, so a null or empty source leaves an empty list instead of stale items.
            FilterOverrides.Clear();
            if (importedFilterOverrides == null || importedFilterOverrides.IsEmpty())
            {
                return;
            }
            foreach (FilterOverrideModel filterOverrideModel in importedFilterOverrides.FilterOverrides)
            {
                // Each item shows the model's ToString text and starts checked.
                var itemData = new CheckListItemData<FilterOverrideModel>(filterOverrideModel, filterOverrideModel.ToString());
                itemData.IsSelected = true;
                FilterOverrides.Add(itemData);
            }
        }

        //导出按钮
        public ICommand ExportCmd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return exportCmd; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Export()
        {
            // With nothing to export, it returns silently without opening a dialog.
            if (importedFilterOverrides == null || importedFilterOverrides.IsEmpty())
            {
                return;
            }
            // The default name comes from the display text. Example: "a.vv（外部文件）" has its text
            // after the last period replaced, giving "a.vv", while "Level 1（Floor Plan）" becomes
            // "Level 1（Floor Plan）.vv". Characters not allowed in file names, such as ':', are
            // then replaced with '_'.
            var defaultFileName = Path.ChangeExtension(Source, ".vv");
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                defaultFileName = defaultFileName.Replace(invalidChar, '_');
            }
            var fileDialogSettings = new SaveFileDialogSettings
            {
                Title = "导出文件",
                FileName = defaultFileName,
                InitialDirectory = FileUtils.GetUserDesktopDir(),
                Filter = "视图显示配置 (*.vv)|*.vv",
                CheckFileExists = false,
                OverwritePrompt = true
            };
            var result = UiUtil.ShowSaveFileDialog(fileDialogSettings);
            if (result != true)
            {
                return;
            }
            // The dialog writes the chosen path back into the settings object.
            string filePath = fileDialogSettings.FileName;
            try
            {
                // A save error is shown as a message; the source model itself is not changed.
                importedFilterOverrides.SaveAs(filePath);
            }
            catch (Exception exception)
            {
                UiUtil.ShowMessageBox(exception.Message);
                return;
            }
        }

        //导入按钮
        public ICommand ImportCmd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return importCmd; }
        }
        //导入按钮响应方法
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Import()
        {
            // Only existing .vv files can be picked, starting from the user's desktop.
            var fileDialogSettings = new OpenFileDialogSettings
            {
                CheckFileExists = true,
                Filter = "视图显示配置 (*.vv)|*.vv",
                DefaultExt = ".vv",
                InitialDirectory = FileUtils.GetUserDesktopDir()
            };
            var result = UiUtil.ShowOpenFileDialog(fileDialogSettings);
            if (result != true)
            {
                return;
            }

            var filePath = fileDialogSettings.FileName;
            // The whole import, with its checks and transaction, runs through
            // ImportParameterFilter.
            ImportParameterFilter(filePath);
        }

        //应用按钮
        public ICommand ApplyToViewCmd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return applyToViewCmd; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyToView()
        {
            // The MessageBoxResult is discarded here; only callers of ApplyModelToView use it.
            ApplyModelToView();
        }

        /// <summary>
        /// 用于其它程序调用，不关闭窗口
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MessageBoxResult ApplyModelToView()
        {
            // The return value stays None unless the overwrite prompt is shown, and then it
            // carries the user's answer to the caller. The window is not closed.
            var result = MessageBoxResult.None;
            if (importedFilterOverrides == null || importedFilterOverrides.IsEmpty())
            {
                UiUtil.ShowMessageBox("当前视图未添加过滤器或未导入外部文件。");
                return result;
            }
            // Reads the views checked in the tree that Start built.
            var selectedViews = ViewGroup.GetSelectedViews();
            // If no view is checked, it returns silently.
            if (selectedViews.IsEmpty())
            {
                return result;
            }
            // Takes the models from the UI selection, not from the check state of FilterOverrides.
            var filterOverrideModels = SelectedFilterOverrides.Select(ent => ent.Value)
                .ToList();
            if (filterOverrideModels.IsEmpty())
            {
                UiUtil.ShowMessageBox("当前视图未添加过滤器或未导入外部文件。");
                return result;
            }
            // Filter names are used to detect name clashes in any of the selected views.
            var filterNames = filterOverrideModels.Select(filterOverrideModel => filterOverrideModel.ParameterFilterElement.Name).ToList();
            //检查视图中是否已经存在同名的过滤器，存在则弹出提示
            bool hasAnyFilter = selectedViews.Any(view => ViewOverrideUtils.ViewHasAnyFilter(view, filterNames));
            bool isOverwrite = false;
            // Yes applies with overwrite and No applies without overwrite. Cancel returns before
            // any transaction starts.
            if (hasAnyFilter)
            {
                var msg = "视图已存在同名的过滤器，是否覆盖？";
                result = UiUtil.ShowMessageBox(msg, "提醒", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    isOverwrite = true;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return result;
                }
            }
            using (var t = new Transaction(Workspace.Doc))
            {
                t.Start("过滤器显示设置应用到视图");
                try
                {
                    foreach (var view in selectedViews)
                    {
                        //选中的视图不是创建过滤器的视图时才添加
                        var currentView = importedFilterOverrides.Tag as View;
                        if (currentView == null || currentView.Id != view.Id)
                        {
                            //ParameterFilterElement应用步骤
                            ViewOverrideUtils.ApplyFilterOverrideModels(view, filterOverrideModels, isOverwrite);
                        }
                    }
                }
                catch (Exception e)
                {
                    // One failure rolls back the whole transaction, so either every selected view
                    // is updated or none is.
                    UiUtil.ShowMessageBox(e.Message);
                    t.RollBack();
                    return result;
                }
                t.Commit();
            }
            return result;
        }

        //确定按钮
        public ICommand OkCmd
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return okCmd; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Ok()
        {
            // The notifying DialogResult setter reports success to the dialog.
            DialogResult = true;
        }
        #endregion
    }
}
