using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.FolderBrowser;
using RevitCommon;
using UiCommon;

namespace MainUi
{
    /// <summary>
    /// 文档批量升级窗口的视图模型：选择源路径与目标路径，用 DocUpdater 把源路径下的全部 Revit 文档
    /// 升级（或复制）到目标路径，并逐个列出结果。
    /// </summary>
    public class DocUpdateWindowViewModel : ViewModelBase, IModalDialogViewModel
    {
        public DocUpdateWindowViewModel()
        {
            _selectSourceDirCmd = new RelayCommand(() => SourceDir = SelectDirectory("选择要升级的文档所在的文件夹：", SourceDir));
            _selectTargetDirCmd = new RelayCommand(() => TargetDir = SelectDirectory("选择升级后文档的保存文件夹：", TargetDir));
            _updateCmd = new RelayCommand(Update, CanUpdate);
            _okCmd = new RelayCommand(Ok, () => !IsUpdating);
        }

        #region SourceDir
        private string _SourceDir;
        /// <summary>
        /// 源路径：其下（含子文件夹）的 .rvt、.rfa、.rte 文档都将升级。
        /// </summary>
        public string SourceDir
        {
            get { return _SourceDir; }
            set { Set(ref _SourceDir, value); }
        }
        #endregion

        #region TargetDir
        private string _TargetDir;
        /// <summary>
        /// 目标路径：升级后的文档按其在源路径中的相对位置保存在此。
        /// </summary>
        public string TargetDir
        {
            get { return _TargetDir; }
            set { Set(ref _TargetDir, value); }
        }
        #endregion

        #region Overwrite
        private bool _Overwrite;
        /// <summary>
        /// 目标文档已存在时是否覆盖。
        /// </summary>
        public bool Overwrite
        {
            get { return _Overwrite; }
            set { Set(ref _Overwrite, value); }
        }
        #endregion

        #region 进度
        private bool _IsUpdating;
        /// <summary>
        /// 是否正在升级。
        /// </summary>
        public bool IsUpdating
        {
            get { return _IsUpdating; }
            private set { Set(ref _IsUpdating, value); }
        }

        private int _TotalCount;
        /// <summary>
        /// 要处理的文档总数。
        /// </summary>
        public int TotalCount
        {
            get { return _TotalCount; }
            private set { Set(ref _TotalCount, value); }
        }

        private int _FinishedCount;
        /// <summary>
        /// 已处理的文档数（含出错的）。
        /// </summary>
        public int FinishedCount
        {
            get { return _FinishedCount; }
            private set { Set(ref _FinishedCount, value); }
        }

        private int _ErrorCount;
        /// <summary>
        /// 出错的文档数。
        /// </summary>
        public int ErrorCount
        {
            get { return _ErrorCount; }
            private set { Set(ref _ErrorCount, value); }
        }

        private string _CurrentDocPath;
        /// <summary>
        /// 正在升级的文档；不在升级时为 null。
        /// </summary>
        public string CurrentDocPath
        {
            get { return _CurrentDocPath; }
            private set { Set(ref _CurrentDocPath, value); }
        }

        /// <summary>
        /// 每个已处理文档的结果，按处理顺序。
        /// </summary>
        public ObservableCollection<EachDocUpdatedEventArgs> Records { get; } = new ObservableCollection<EachDocUpdatedEventArgs>();
        #endregion

        #region DialogResult
        private bool? _DialogResult;
        public bool? DialogResult
        {
            get { return _DialogResult; }
            private set { Set(nameof(DialogResult), ref _DialogResult, value); }
        }
        #endregion

        #region 命令
        private readonly RelayCommand _selectSourceDirCmd;
        public ICommand SelectSourceDirCmd => _selectSourceDirCmd;

        private readonly RelayCommand _selectTargetDirCmd;
        public ICommand SelectTargetDirCmd => _selectTargetDirCmd;

        private readonly RelayCommand _updateCmd;
        /// <summary>
        /// 开始升级。
        /// </summary>
        public ICommand UpdateCmd => _updateCmd;

        private readonly RelayCommand _okCmd;
        /// <summary>
        /// 关闭窗口，命令结果为成功。
        /// </summary>
        public ICommand OkCmd => _okCmd;

        /// <summary>
        /// The view model outlives its window, so the result is raised even when it is already
        /// true from an earlier run.
        /// </summary>
        private void Ok()
        {
            _DialogResult = true;
            RaisePropertyChanged(nameof(DialogResult));
        }

        private static string SelectDirectory(string description, string current)
        {
            var settings = new FolderBrowserDialogSettings
            {
                Description = description,
                SelectedPath = current.IsNullOrWhiteSpace() ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : current,
                ShowNewFolderButton = true
            };
            // A cancelled dialog keeps the current folder.
            return UiUtil.ShowFolderBrowserDialog(settings) == true ? settings.SelectedPath : current;
        }

        private bool CanUpdate()
        {
            return !IsUpdating && !SourceDir.IsNullOrWhiteSpace() && !TargetDir.IsNullOrWhiteSpace();
        }

        /// <summary>
        /// 运行 DocUpdater；参数错误（如源路径不存在）时提示，不升级。
        /// </summary>
        private void Update()
        {
            var updater = new DocUpdater
            {
                App = Workspace.App,
                SourceDir = SourceDir,
                TargetDir = TargetDir,
                Overwrite = Overwrite,
            };
            updater.TotalCountFigured += (sender, e) => TotalCount = e.Count;
            updater.EachDocUpdating += (sender, e) => CurrentDocPath = e.SourceDocPath;
            updater.EachDocUpdated += (sender, e) =>
            {
                Records.Add(e);
                FinishedCount++;
                if (e.HasError) ErrorCount++;
            };

            Records.Clear();
            TotalCount = 0;
            FinishedCount = 0;
            ErrorCount = 0;
            IsUpdating = true;
            try
            {
                updater.Execute();
            }
            catch (ArgumentException ex)
            {
                UiUtil.ShowMessageBox(ex.Message);
            }
            finally
            {
                IsUpdating = false;
                CurrentDocPath = null;
            }
        }
        #endregion
    }
}
