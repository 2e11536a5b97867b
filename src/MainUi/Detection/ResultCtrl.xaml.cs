/*
 * Shows detection results in a DataGrid whose columns are rebuilt when a "DetectRuleChanged"
 * message arrives, and whose rows are filtered through the default collection view of the grid's
 * items source. OnLoaded subscribes to three messenger tokens for rule changes, filter dialogs and
 * filter resets, and OnUnloaded drops every subscription held for this control. The mouse handlers
 * hit-test the grid at the pointer: a right-button release sets context menu visibility, and a
 * double-click hands off to the view model to locate the item. The filter state lives on the view
 * model, so the handlers here only refresh the view or swap its predicate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Detection;
using GalaSoft.MvvmLight.Messaging;
using RevitCommon;
using UiCommon;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace MainUi.Detection
{
    /// <summary>
    /// 表示一个检查结果的控件
    /// </summary>
    public partial class ResultCtrl : UserControl
    {
        /// <summary>
        /// 检查结果类型
        /// </summary>
        private DetectType _lastRuleType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ResultCtrl()
        {
            // Stores -1 cast to the enum, so the first rule type received differs from it and
            // triggers a column build, unless a rule type of -1 itself arrives.
            _lastRuleType = (DetectType)(-1);
            InitializeComponent();
            // Unregistering on unload stops the static Messenger.Default from delivering messages
            // to this control after it leaves the tree.
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// 窗口的视图数据对象
        /// </summary>
        private ResultCtrlViewModel ViewModel => DataContext as ResultCtrlViewModel;

        /// <summary>
        /// 原始的绑定数据视图对象，保存一份原始的数据拷贝
        /// 如果需要过滤数据，操作此对象的过滤
        /// </summary>
        /// <returns></returns>
        private ListCollectionView GetCollectection()
        {
            // The default view is shared for one source, so filters and refreshes applied here
            // change what the grid shows; the result is null when there is no items source or the
            // view is not a ListCollectionView, which is why callers test it.
            return CollectionViewSource.GetDefaultView(dgRecords.ItemsSource) as ListCollectionView;
        }

        /// <summary>
        /// 当检查规则发生变化时更新表格的列和可操作菜单项
        /// </summary>
        private void RuleChanged(DetectType ruleType)
        {
            // 判断表格的列是否有必要修改
            if (_lastRuleType == ruleType) return;

            // 改变最后一次的规则类型
            dgRecords.Columns.Clear();
            // Reset to the sentinel before building, so that if the switch throws for an unknown
            // type the next call is not skipped by the equality check above; each setup method
            // records its own type only after all its columns exist.
            _lastRuleType = (DetectType)(-1);

            // Collision and Opening build five columns (image, name, category, family, symbol);
            // Cross and Parallel add a sixth, distance column.
            switch (ruleType)
            {
                case DetectType.Collision:
                    SetupCollisionColumn();
                    break;
                case DetectType.Cross:
                    SetupCrossColumn();
                    break;
                case DetectType.Parallel:
                    SetupCopyColumnt();
                    break;
                case DetectType.Opening:
                    SetupOpeningColumn();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ruleType));
            }
            // Applied after every branch, so all rule types share a 30-unit row height.
            dgRecords.RowHeight = 30;
        }

        /// <summary>
        /// 构建碰撞检查的表格视图
        /// 需要放什么就那什么
        /// </summary>
        private void SetupCollisionColumn()
        {
            AddImageColumn(" ", 20);
            AddNameColumn("", 40);
            AddCategoryColumn("", 50);
            AddFamilyColumn("", 60);
            AddSymbolColumn("", 150);

            // Recorded last, so a later call for the same rule type returns early and keeps these
            // columns.
            _lastRuleType = DetectType.Collision;
        }

        /// <summary>
        /// 构建交叉检查的表格视图
        /// 需要放什么就那什么
        /// </summary>
        private void SetupCrossColumn()
        {
            AddImageColumn(" ", 20);
            AddNameColumn("", 40);
            AddCategoryColumn("", 50);
            AddFamilyColumn("", 60);
            AddSymbolColumn("", 150);
            AddDistanceColumn("", 100);

            _lastRuleType = DetectType.Cross;
        }

        private void SetupCopyColumnt()
        {
            AddImageColumn(" ", 20);
            AddNameColumn("", 40);
            AddCategoryColumn("", 50);
            AddFamilyColumn("", 60);
            AddSymbolColumn("", 150);
            AddDistanceColumn("", 100);

            _lastRuleType = DetectType.Parallel;
        }

        /// <summary>
        /// 构建开洞计算的表格视图
        /// </summary>
        private void SetupOpeningColumn()
        {
            AddImageColumn(" ", 20);
            AddNameColumn("", 40);
            AddCategoryColumn("", 50);
            AddFamilyColumn("", 60);
            AddSymbolColumn("", 150);

            _lastRuleType = DetectType.Opening;
        }


        private void AddIndexColumn(string header, int width = 40)
        {
            // The nameof parts join into the path "Record.Index", which binds through the row
            // item's Record to its Index.
            var column = dgRecords.AddTextColumn(header, width, $"{nameof(IResultItem.Record)}.{nameof(IResultRecord.Index)}");
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }


        private void AddImageColumn(string header, int width = 20)
        {
            // The image column gets no alignment settings, unlike the text columns.
            var column = dgRecords.AddImageColumn(header, width, nameof(IResultItem.LinkImage));
        }

        private void AddNameColumn(string header, int width = 40)
        {
            var column = dgRecords.AddTextColumn(header, width, nameof(IResultItem.Name), false, false);
            column.SetHorizontalAlignment(HorizontalAlignment.Center);
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddCategoryColumn(string header, int width = 50)
        {
            var column = dgRecords.AddTextColumn(header, width, nameof(IResultItem.CategoryName));
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddDistanceColumn(string header, int width = 100)
        {
            // Only the property name from CrossResultItem is used, so the binding resolves against
            // whatever row item is shown; rows without Distance display no value.
            var column = dgRecords.AddLessThanNumberColumn(header, 0, width, nameof(CrossResultItem.Distance));
            column.SetHorizontalAlignment(HorizontalAlignment.Center);
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddFamilyColumn(string header, int width = 60)
        {
            var column = dgRecords.AddTextColumn(header, width, nameof(IResultItem.FamilyName));
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddSymbolColumn(string header, int width = 150)
        {
            var column = dgRecords.AddTextColumn(header, width, nameof(IResultItem.SymbolName));
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddLevelColumn(string header, int width = 60)
        {
            var column = dgRecords.AddTextColumn(header, width, nameof(IResultItem.LevelName));
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        private void AddOffsetColumn(string header, int width = 60)
        {
            var column = dgRecords.AddNumberColumn(header, 0, width, nameof(IResultItem.Offset));
            column.SetHorizontalAlignment(HorizontalAlignment.Center);
            column.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        /// 单元格右击鼠标事件，调整菜单的可用性。右击是不需要选择事件，只是用位置定位行数据
        /// </summary>
        private void DataGridPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Without a view model or a loaded result there is nothing to adjust the menu for.
            if (ViewModel?.DisplayResult.Result == null) return;

            var position = e.GetPosition(dgRecords);
            var pair = dgRecords.GetRowCell(position);

            // True only when the hit test finds both a row and a cell, so a click on blank space,
            // headers or scrollbars stores false under this resource key for any element that
            // reads it.
            this.dgRecords.Resources["notDgRecordsBlank"] = pair.First != null && pair.Second != null;

            var value = ViewModel.DisplayResult.Result.DetectType;
            // Translation and saddle bend are hidden for every rule type; create opening is
            // visible only for opening results.
            mnuTranslation.Visibility = Visibility.Collapsed;
            mnuSaddleBend.Visibility = Visibility.Collapsed;
            mnuCreateOpening.Visibility = value == DetectType.Opening ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 双击鼠标事件
        /// 在Datagrid事件里是包含选择修改的
        /// </summary>
        private void DgSelectionChanged(object sender, MouseButtonEventArgs e)
        {
            // 如果使用右键触发选择事件，等效于点击的那一行
            if (e.RightButton == MouseButtonState.Pressed) return;
            // Returns here when there is no view model or result, as in the right-click handler.
            if (ViewModel?.DisplayResult.Result == null) return;

            // 1. 先判断点击在哪一行
            var currentPoint = e.GetPosition(dgRecords);
            var hitTestResult = dgRecords.GetRowCell(currentPoint);
            var row = hitTestResult.First;
            var cell = hitTestResult.Second;

            // A double-click that does not land on a data cell does nothing.
            if (row == null || cell == null) return;

            // 2. 检查行数据类型，判断类型之后选择行任然可能为空
            if (!(row.DataContext is IResultItem _)) return;

            // No row item is passed, so Locate works from the view model's own state rather than
            // from the hit-tested row.
            ViewModel.Locate(true);
        }

        /// <summary>
        /// 设置DataGrid的过滤CommandParameter=ObjectViewModel
        /// </summary>
        private void ResultFilterCmd(string obj)
        {
            var result = ViewModel?.DisplayResult.Result;
            if (result == null) return;

            var collectView = GetCollectection();
            if (collectView == null) return;

            var context = new ResultFilterWindowViewModel();

            var elems = result.GetAllElements();
            // When the view model has no filter yet, one is built from all result elements with
            // the label "全部"; otherwise a clone is edited, so cancelling the dialog leaves the
            // view model's filter untouched.
            context.LevelFilter = ViewModel.LevelFilter == null
                ? ElemFilterManager.CreateResultLevelFilter(elems, "全部")
                : ViewModel.LevelFilter.Clone() as ResultGroupFilter;

            context.NormalFilter = ViewModel.NormalFilter == null
                ? ElemFilterManager.CreateResultNormalFilter(elems, "全部")
                : ViewModel.NormalFilter.Clone() as ResultGroupFilter;

            var window = new ResultFilterWindow();
            // The dialog is parented to the Revit window before it is shown modally.
            RevitCommon.Workspace.RevitWindow.SetWpfOwner(window);
            window.DataContext = context;
            var result1 = window.ShowDialog();
            // ShowDialog returns a nullable bool; only true commits, while false or null discards
            // the edited copies.
            if (result1 != true) return;

            ViewModel.LevelFilter = context.LevelFilter;
            ViewModel.NormalFilter = context.NormalFilter;
            // Refresh reapplies the view's current predicate to every item, so the grid reflects
            // the committed filters.
            collectView.Refresh();
        }

        /// <summary>
        /// 响应[隐藏宿主]选中
        /// </summary>
        private void BtnHideHostChecked(object sender, RoutedEventArgs e)
        {
            // The hide-host state is read when the predicate runs, not when the button toggles, so
            // the view must be refreshed for it to take effect.
            GetCollectection()?.Refresh();
        }
        /// <summary>
        /// 响应[隐藏宿主]取消选中
        /// </summary>
        private void BtnHideHostUnchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking needs the same refresh so host rows reappear.
            GetCollectection()?.Refresh();
        }

        /// <summary>
        /// 如何翻译Filter算子的
        /// </summary>
        private void SetupFilter()
        {
            var collectView = CollectionViewSource.GetDefaultView(dgRecords.ItemsSource) as ListCollectionView;
            if (collectView == null) return;

            // Rows that are not IResultItem are always shown; when HideHost is true, items of type
            // Host are hidden; otherwise every row is shown. ViewModel is read on each call, so
            // the current DataContext decides.
            collectView.Filter = obj =>
            {
                // 如何过滤是业务逻辑，在此实现特例，默认实现时不能进行隐藏的
                var restItem = obj as IResultItem;
                if (restItem == null)
                    return true;

                // 隐藏宿主
                if (ViewModel.HideHost)
                {
                    return restItem.ItemType != ItemType.Host;
                }

                return true;
            };
        }

        /// <summary>
        ///  过滤的实现方式
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool Filter(IResultItem item)
        {
            return true;
        }

        /// <summary>
        /// 文本改变事件
        /// </summary>
        private void TbFindTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke re-evaluates the predicate for every item in the view.
            GetCollectection()?.Refresh();
        }

        /// <summary>
        /// 相应用户控件加载事件
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each handler receives only messages sent with its own token; all three are keyed to
            // this control as recipient, so a single Unregister(this) removes them together.
            Messenger.Default.Register<DetectType>(this, "DetectRuleChanged", RuleChanged);
            Messenger.Default.Register<string>(this, "ResultFilterCmd", ResultFilterCmd);
            Messenger.Default.Register<string>(this, "ResetFilter", ResetFilter);
        }

        /// <summary>
        /// 切换结果类型后，对DataGrid的数据过滤方法重置
        /// 存在问题：如果切换的结果类型大概，过滤方式没有变
        /// </summary>
        private void ResetFilter(string obj)
        {
            var collectView = GetCollectection();
            if (collectView == null) return;

            // Setting Filter on a collection view reapplies it at once, so no separate Refresh is
            // needed after replacing the predicate with the view model's.
            collectView.Filter = ViewModel.Filter;
        }


        #region 过滤对象
        void TbFindPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var tbFind = sender as TextBox;
            if (tbFind == null) return;

            if (e.Key != Key.Return) return;

            // Pushes the typed text to the bound source immediately on Enter, whatever the
            // binding's update trigger is, so the search sees the latest text.
            var bindingExpression = BindingOperations.GetBindingExpression(tbFind, TextBox.TextProperty);
            bindingExpression?.UpdateSource();

            // if no text has been entered, there is nothing to search
            if (string.IsNullOrWhiteSpace(tbFind.Text)) return;

            // we have text, so select the text in the textbox for further edit
            tbFind.SelectAll();
        }

        void DgRecordsPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var tbFind = sender as TextBox;
            if (tbFind == null) return;

            if (e.Key != Key.Return) return;

            // Enter forces the view to re-filter with the current state.
            GetCollectection()?.Refresh();
        }

        #endregion


        /// <summary>
        /// 响应用户控件消失事件
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes every registration for this recipient, including the three from OnLoaded; if
            // the control is loaded again, OnLoaded registers them anew.
            Messenger.Default.Unregister(this);
        }
    }
}
