/*
 * View model for the project filter dialog. StartCmd reloads every rule filter from
 * RuleFilterManager and marks each one by whether it exists in the current document. The window's
 * collection view calls Filter for each item. HideUnchecked changes the result of Filter and
 * broadcasts a refresh message, which the window handles by re-filtering. OkCommand sets
 * DialogResult to true. Cleanup removes this instance's messenger registrations.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Collections;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmDialogs;
using RevitCommon;
using static System.Linq.Enumerable;
using static Common.ArgumentHelperExtensions;

namespace MainUi.Detection
{
    public class ApplyProjectFiltersWindowViewModel : ViewModelBase, IModalDialogViewModel
    {
        #region Fields

        private bool hideUnchecked;
        private readonly ObservableCollection<global::Detection.RuleFilter> allFilters;
        private bool? _dialogResult;
        private readonly RelayCommand startCommand;
        private readonly ICommand okCommand;
        #endregion

        #region Constructors

        public ApplyProjectFiltersWindowViewModel()
        {
            allFilters = new ObservableCollection<global::Detection.RuleFilter>();
            startCommand = new RelayCommand(StartCmdExecute);
            okCommand = new RelayCommand(OkCmdExecute);
        }

        #endregion

        #region Propeties

        public bool HideUnchecked
        {
            get => hideUnchecked;
            set
            {
                // Set returns false when the value is unchanged, so no refresh message is sent for
                // a no-op assignment.
                if (!Set(ref hideUnchecked, value)) return;
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "RefreshApplyProjectFilterView");
            }
        }

        public ObservableCollection<global::Detection.RuleFilter> AllFilters => allFilters;

        #endregion

        #region Methods

        /// <summary>
        /// Public object overload with the shape of a collection view filter delegate. An item that
        /// is not a RuleFilter casts to null and is hidden.
        /// </summary>
        public bool Filter(object obj)
        {
            return Filter(obj as global::Detection.RuleFilter);
        }

        private bool Filter(global::Detection.RuleFilter ruleFilter)
        {
            if (ruleFilter == null) return false;
            // With HideUnchecked false, every filter shows. With it true, only filters whose
            // IsSelected is true stay visible.
            return HideUnchecked == false || ruleFilter.IsSelected;
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            private set => Set(nameof(DialogResult), ref _dialogResult, value);
        }

        #endregion
        private void LoadFilters()
        {
            // Clearing first means that running StartCmd again replaces the list instead of
            // duplicating it.
            AllFilters.Clear();

            var filters = global::Detection.RuleFilterManager.GetAllRuleFilters();
            foreach (var filter in filters)
            {
                UpdateFilterStatus(filter);
            }
            
            // Filters are added only after their Exists flags are set, so the view sorts on final
            // values.
            AllFilters.AddRange(filters);
        }

        public RelayCommand StartCmd => startCommand;

        private void StartCmdExecute()
        {
            LoadFilters();
        }

        private void UpdateFilterStatus(global::Detection.RuleFilter ruleFilter)
        {
            ruleFilter.AssertNotNull(nameof(ruleFilter));
            // Exists is decided by looking up the filter's name in the active document held by
            // Workspace.Doc.
            ruleFilter.Exists = global::Detection.RuleFilterManager.ExistsInProject(ruleFilter.Name, Workspace.Doc);
        }

        #region Commands

        public ICommand OkCommand => okCommand;

        private void OkCmdExecute()
        {
            DialogResult = true;
        }
        #endregion

        /// <summary>
        /// Unregisters this object from all messenger messages before base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
            base.Cleanup();
        }
    }
}
