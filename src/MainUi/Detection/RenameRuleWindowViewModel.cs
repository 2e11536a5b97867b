/*
 * The view model for the rename dialog holds the rule being renamed and the name the user typed.
 * Ok validates that name against the current name and the rules model, then reports the outcome
 * through DialogResult. It never changes the rule itself; the caller applies the rename when the
 * result is true.
 */
using Detection;
using GalaSoft.MvvmLight;
using MvvmDialogs;
using System;
using System.Windows.Input;
using UiCommon;

namespace MainUi.Detection
{
    public class RenameRuleWindowViewModel : ViewModelBase, IModalDialogViewModel
    {
        public IRule Rule { get; set; }
        public string NewName { get; set; }
        private RulesModel _rulesModel;
        private RulesModel _RuleManager
        {
            get => _rulesModel;
            set => _rulesModel = value;
        }
        public RenameRuleWindowViewModel(RulesModel rulesModel, IRule rule)
        {
            _RuleManager = rulesModel;
            Rule = rule;
            _OkCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(Ok);
        }

        private bool? _dialogResult;
        public bool? DialogResult
        {
            get => this._dialogResult;
            private set => Set(ref _dialogResult, value);
        }

        private readonly ICommand _OkCommand;
        public ICommand OkCommand => _OkCommand;

        private void Ok()
        {
            // A null, empty or whitespace-only name leaves DialogResult untouched, so the dialog
            // stays open.
            if (String.IsNullOrWhiteSpace(this.NewName))
            {
                return;
            }
            
            // A case-insensitive match counts as no change and yields false. For example, renaming
            // "Rule1" to "RULE1" is treated as a cancel, so case-only renames are not possible.
            if (String.Equals(Rule.Name, NewName, StringComparison.OrdinalIgnoreCase))
            {
                DialogResult = false;
                return;
            }
            // When the name is already taken, a message is shown and the method returns without a
            // result, so the user can edit the name and try again.
            if (_RuleManager.ExistsName(NewName))
            {
                UiUtil.ShowMessageBox($"规则名称 {NewName} 已存在。");
                return;
            }
            DialogResult = true;
        }
    }
}
