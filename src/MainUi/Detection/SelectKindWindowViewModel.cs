/*
 * Backs a modal dialog in which the user moves rule kinds between an available list and a selected
 * list, then writes the choice back into a shared KindData. StartCmd must run before the other
 * commands: it fills both lists from KindData and the category and filter managers, and it records
 * the starting selection that OK compares against. Each move rebuilds the two pinyin keyword
 * matchers that the filter predicates search, and sends reset messages under fixed tokens. OK
 * stores a single kind directly or several as a KindGroup, and leaves the dialog open when nothing
 * is selected.
 */
using Common;
using Common.Collections;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MainUi.ViewModel;
using MvvmDialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ToolGood.Words;

namespace MainUi.Detection
{
    public class SelectKindWindowViewModel : ViewModelBase, IModalDialogViewModel
    {
        public KindData KindData { get; }
        /// <summary>
        /// The second argument of each RelayCommand is keepTargetAlive, passed as false for every
        /// command.
        /// </summary>
        public SelectKindWindowViewModel(KindData kindData)
        {
            KindData = kindData;
            OkCommand = new RelayCommand(ok, false);
            StartCmd = new RelayCommand(start, false);
            AddKindsCmd = new RelayCommand(add, false);
            RemoveKindsCmd = new RelayCommand(remove, false);
            RemoveAllKindsCmd = new RelayCommand(clear, false);
            FilterManagerCmd = new RelayCommand(showFilter, false);
        }
        private readonly PinYinSearch allKindsMatch = new PinYinSearch();//所有种类匹配器
        private readonly PinYinSearch currentKindsMatch = new PinYinSearch();//已选种类匹配器
        /// <summary>
        /// Snapshot of the kinds that were selected when start ran; ok compares against it as a
        /// set, so reordering the same kinds counts as no change.
        /// </summary>
        private readonly ISet<IKind> kind_hashset = new HashSet<IKind>();//初始已选种类
        public ObservableCollection<IKind> AllKinds { get; } = new ObservableCollection<IKind>();
        private IList allKindsSelected;
        public IList AllKindsSelected { get { return allKindsSelected; } set { Set(ref allKindsSelected, value); } }
        public ObservableCollection<IKind> CurrentKinds { get; } = new ObservableCollection<IKind>();
        private IList currentKindsSelected;
        public IList CurrentKindsSelected { get { return currentKindsSelected; } set { Set(ref currentKindsSelected, value); } }


        /// <summary>
        /// Returns empty when KindData is null or its rank is neither Primary nor Secondary.
        /// </summary>
        public string Title
        {
            get
            {
                if (KindData == null) { return string.Empty; }
                string title = string.Empty;
                switch (KindData.KindRank)
                {
                    case KindRank.Primary:
                        title = "选择主体";
                        break;
                    case KindRank.Secondary:
                        title = "选择对象";
                        break;
                }
                return title;
            }
        }

        #region 过滤所有规则种类
        private string allKindsFilterString;
        public string AllKindsFilterString
        {
            get { return allKindsFilterString; }
            set { Set(ref allKindsFilterString, value); }
        }
        public bool AllKindsFilter(object obj) { return all(obj as IKind); }
        /// <summary>
        /// A kind passes when the filter text is empty, when the matcher built from the available
        /// names returns this kind's name (case ignored), or when the name contains the filter
        /// text. The matcher is searched again for every item tested.
        /// </summary>
        private bool all(IKind a)
        {
            if (AllKindsFilterString.IsNullOrEmpty()) { return true; }
            string name = a.Name;
            var matchtexts = allKindsMatch.SearchTexts(AllKindsFilterString, false);
            if (matchtexts.Contains(name, StringComparer.OrdinalIgnoreCase)) { return true; }
            if (name.Contains(AllKindsFilterString, true)) { return true; }
            return false;
        }
        #endregion

