/*
 * Backs a modal dialog that edits the size step values for five opening categories in millimetres
 * and swaps the pipe and conduit lookup table CSV files. The constructor loads each step from
 * SizeStepConfig, and every property setter revalidates the whole view model through the
 * validator, whose ErrorsChanged events are forwarded to the view. OkMethod validates again,
 * writes all five steps back in the same unit, saves once and sets DialogResult to true. The
 * import and export commands copy files between a user-chosen path and the application's table
 * path, then raise change notifications so bound views read the lookup table properties again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using AppContext;
using Autodesk.Revit.DB;
using Common;
using Detection;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using UiCommon;

namespace MainUi.Detection
{
    public class DimentionConfigWindowViewModel : ValidatableBindableBase, INotifyDataErrorInfo, IModalDialogViewModel
    {
        /// <summary>
        /// Holds the validation state for every property; HasErrors, GetErrors and
        /// ValidateAllProperties all delegate to it.
        /// </summary>
        private IValidator<DimentionConfigWindowViewModel> _validator;

        /// <summary>
        /// 矩形风管尺寸步长
        /// </summary>
        private double _rectDuctStepSize;

        /// <summary>
        /// 圆形风管尺寸步长
        /// </summary>
        private double _roundDuctStepSize;

        /// <summary>
        /// 桥架尺寸步长
        /// </summary>
        private double _cableTrayStepSize;

        /// <summary>
        /// 管道尺寸步长
        /// </summary>
        private double _pipeStepSize;

        /// <summary>
        /// 线管尺寸步长
        /// </summary>
        private double _conduitStepSize;

        /// <summary>
        /// 确认选择结果的命令
        /// </summary>
        private readonly ICommand _okCommand;

        /// <summary>
        /// 尺寸步长选择改变事件
        /// </summary>
        private readonly ICommand _selectionChangedCmd;

        /// <summary>
        /// 导入管道查找表命令
        /// </summary>
        private readonly ICommand _importPipeTableCmd;

        /// <summary>
        /// 导出管道查找表命令
        /// </summary>
        private readonly ICommand _exportPipeTableCmd;

        /// <summary>
        /// 导入线管查找表命令
        /// </summary>
        private readonly ICommand _importConduitTableCmd;

        /// <summary>
        /// 导出线管查找表命令
        /// </summary>
        private readonly ICommand _exportConduitTableCmd;

        /// <summary>
        /// 操作是否成功
        /// </summary>
        private bool? _dialogResult;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DimentionConfigWindowViewModel()
        {
            // The validator must exist before the step properties are assigned below, because
            // their setters go through SetPropertyAndValidateAllProperties and the
            // ValidateAllProperties override dereferences _validator.
            _validator = new DimentionConfigWindowValidator();
            _okCommand = new RelayCommand(OkMethod, false);
            _selectionChangedCmd = new RelayCommand(SelectionChanged, false);
            // Subscribed before the initial values are loaded, so errors raised by validating
            // those values already reach the view.
            _validator.ErrorsChanged += _validator_ErrorsChanged;

            // Steps are read in millimetres, and OkMethod writes them back in millimetres, so an
            // unchanged value round-trips unchanged.
            RoundDuctStepSize = SizeStepConfig.GetStepSize(OpeningSpecies.RoundDuct, DisplayUnitType.DUT_MILLIMETERS);
            RectDuctStepSize = SizeStepConfig.GetStepSize(OpeningSpecies.RectDuct, DisplayUnitType.DUT_MILLIMETERS);
            CableTrayStepSize = SizeStepConfig.GetStepSize(OpeningSpecies.CableTray, DisplayUnitType.DUT_MILLIMETERS);
            PipeStepSize = SizeStepConfig.GetStepSize(OpeningSpecies.Pipe, DisplayUnitType.DUT_MILLIMETERS);
            ConduitStepSize = SizeStepConfig.GetStepSize(OpeningSpecies.Conduit, DisplayUnitType.DUT_MILLIMETERS);
            _importPipeTableCmd = new RelayCommand(ImportPipeTableMethod, false);
            _exportPipeTableCmd = new RelayCommand(ExportPipeTableMethod, false);
            _importConduitTableCmd = new RelayCommand(ImportConduitTableMethod, false);
            _exportConduitTableCmd = new RelayCommand(ExportConduitTableMethod, false);
        }

        /// <summary>
        /// 圆形风管尺寸步长
        /// </summary>
        public double RoundDuctStepSize
        {
            get { return _roundDuctStepSize; }
            // Changing one step revalidates all five, so errors on the other fields are refreshed
            // together with this one.
            set { SetPropertyAndValidateAllProperties(ref _roundDuctStepSize, value); }
        }

        /// <summary>
        /// 矩形风管尺寸步长
        /// </summary>
        public double RectDuctStepSize
        {
            get { return _rectDuctStepSize; }
            set { SetPropertyAndValidateAllProperties(ref _rectDuctStepSize, value); }
        }

        /// <summary>
        /// 桥架尺寸步长
        /// </summary>
        public double CableTrayStepSize
        {
            get { return _cableTrayStepSize; }
            set { SetPropertyAndValidateAllProperties(ref _cableTrayStepSize, value); }
        }
        
        /// <summary>
        /// 管道尺寸步长
        /// </summary>
        public double PipeStepSize
        {
            get { return _pipeStepSize; }
            set { SetPropertyAndValidateAllProperties(ref _pipeStepSize, value); }
        }

        /// <summary>
        /// 线管尺寸步长
        /// </summary>
        public double ConduitStepSize
        {
            get { return _conduitStepSize; }
            set { SetPropertyAndValidateAllProperties(ref _conduitStepSize, value); }
        }
        /// <summary>
        /// 管道查找表
        /// </summary>
        public IList<double> PipeLookupTable
        {
            get
            {
                // A missing table yields null rather than an empty list, so a bound list simply
                // shows nothing.
                var cur = LookupTableManager.GetTable(LookupTableType.Pipe);
                if (cur == null)
                    return null;
                // Only the first value of each row is kept; for example, a row holding 25 then 32
                // contributes 25. The list is rebuilt from LookupTableManager on every get, which
                // is why raising PropertyChanged is enough to refresh it.
                return cur.Data.Select(v => v.First()).ToList();
            }
        }
        /// <summary>
        /// 线管查找表
        /// </summary>
        public IList<double> ConduitLookupTable
        {
            get
            {
                var cur = LookupTableManager.GetTable(LookupTableType.Conduit);
                if (cur == null) 
                    return null;
                return cur.Data.Select(v => v.First()).ToList();
            }
        }
        /// <summary>
        /// 操作是否成功
        /// </summary>
        public bool? DialogResult
        {
            get { return _dialogResult; }
            // The setter is private, and only OkMethod assigns it, always with true after a
            // successful save.
            private set { Set("DialogResult", ref _dialogResult, value); }
        }

        /// <summary>
        /// 确认选择结果的命令
        /// </summary>
        public ICommand OkCommand
        {
            get { return _okCommand; }
        }

        /// <summary>
        /// 确认选择结果方法
        /// </summary>
        private void OkMethod()
        {
            // Validation runs again here so HasErrors is current; on any error nothing is written
            // and DialogResult keeps its previous value.
            ValidateAllProperties();
            if (HasErrors)
                return;
            SizeStepConfig.SetStepSize(OpeningSpecies.RoundDuct, RoundDuctStepSize, DisplayUnitType.DUT_MILLIMETERS);
            SizeStepConfig.SetStepSize(OpeningSpecies.RectDuct, RectDuctStepSize, DisplayUnitType.DUT_MILLIMETERS);
            SizeStepConfig.SetStepSize(OpeningSpecies.CableTray, CableTrayStepSize, DisplayUnitType.DUT_MILLIMETERS);
            SizeStepConfig.SetStepSize(OpeningSpecies.Pipe, PipeStepSize, DisplayUnitType.DUT_MILLIMETERS);
            SizeStepConfig.SetStepSize(OpeningSpecies.Conduit, ConduitStepSize, DisplayUnitType.DUT_MILLIMETERS);
            // Save runs only after all five SetStepSize calls, so the five steps are persisted
            // together.
            SizeStepConfig.Save();
            DialogResult = true;
        }

        /// <summary>
        /// 尺寸步长选择改变事件
        /// </summary>
        public ICommand SelectionChangedCmd
        {
            get { return _selectionChangedCmd; }
        }

        /// <summary>
        /// 尺寸步长选择改变方法
        /// </summary>
        private void SelectionChanged()
        {
            // A selection change only refreshes validation errors; no configuration is written
            // until OK.
            ValidateAllProperties();
        }
        /// <summary>
        /// 导入管道查找表命令
        /// </summary>
        public ICommand ImportPipeTableCmd
        {
            get { return _importPipeTableCmd; }
        }
        /// <summary>
        /// 导入管道查找表方法
        /// </summary>
        private void ImportPipeTableMethod()
        {
            // CheckFileExists makes the dialog accept only an existing file as the import source.
            var ofDlg = new OpenFileDialogSettings()
            {
                CheckFileExists = true,
                Filter = "查找表文件 (*.csv)|*.csv",
                DefaultExt = ".csv",
                InitialDirectory = FileUtils.GetUserDesktopDir(),
            };
            // The owning window is marked as showing a child dialog before the file dialog opens;
            // this method never clears the flag.
            DimentionConfigWindow.IsShowingChild = true;
            var dlgResult = UiUtil.ShowOpenFileDialog(ofDlg);
            // The result is a nullable bool, so a cancelled dialog (false) and a null result both
            // leave the table untouched.
            if (dlgResult == true)
            {
                string importFile = ofDlg.FileName;
                string existFile = AppPathUtils.GetPipeLookupTableFile();
                // With overwrite set to true, the chosen CSV replaces the application's pipe table
                // file wholesale; exceptions thrown by File.Copy are not caught here.
                System.IO.File.Copy(importFile, existFile, true);
                // Makes bound views query PipeLookupTable again, which reloads it through
                // LookupTableManager.
                RaisePropertyChanged("PipeLookupTable");
            }
        }
        /// <summary>
        /// 导出管道查找表命令
        /// </summary>
        public ICommand ExportPipeTableCmd
        {
            get { return _exportPipeTableCmd; }
        }
        /// <summary>
        /// 导出管道查找表方法
        /// </summary>
        private void ExportPipeTableMethod()
        {
            // CheckFileExists is false so the user can name a new file, and OverwritePrompt asks
            // before an existing file is replaced.
            var dlg = new SaveFileDialogSettings()
            {
                Title = "选择导出文件路径",
                FileName = "管道查找表.csv",
                InitialDirectory = FileUtils.GetUserDesktopDir(),
                Filter = "查找表文件 (*.csv)|*.csv",
                CheckFileExists = false,
                OverwritePrompt = true,
            };
            DimentionConfigWindow.IsShowingChild = true;
            var dlgResult = UiUtil.ShowSaveFileDialog(dlg);
            if (dlgResult == true)
            {
                string exportFile = dlg.FileName;
                string existFile = AppPathUtils.GetPipeLookupTableFile();
                // The copy direction is the reverse of import: the application's pipe table file
                // is written to the path the user chose.
                System.IO.File.Copy(existFile, exportFile, true);
                RaisePropertyChanged("PipeLookupTable");
            }
        }

        /// <summary>
        /// 导入线管查找表命令
        /// </summary>
        public ICommand ImportConduitTableCmd
        {
            get { return _importConduitTableCmd; }
        }
        /// <summary>
        /// 导入线管查找表方法
        /// </summary>
        private void ImportConduitTableMethod()
        {
            // Same flow as the pipe import, except the selected file replaces the conduit table
            // file.
            var ofDlg = new OpenFileDialogSettings()
            {
                CheckFileExists = true,
                Filter = "查找表文件 (*.csv)|*.csv",
                DefaultExt = ".csv",
                InitialDirectory = FileUtils.GetUserDesktopDir(),
            };
            DimentionConfigWindow.IsShowingChild = true;
            var dlgResult = UiUtil.ShowOpenFileDialog(ofDlg);
            if (dlgResult == true)
            {
                string importFile = ofDlg.FileName;
                string existFile = AppPathUtils.GetConduitLookupTableFile();
                System.IO.File.Copy(importFile, existFile, true);
                RaisePropertyChanged("ConduitLookupTable");
            }
        }
        /// <summary>
        /// 导出线管查找表命令
        /// </summary>
        public ICommand ExportConduitTableCmd
        {
            get { return _exportConduitTableCmd; }
        }
        /// <summary>
        /// 导出线管查找表方法
        /// </summary>
        private void ExportConduitTableMethod()
        {
            // Same flow as the pipe export, except the conduit table file is the copy source.
            var dlg = new SaveFileDialogSettings()
            {
                Title = "选择导出文件路径",
                FileName = "线管查找表.csv",
                InitialDirectory = FileUtils.GetUserDesktopDir(),
                Filter = "查找表文件 (*.csv)|*.csv",
                CheckFileExists = false,
                OverwritePrompt = true,
            };
            DimentionConfigWindow.IsShowingChild = true;
            var dlgResult = UiUtil.ShowSaveFileDialog(dlg);
            if (dlgResult == true)
            {
                string exportFile = dlg.FileName;
                string existFile = AppPathUtils.GetConduitLookupTableFile();
                System.IO.File.Copy(existFile, exportFile, true);
                RaisePropertyChanged("PipeLookupTable");
            }
        }
        #region 实现INotifyDataErrorInfo接口

        public bool HasErrors
        {
            // Error state is taken from the validator, not the base class, so it reflects the last
            // Validate call.
            get { return _validator.HasErrors; }
        }

        /// <summary>
        /// 获取所属属性的验证错误
        /// </summary>
        /// <param name="propertyName">属性名称，如果为空则返回不属于任何属性的全局的错误</param>
        public IEnumerable GetErrors(string propertyName)
        {
            // Per the parameter note above, a null or empty name returns errors that belong to no
            // single property.
            return _validator.GetErrors(propertyName);
        }

        public override void ValidateAllProperties()
        {
            // Redirects the base class's validate-all call to the validator, which checks the
            // whole view model in one pass.
            _validator.Validate(this);
        }

        /// <summary>
        /// Explicit interface implementation that forwards subscriptions to the ErrorsChanged event
        /// used by OnErrorsChanged, so views listening through INotifyDataErrorInfo receive the
        /// validator's notifications.
        /// </summary>
        event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
        {
            add { ErrorsChanged += value; }
            remove { ErrorsChanged -= value; }
        }

        private void _validator_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Re-raises the validator's event as this view model's own, keeping the same event
            // arguments.
            OnErrorsChanged(e);
        }

        #endregion
    }
}
