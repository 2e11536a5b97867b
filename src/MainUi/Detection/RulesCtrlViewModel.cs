/*
 * Backs a rule-editing window. It shows rules from a cloned RulesModel, and the create, copy,
 * delete, rename and edit actions change that clone while recording what changed in four pending
 * lists. Apply hands those lists to RuleManager in a fixed order and then empties them; Ok applies
 * and closes, while Cancel closes and discards. Setting CurrentRule refreshes the child
 * RuleCtrlViewModel and broadcasts a "RuleChanged" message. Model must already be set, for example
 * by ResetModel, before NewRule or CopyRule run, since they use it without a null check.
 */
using Common;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainUi.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MvvmDialogs;

namespace MainUi.Detection
{
    public class RulesCtrlViewModel : ViewModelBase
    {
        public RelayCommand<IRule> RenameRuleCmd { get; }
        /// <summary>
        /// The argument is ignored and CurrentRule is renamed instead. Only a dialog result of
        /// exactly true proceeds, so false or null cancels. A rule still waiting in _addRules is
        /// not queued, because the object held there already carries the new name. Any other rule
        /// has its id queued for renaming and, through SetModifiedFlag, for modification as well.
        /// </summary>
        private void RenameRule(IRule rule)
        {
            if (CurrentRule == null)
                return;

            var viewModel = new RenameRuleWindowViewModel(Model, CurrentRule);
            viewModel.NewName = CurrentRule.Name;
            var renameResult = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, viewModel);
            if (renameResult != true)
                return;

            var newName = viewModel.NewName;
            newName.AssertNotNullOrEmpty("newName");

            CurrentRule.Name = newName;

            if (_addRules.Any(a => a.UniqueId == CurrentRule.UniqueId))
                return;

            _renameRules.Add(CurrentRule.UniqueId);
            SetModifiedFlag();
        }

        /// <summary>
        /// Changes made since the last Apply: new or copied rule objects, then the ids deleted,
        /// edited and renamed. A rule id is kept out of _modifiedRules while its rule sits in
        /// _addRules.
        /// </summary>
        private readonly List<IRule> _addRules;
        private readonly List<Guid> _deleteRules;
        private readonly List<Guid> _modifiedRules;
        private readonly List<Guid> _renameRules;

        /// <summary>
        /// Queues CurrentRule's id at most once. Rules waiting in _addRules are skipped because
        /// they are handed over whole when they are added.
        /// </summary>
        public void SetModifiedFlag()
        {
            if (CurrentRule == null)
                return;

            var id = CurrentRule.UniqueId;

            if (_modifiedRules.Any(a => a == id))
                return;

            if (_addRules.Any(a => a.UniqueId == id))
                return;

            _modifiedRules.Add(id);
        }

        /// <summary>
        /// Empties only the pending lists and leaves Model untouched. Once all four lists are
        /// empty, ApplyCmd's can-execute turns false.
        /// </summary>
        public void ClearOperateList()
        {
            _addRules.Clear();
            _deleteRules.Clear();
            _modifiedRules.Clear();
            _renameRules.Clear();
        }

        /// <summary>
        /// Assigns the field rather than CurrentRule, so no records refresh, no "RuleChanged"
        /// message and no InitFromRule happens. Setting Model to null makes AllRules null.
        /// </summary>
        public void Clear()
        {
            ClearOperateList();
            _currentRule = null;
            Model = null;
            RuleCtrlViewModel?.Clear();
        }

        /// <summary>
        /// Discards pending changes, reloads the rules and edits a clone, so RuleManager.RulesModel
        /// is only changed through Apply.
        /// </summary>
        public void ResetModel()
        {
            Clear();

            RuleManager.LoadRules(false);
            Model = RuleManager.RulesModel.Clone();
        }