        #region 过滤当前规则种类
        private string currentKindsFilterString;
        public string CurrentKindsFilterString
        {
            get { return currentKindsFilterString; }
            set { Set(ref currentKindsFilterString, value); }
        }
        public bool CurrentKindsFilter(object obj) { return current(obj as IKind); }
        /// <summary>
        /// Same three-step rule as the available-list filter, but it uses the matcher built from
        /// the selected names.
        /// </summary>
        private bool current(IKind a)
        {
            if (CurrentKindsFilterString.IsNullOrEmpty()) { return true; }
            string name = a.Name;
            var matchtexts = currentKindsMatch.SearchTexts(CurrentKindsFilterString, false);
            if (matchtexts.Contains(name, StringComparer.OrdinalIgnoreCase)) { return true; }
            if (name.Contains(CurrentKindsFilterString, true)) { return true; }
            return false;
        }
        #endregion

        /// <summary>
        /// The candidates are the category kinds followed by the filter kinds for the given type
        /// and rank. The filter manager is loaded on every call, before it is queried.
        /// </summary>
        private IList<IKind> filterKinds(DetectType dtype, KindRank krank)
        {
            var kinds = new List<IKind>();
            var cates = RuleCategoryManager.GetRuleKinds(dtype, krank);
            kinds.AddRange(cates);
            RuleFilterManager.Load();
            var filters = RuleFilterManager.GetRuleKinds(dtype, krank);
            kinds.AddRange(filters);
            return kinds;
        }
        /// <summary>
        /// A single CategoryKind or FilterKind gives a one-item list and a KindGroup is flattened
        /// into its members. A null KindData or any other kind gives an empty list.
        /// </summary>
        private IList<IKind> getSelKinds()
        {
            var kinds = new List<IKind>();
            if (KindData != null)
            {
                var kind = KindData.Kind;
                if (kind is CategoryKind || kind is FilterKind) { kinds.Add(KindData.Kind); }
                else if (kind is KindGroup kind_group) { kinds.AddRange(kind_group.Kinds); }
            }
            return kinds;
        }
        private void filltAllKinds()
        {
            var AllKinds_StringArray = AllKinds.Select(a => a.Name).ToList();
            AllKinds_StringArray.RemoveAll(a => a.IsNullOrEmpty());
            allKindsMatch.SetKeywords(AllKinds_StringArray);
        }
        private void fillCurrentKinds()
        {
            var CurrentKinds_StringArray = CurrentKinds.Select(a => a.Name).ToList();
            CurrentKinds_StringArray.RemoveAll(a => a.IsNullOrEmpty());
            currentKindsMatch.SetKeywords(CurrentKinds_StringArray);
        }
        #region +0 + 确定初始化综合种类列表
        public RelayCommand StartCmd { get; }
        private void start()
        {
            // All three collections are cleared first, so running start again rebuilds the lists
            // rather than appending duplicates.
            AllKinds.Clear();
            CurrentKinds.Clear();
            kind_hashset.Clear();

            var selkinds = getSelKinds();//已选规则种类
            CurrentKinds.AddRange(selkinds);
            kind_hashset.AddRange(selkinds);

            var filkinds = filterKinds(KindData.RuleType, KindData.KindRank);//所有用于备选的规则种类
            // Kinds already selected are taken out of the candidates, so that each kind appears in
            // only one list.
            filkinds.RemoveRange(CurrentKinds);
            AllKinds.AddRange(filkinds);

            // The matchers are rebuilt only after both lists hold their final contents, because
            // they index the names currently shown.
            filltAllKinds();
            fillCurrentKinds();
        }
        #endregion

