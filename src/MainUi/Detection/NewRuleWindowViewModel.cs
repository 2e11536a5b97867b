/*
 * View model for the new-rule dialog. It implements the MvvmDialogs modal contract, and RuleName
 * and RuleType are plain properties that the view binds to. OkCommand sets DialogResult to true
 * only when the name contains non-whitespace text, and it raises a change notification through
 * MvvmLight's Set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmDialogs;

namespace MainUi.Detection
{
    public sealed class NewRuleWindowViewModel : ViewModelBase, IModalDialogViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the rule name as the view entered it; any trimming is left to the caller.
        /// </summary>
        private string _ruleName;
        private DetectType _ruleType;
        private bool? _dialogResult;
        private readonly ICommand _okCommand;

        public NewRuleWindowViewModel()
        {
            _okCommand = new RelayCommand(DoOk);
        }

        #region Property

        /// <summary>
        /// The setter raises no change notification, so the view will not pick up values assigned
        /// here from code after binding.
        /// </summary>
        public string RuleName
        {
            get { return _ruleName; }
            set { _ruleName = value; }
        }

        public DetectType RuleType
        {
            get { return _ruleType; }
            set { _ruleType = value; }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            // The setter is private, so only DoOk sets DialogResult.
            private set { Set(ref _dialogResult, value); }
        }

        #region Commands

        public ICommand OkCommand
        {
            get { return _okCommand; }
        }

        #endregion

        #endregion

        private void DoOk()
        {
            // An empty or whitespace-only name leaves DialogResult unchanged, so the dialog stays
            // open.
            if (string.IsNullOrWhiteSpace(RuleName)) return;
            DialogResult = true;
        }
    }
}