        public RulesCtrlViewModel()
        {
            _addRules = new List<IRule>();
            _deleteRules = new List<Guid>();
            _modifiedRules = new List<Guid>();
            _renameRules = new List<Guid>();

            StartCmd = new RelayCommand(Start);

            NewRuleCmd = new RelayCommand(NewRule);
            // Copy, delete and rename are disabled while no rule is passed as the command
            // parameter.
            CopyRuleCmd = new RelayCommand<IRule>(CopyRule, rule => rule != null);
            DeleteRuleCmd = new RelayCommand<IRule>(RemoveRule, rule => rule != null);
            RenameRuleCmd = new RelayCommand<IRule>(RenameRule, rule => rule != null);

            // Apply is enabled while any of the four pending lists holds an entry.
            ApplyCmd = new RelayCommand(Apply 
                , () => !_addRules.IsEmpty() || !_deleteRules.IsEmpty() || !_modifiedRules.IsEmpty() || !_renameRules.IsEmpty());

            OkCmd = new RelayCommand(() =>
             {
                 Apply();
                 CloseWindow(true);
             });

            CancelCmd = new RelayCommand(() => CloseWindow(false));
            DimentionConfigCmd = new RelayCommand(DimentionConfig);
            FilterManagerCmd = new RelayCommand(FilterManager);

            _ruleCtrlViewModel = new RuleCtrlViewModel(this);
        }

        private RulesModel _model = null;
        public RulesModel Model
        {
            get { return _model; }
            set
            {
                Set(ref _model, value);
                // AllRules is derived from Model, so the list binding is notified whenever Model
                // changes.
                RaisePropertyChanged(() => AllRules);
            }
        }

        private readonly RuleCtrlViewModel _ruleCtrlViewModel;
        public RuleCtrlViewModel RuleCtrlViewModel => _ruleCtrlViewModel;

        public IList<IRule> AllRules => Model?.AllRules;

        /// <summary>
        /// 当前规则
        /// </summary>
        private IRule _currentRule = null;
        public IRule CurrentRule
        {
            get { return _currentRule; }
            set
            {
                // Set returns false when the value is unchanged, which skips the refresh, the
                // message and the re-initialisation.
                if (!Set(ref _currentRule, value))
                    return;

                RuleCtrlViewModel.RefreshRecords();

                Messenger.Default.Send(new NotificationMessage<IRule>(this, _currentRule, "RuleChanged"));

                _ruleCtrlViewModel.InitFromRule(_currentRule);
            }
        }

        /// <summary>
        /// 指定显示规则窗口时需要初始化的规则名
        /// </summary>
        public string DefaultRuleName { get; set; } = null;

        public RelayCommand StartCmd { get; }
        private void Start()
        {
            RuleFilterManager.Load();

            if (AllRules == null)
                return;

            // DefaultRuleName is used once and then reset, so the next Start selects the first
            // rule. An empty list yields a null CurrentRule.
            if (DefaultRuleName.IsNullOrEmpty())
                CurrentRule = AllRules.FirstOrDefault();
            else
            {
                CurrentRule = Model.GetRule(DefaultRuleName);
                DefaultRuleName = null;
            }
        }

        public RelayCommand NewRuleCmd { get; }
        /// <summary>
        /// 新建规则
        /// </summary>
        public void NewRule()
        {
            var viewModel = new NewRuleWindowViewModel();
            // The user can edit the proposed name in the dialog, so it is checked again for
            // existence after the dialog closes.
            viewModel.RuleName = Model.GetUniqueRuleName("新建规则", true);
            var newResult = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, viewModel);
            if (newResult != true)
                return;