        #region +1 + 添加按钮
        public RelayCommand AddKindsCmd { get; }
        private void add()
        {
            // With no selection there is nothing to move, so no rebuild or message is sent.
            if (AllKindsSelected.IsEmpty()) { return; }
            foreach (var item in AllKindsSelected.Cast<IKind>())
            {
                CurrentKinds.Add(item);
                AllKinds.Remove(item);
            }
            // Both name sets changed, so both matchers must be rebuilt or the filters would search
            // stale names.
            filltAllKinds();
            fillCurrentKinds();
            // The payload is null and only the token tells the receivers apart.
            Messenger.Default.Send<object>(null, "ResetAllKindsFilter");
            Messenger.Default.Send<object>(null, "ResetCurrentKindsFilter");
        }
        #endregion
        #region +2 - 删除按钮
        public RelayCommand RemoveKindsCmd { get; }
        private void remove()
        {
            if (CurrentKindsSelected.IsEmpty()) { return; }
            foreach (var item in CurrentKindsSelected.Cast<IKind>())
            {
                AllKinds.Add(item);
                CurrentKinds.Remove(item);
            }
            filltAllKinds();
            fillCurrentKinds();
            Messenger.Default.Send<object>(null, "ResetAllKindsFilter");
            Messenger.Default.Send<object>(null, "ResetCurrentKindsFilter");
        }
        #endregion
        #region +3  清空按钮
        public RelayCommand RemoveAllKindsCmd { get; }
        private void clear()
        {
            // Works on a copy, because removing items from CurrentKinds while enumerating it
            // directly would throw.
            List<IKind> kinds = new List<IKind>(CurrentKinds);
            foreach (var item in kinds)
            {
                AllKinds.Add(item);
                CurrentKinds.Remove(item);
            }

            filltAllKinds();
            fillCurrentKinds();
            // Only the available-list reset is sent.
            Messenger.Default.Send<object>(null, "ResetAllKindsFilter");
        }
        #endregion

        #region +4  过滤管理按钮

        public RelayCommand FilterManagerCmd { get; }
        private void showFilter()
        {
            var fm = new FilterManagerWindowViewModel();
            // The dialog's return value is ignored; the manager's own change tracking decides what
            // happens next.
            var result = Singleton<ViewModelLocator>.Instance.DialogService.ShowDialog(this, fm);
            if (!fm.IsModified()) { return; }

            //如果过滤器有改变，则更新当前对象和规则种类列表
            if (!fm.Removed.IsEmpty())
            {
                // A deleted filter is dropped from both lists, matching on filter-type kinds with
                // the same name under ordinal comparison, so it can be neither offered nor kept
                // selected.
                CurrentKinds.RemoveAll(a => a.KindType == KindType.Filter && fm.Removed.Any(b => b.Name.OrdinalEquals(a.Name, false)));
                AllKinds.RemoveAll(a => a.KindType == KindType.Filter && fm.Removed.Any(b => b.Name.OrdinalEquals(a.Name, false)));
            }
            if (!fm.Added.IsEmpty())
            {
                // New filters go into the available list only, each wrapped as a new FilterKind
                // built from its name.
                AllKinds.AddRange(fm.Added.Select(a => new FilterKind(a.Name)));
            }

            filltAllKinds();
            fillCurrentKinds();
        }
        #endregion
        #region +5 确认取消
        /// <summary>
        /// Setting this to true is what asks the dialog service to close the dialog.
        /// </summary>
        private bool? dialogResult;
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set { Set("DialogResult", ref dialogResult, value); }
        }
        public ICommand OkCommand { get; }
        private void ok()
        {
            //如果当前种类未做修改，则直接关闭
            if (kind_hashset.SetEquals(CurrentKinds))
            {
                DialogResult = true;
                return;
            }
            int count = CurrentKinds.Count;
            // Example: three selected kinds become one KindGroup built from CurrentKinds, one kind
            // is stored as it is, and zero kinds return without setting DialogResult, so the
            // dialog stays open.
            if (count > 1)
            {
                KindData.Kind = new KindGroup(CurrentKinds);
            }
            else if (count == 1)
            {
                KindData.Kind = CurrentKinds.First();
            }
            else
            {
                return;
            }
            DialogResult = true;
        }
        #endregion

        /// <summary>
        /// Removes this view model's messenger registrations before the base cleanup runs.
        /// </summary>
        public override void Cleanup() { Messenger.Default.Unregister(this); base.Cleanup(); }
    }
    /// <summary>
    /// Shared in/out object: the dialog reads RuleType, KindRank and Kind when it starts, and ok
    /// replaces Kind when the selection changed.
    /// </summary>
    public class KindData
    {
        public DetectType RuleType { get; set; }
        public KindRank KindRank { get; set; }
        public IKind Kind { get; set; }
    }
}