            if (Model.ExistsName(viewModel.RuleName))
            {
                var result = Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, $"规则 {viewModel.RuleName} 已经存在，无法创建。", "创建规则", MessageBoxButton.OK);
                return;
            }

            var rule = RuleManager.CreateRule(viewModel.RuleType, viewModel.RuleName);
            Model.AddRule(rule);

            _addRules.Add(rule);

            RaisePropertyChanged(() => AllRules);

            CurrentRule = rule;
        }

        public RelayCommand<IRule> CopyRuleCmd { get; }
        /// <summary>
        /// The copy is queued as an addition but is not selected. It is not given a new UniqueId
        /// here.
        /// </summary>
        private void CopyRule(IRule nowRule)
        {
            if (nowRule == null)
                return;

            var copyRule = nowRule.Clone(false);
            if (copyRule == null)
                throw new InvalidOperationException("复制规则出错。");

            //无重复名
            {
                string copyRuleName = string.Empty;
                int index = 1;
                // Suffixes are tried from 1 upward. For rule "A" when "A-副本(1)" exists, index 1 is
                // rejected and the result is "A-副本(2)".
                do
                {
                    string append = string.Format("-副本({0})", index++);
                    copyRuleName = nowRule.Name + append;
                }
                while (Model.ExistsName(copyRuleName));

                copyRule.Name = copyRuleName;
            }

            Model.AddRule(copyRule);

            _addRules.Add(copyRule);

            RaisePropertyChanged(() => AllRules);
        }
        
        /// <summary>
        /// 删除指定的规则
        /// </summary>
        public RelayCommand<IRule> DeleteRuleCmd { get; }
        /// <summary>
        /// Nothing changes unless the user answers Yes.
        /// </summary>
        public void RemoveRule(IRule rule)
        {
            if (rule == null)
                return;

            var result = Singleton<ViewModelLocator>.Instance.DialogService.ShowMessageBox(this, $"确定要删除规则 {rule.Name} 吗？", "删除规则", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            Model.DeleteRule(rule);

            // A rule added in this session is simply forgotten. An already stored rule drops any
            // pending edit and is queued for deletion instead.
            if (_addRules.Any(a => a.UniqueId == rule.UniqueId))
                _addRules.RemoveAll(a => a.UniqueId == rule.UniqueId);
            else
            {
                _modifiedRules.Remove(rule.UniqueId);
                _deleteRules.Add(rule.UniqueId);
            }

            RaisePropertyChanged(() => AllRules);

            // Selects the first remaining rule, or null when none remain.
            CurrentRule = AllRules.FirstOrDefault();
        }

        public RelayCommand ApplyCmd { get; }
        private void Apply()
        {
            //刷新规则
            //当前规则的记录状态未刷新时操作记录时，记录状态机并没有更新到新的规则，导致应用规则时产生奇怪的结果
            RuleCtrlViewModel.RefreshRecords();

            //增加规则
            RuleManager.AddRulesAndFiles(_addRules);
            //删除规则
            RuleManager.DeleteRulesAndFiles(_deleteRules);
            //修改规则
            var rules = Model.GetRules(_modifiedRules);
            // Edited rules are looked up in Model by id. Rules that were deleted are no longer in
            // _modifiedRules, because RemoveRule removed them.
            RuleManager.ApplyModifiedRules(rules);
            //重命名规则
            RuleManager.RenameRules(_renameRules);
            //保存规则
            RuleManager.SaveModifiedRules(_modifiedRules);

            // Subscribers are told only when the set of rules or their names changed. Edits alone
            // send no message.
            if (!_addRules.IsEmpty() || !_deleteRules.IsEmpty() || !_renameRules.IsEmpty())
                Messenger.Default.Send("RulesChanged");

            // The lists are emptied only after every RuleManager call has returned. An exception
            // leaves them intact.
            ClearOperateList();
        }

        public RelayCommand OkCmd { get; }

        public RelayCommand CancelCmd { get; }

        /// <summary>
        /// 尺寸配置
        /// </summary>
        public RelayCommand DimentionConfigCmd { get; }
        private void DimentionConfig()
        {
            var viewModel = new DimentionConfigWindowViewModel();
            // The dialog result is ignored.
            Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, viewModel);
        }
        public RelayCommand FilterManagerCmd { get; }
        private void FilterManager()
        {
            var viewModel = new FilterManagerWindowViewModel();
            var dlgResult = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, viewModel);
            // The reset is triggered by the filter view model's own modified state, whatever the
            // dialog returned.
            if (viewModel.IsModified())
            {
                Messenger.Default.Send<object>(null, "ResetMarkRecords");
            }
        }

        /// <summary>
        /// Clear runs after the close message, which empties Model and the pending lists. Cancel
        /// therefore drops unapplied changes, and Ok keeps them only because it applies first.
        /// </summary>
        public void CloseWindow(bool dialogResult)
        {
            Messenger.Default.Send(dialogResult, "CloseRuleManagerWindow");
            Clear();
        }

        public override void Cleanup()
        {
            // Removes every Messenger registration that targets this instance before the base
            // cleanup runs.
            Messenger.Default.Unregister(this);
            base.Cleanup();
        }
    }
}
