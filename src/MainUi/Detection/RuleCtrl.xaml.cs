/*
 * Code-behind for a WPF control that shows the records of one detection rule in the dgRecords grid
 * and lets the user edit them. Messenger notifications drive it: "RuleChanged" rebuilds the grid
 * columns for the rule type, "NewRecord" selects and focuses a row, and "MarkRecords" colours rows
 * by their error info. Mouse handlers work out which row and cell was hit, then either send
 * "ModifyKind" messages, open the families dialog, or start editing the distance cell. Edits,
 * deletions and dialog changes set the modified flag on RulesViewModel, and most of them also send
 * "ResetMarkRecords".
 */
namespace MainUi.Detection
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using Common;
    using Common.Collections;
    using global::Detection;
    using GalaSoft.MvvmLight.Messaging;
    using UiCommon;
    using ViewModel;
    using Wintellect.PowerCollections;

    /// <summary>
    ///     检测规则控件类。
    /// </summary>
    public partial class RuleCtrl
    {
        /// <summary>
        ///     当前视图的所有者。
        /// </summary>
        /// <remarks>
        ///     因为1600和1700体系在控件所有者未显式指定时的属性值不同，所以改为显式指定Owner。
        /// </remarks>
        private Window m_owner;

        /// <summary>
        ///     上一次右击的行和单元格。
        /// </summary>
        private Pair<DataGridRow, DataGridCell> m_rightCell;
        #region 构造函数

        /// <summary>
        ///     初始化类型<see cref="RuleCtrl" />的新实例。
        /// </summary>
        public RuleCtrl()
        {
            this.InitializeComponent();
            // Each handler filters on its own notification text or token, so messages with the
            // same payload type but another text are ignored.
            Messenger.Default.Register<NotificationMessage<IRule>>(this, this.RuleChanged);
            Messenger.Default.Register<NotificationMessage<int>>(this, this.NewRecord);
            Messenger.Default.Register<object>(this, "MarkRecords", this.MarkRecords);
            // Registrations happen only in the constructor, so after the first Unloaded the
            // control stops receiving these messages even if it is loaded again.
            this.Unloaded += (sender, args) => Messenger.Default.Unregister(this);
        }
        #endregion

        /// <summary>
        ///     控件加载事件的处理函数，用于获取当前视图的所有者。
        /// </summary>
        private void RuleCtrlLoaded(object sender, RoutedEventArgs e)
        {
            // The owner is captured here rather than in the constructor, so dialogs opened before
            // the control has loaded get a null Owner.
            this.m_owner = this.GetOwner();
        }

        /// <summary>
        ///     获取当前数据上下文。
        /// </summary>
        private RuleCtrlViewModel RuleCtrlViewModel => this.DataContext as RuleCtrlViewModel;

        /// <summary>
        ///     检测规则改变事件的处理函数，用于初始化数据表格的列。
        /// </summary>
        private void RuleChanged(NotificationMessage<IRule> nm)
        {
            if (nm.Notification != "RuleChanged")
            {
                return;
            }

            // Columns are cleared before the null check, so a null rule leaves the grid with no
            // columns.
            this.dgRecords.Columns.Clear();

            var rule = nm.Content;

            if (rule == null)
            {
                return;
            }

            // A rule type not listed here also leaves no columns, but the row height is still set
            // below.
            switch (rule.RuleType)
            {
            // 管线碰撞
            case DetectType.Collision:
                this.InitializeCollisionColumns();
                break;
            // 管线交叉
            case DetectType.Cross:
                // Cross and Parallel build the same three columns: the two kind names plus an
                // editable distance.
                this.InitializeCrossColumns();
                break;
            // 管线平行
            case DetectType.Parallel:
                this.InitializeParallelColumns();
                break;
            // 管线开洞
            case DetectType.Opening:
                this.InitializeOpeningColumns();
                break;
            }

            this.dgRecords.RowHeight = 30;
        }

        /// <summary>
        ///     初始化管线碰撞的数据表格的列。
        /// </summary>
        private void InitializeCollisionColumns()
        {
            this.AddHostColumn("", 200);
            this.AddPipeColumn("", 200);
        }

        /// <summary>
        ///     初始化管线交叉的数据表格的列。
        /// </summary>
        private void InitializeCrossColumns()
        {
            this.AddHostColumn("", 200);
            this.AddPipeColumn("", 200);
            this.AddDistanceColumn("", 100);
        }

        /// <summary>
        ///     初始化管线平行的数据表格的列。
        /// </summary>
        private void InitializeParallelColumns()
        {
            this.AddHostColumn("", 200);
            this.AddPipeColumn("", 200);
            this.AddDistanceColumn("", 100);
        }

        /// <summary>
        ///     初始化管线开洞的数据表格的列。
        /// </summary>
        private void InitializeOpeningColumns()
        {
            this.AddHostColumn("", 150);
            this.AddPipeColumn("", 150);
            this.AddFamColumn("", 150);
            this.AddPipeTypeColumn("类型", 150);
        }

        /// <summary>
        ///     添加主类别列。
        /// </summary>
        /// <param name="header">
        ///     列标题。
        /// </param>
        /// <param name="width">
        ///     列宽度。
        /// </param>
        private void AddHostColumn(string header = "", int width = 60)
        {
            // The binding paths given here ("Kind1.Name", "Kind2.Name", "FamilyName",
            // "SymbolName") are matched as literal strings in DgRecordsMouseDoubleClick, so
            // changing one here requires changing it there too.
            var col = this.dgRecords.AddTextColumn(header, width, "Kind1.Name", true);
            col.SetHorizontalAlignment(HorizontalAlignment.Center);
            col.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        ///     添加关联类别列。
        /// </summary>
        /// <param name="header">
        ///     列标题。
        /// </param>
        /// <param name="width">
        ///     列宽度。
        /// </param>
        private void AddPipeColumn(string header = "", int width = 60)
        {
            var col = this.dgRecords.AddTextColumn(header, width, "Kind2.Name", true);
            col.SetHorizontalAlignment(HorizontalAlignment.Center);
            col.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        ///     添加距离列。
        /// </summary>
        /// <param name="header">
        ///     列标题。
        /// </param>
        /// <param name="width">
        ///     列宽度。
        /// </param>
        private void AddDistanceColumn(string header = "", int width = 100)
        {
            // This is the only column created with the last argument false, which the read-only
            // check in MnuModifyDistanceClick relies on to allow editing. The custom editing style
            // is applied only when the resource exists and is a Style; otherwise the column keeps
            // its default editing element.
            var col = this.dgRecords.AddTextColumn(header, width, "Distance", false);
            if (col is DataGridTextColumn textCol && Resources.Contains("SoldarixTextBoxRuleNetDistanceStyle") &&
                Resources["SoldarixTextBoxRuleNetDistanceStyle"] is Style)
            {
                textCol.EditingElementStyle = Resources["SoldarixTextBoxRuleNetDistanceStyle"] as Style;
            }

            col.SetHorizontalAlignment(HorizontalAlignment.Center);
            col.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        ///     添加族名列。
        /// </summary>
        /// <param name="header">
        ///     列标题。
        /// </param>
        /// <param name="width">
        ///     列宽度。
        /// </param>
        private void AddFamColumn(string header = "", int width = 100)
        {
            var col = this.dgRecords.AddTextColumn(header, width, "FamilyName", true);
            col.SetHorizontalAlignment(HorizontalAlignment.Center);
            col.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        ///     添加开洞套管类型列。
        /// </summary>
        /// <param name="header">
        ///     列标题。
        /// </param>
        /// <param name="width">
        ///     列宽度。
        /// </param>
        private void AddPipeTypeColumn(string header = "", int width = 150)
        {
            var col = this.dgRecords.AddTextColumn(header, width, "SymbolName", true);
            col.SetHorizontalAlignment(HorizontalAlignment.Center);
            col.SetVerticalAlignment(VerticalAlignment.Center);
        }

        /// <summary>
        ///     新建记录的方法。
        /// </summary>
        private void NewRecord(NotificationMessage<int> nm)
        {
            if (nm.Notification != "NewRecord")
            {
                return;
            }

            var index = nm.Content;
            // Only the first column's cell is looked up. It can come back null, so selection still
            // happens while the focus step is skipped.
            var cell = this.dgRecords.GetCell(index, 0);
            this.dgRecords.SelectedIndex = index;
            cell?.Focus();
        }

        /// <summary>
        ///     标记检测记录的方法。
        /// </summary>
        private void MarkRecords(object obj)
        {
            // The loop runs to the view model's record count and asks the grid for each row. Rows
            // the grid returns as null are ignored by MarkRecord, and DgRecordsLoadingRow colours
            // them when they are created later.
            var rows = this.RuleCtrlViewModel.RuleRecords.Count;
            for (var i = 0; i < rows; i++)
            {
                var row = this.dgRecords.GetRow(i);
                this.MarkRecord(row);
            }
        }

        /// <summary>
        ///     标记检测记录的方法。
        /// </summary>
        private void MarkRecord(DataGridRow row)
        {
            if (!(row?.Item is IRuleRecord record))
            {
                return;
            }

            // TotalMessage decides whether the row is marked at all. The two specific messages
            // below only choose the colour.
            var error = record.ErrorInfo.TotalMessage;

            if (error.IsNullOrEmpty())
            {
                row.Background = Brushes.White;
                row.ToolTip = null;
            }
            else
            {
                row.ToolTip = error;

                // If TotalMessage is non-empty but both specific messages are empty, the row gets
                // the tooltip but keeps whatever background it already had.
                if (!record.ErrorInfo.RepetitiveMessage.IsNullOrEmpty())
                {
                    row.Background = Brushes.LightYellow;
                }

                // This check runs after the repetitive check, so a record with both messages ends
                // up MistyRose. For example, a record that is both duplicated and has an invalid
                // kind shows MistyRose, not LightYellow.
                if (!record.ErrorInfo.KindInvalidMessage.IsNullOrEmpty())
                {
                    row.Background = Brushes.MistyRose;
                }
            }
        }

        /// <summary>
        ///     在集合中获取检测记录的索引。
        /// </summary>
        private int GetRecordIndex(IRuleRecord item)
        {
            // Linear scan that compares UniqueId rather than object identity, returning the first
            // match or -1 when none matches. The cast throws if an element is not an IRuleRecord.
            var rows = this.RuleCtrlViewModel.RuleRecords.Count;
            for (var i = 0; i < rows; i++)
            {
                IRuleRecord record = (IRuleRecord)this.RuleCtrlViewModel.RuleRecords[i];
                if (record.UniqueId == item.UniqueId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        ///     预览鼠标右键按下事件的处理函数，用于获取右键选中的单元格。
        /// </summary>
        private void DgRecordsPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.RuleCtrlViewModel?.Rule == null)
            {
                return;
            }

            var point = e.GetPosition(this.dgRecords);
            // The hit row and cell are kept in m_rightCell for MnuModifyDistanceClick, which runs
            // after the context menu item is chosen.
            this.m_rightCell = this.dgRecords.GetRowCell(point);
            // Boolean resource that is true only when the click hit both a row and a cell, so
            // resource lookups under the grid can tell a click on blank space.
            this.dgRecords.Resources["notDgRecordsBlank"] =
                this.m_rightCell.First != null && this.m_rightCell.Second != null;

            var ruleType = this.RuleCtrlViewModel.Rule.RuleType;
            this.mnuModifyPipe.Header = ruleType == DetectType.Opening ? "选择对象(_O)" : "选择对象(_O)";
            // Distance editing is offered only for Cross and Parallel, the two rule types whose
            // columns include a distance column. The family and symbol items are shown only for
            // Opening.
            this.mnuModifyDistance.Visibility = ruleType == DetectType.Cross || ruleType == DetectType.Parallel
                ? Visibility.Visible
                : Visibility.Collapsed;
            this.mnuModifyFamily.Visibility = ruleType == DetectType.Opening
                ? Visibility.Visible
                : Visibility.Collapsed;
            this.mnuModifySymbol.Visibility = ruleType == DetectType.Opening
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        /// <summary>
        ///     右键菜单项修改主类别的处理函数，用于显示修改器以修改检测记录的主类别。
        /// </summary>
        private void MnuModifyHostClick(object sender, RoutedEventArgs e)
        {
            // The control does not change the kind itself. It only sends the rank under the
            // "ModifyKind" token to whichever receiver is registered for it.
            Messenger.Default.Send(KindRank.Primary, "ModifyKind");
        }

        /// <summary>
        ///     右键菜单项修改关联类别的处理函数，用于显示修改器以修改检测记录的关联类别。
        /// </summary>
        private void MnuModifyPipeClick(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(KindRank.Secondary, "ModifyKind");
        }

        /// <summary>
        ///     显示族修改器以修改开洞记录的族名和类型名。
        /// </summary>
        private void OpenFamilyModifier()
        {
            if (this.RuleCtrlViewModel?.Rule == null)
            {
                return;
            }

            // Only opening records carry family and symbol data. Any other current record makes
            // this a no-op.
            if (!(this.RuleCtrlViewModel.CurrentRecord is OpeningRuleRecord record))
            {
                return;
            }

            // The families view model is a shared singleton, so its pipe types and names are reset
            // from this record each time before the dialog opens.
            var fctrl = Singleton<ViewModelLocator>.Instance.Families;
            var ptypes = record.GetPipeTypes();
            fctrl.PipeTypes.Clear();
            fctrl.PipeTypes.AddRange(ptypes);
            fctrl.FamilyName = record.FamilyName;
            fctrl.SymbolName = record.SymbolName;
            var fwin = new FamiliesWindow {Owner = this.m_owner};

            bool? dlgRet;
            try
            {
                dlgRet = fwin.ShowDialog();
            }
            catch (Exception)
            {
                // The window is closed if ShowDialog throws, and the exception is then rethrown
                // unchanged.
                fwin.Close();
                throw;
            }

            // Values are copied back only when the dialog returns true. Cancel or a null result
            // leaves the record untouched and sets no modified flag.
            if (dlgRet == true)
            {
                record.FamilyName = fctrl.FamilyName;
                record.SymbolName = fctrl.SymbolName;
                this.RuleCtrlViewModel.RulesViewModel.SetModifiedFlag();
                Messenger.Default.Send<object>(null, "ResetMarkRecords");
            }
        }

        /// <summary>
        ///     鼠标双击事件的处理函数。
        /// </summary>
        private void DgRecordsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click that happens while the right button is held is ignored.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

            var point = e.GetPosition(this.dgRecords);
            var cell = this.dgRecords.GetRowCell(point);
            var row = cell.First;
            var item = cell.Second;

            if (row == null || item == null)
            {
                return;
            }

            // The action is chosen from the clicked column's binding path. For example,
            // double-clicking the "Kind2.Name" column sends KindRank.Secondary, while the family
            // or symbol column opens the families dialog. The distance column has no double-click
            // action here.
            if (item.Column is DataGridTextColumn column && column.Binding is Binding binding)
            {
                var bp = binding.Path.Path;

                if (bp == "Kind1.Name" || bp == "Kind2.Name")
                {
                    var rank = bp.OrdinalEquals("Kind1.Name") ? KindRank.Primary : KindRank.Secondary;
                    Messenger.Default.Send(rank, "ModifyKind");
                    return;
                }
                if (bp == "FamilyName" || bp == "SymbolName")
                {
                    this.OpenFamilyModifier();
                }
            }
        }

        /// <summary>
        ///     数据表格，编辑结束时的处理事件的方法。
        /// </summary>
        private void DgRecordsRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // The modified flag is set however the row edit ends, because the edit action in the
            // event args is not checked, so a cancelled edit also marks the rules as modified.
            this.RuleCtrlViewModel.RulesViewModel.SetModifiedFlag();
        }

        /// <summary>
        ///     右键菜单项修改距离的处理函数，用于修改检测记录的距离。
        /// </summary>
        private void MnuModifyDistanceClick(object sender, RoutedEventArgs e)
        {
            // This relies on the row and cell stored by the last right-button-up. If that click
            // hit no cell, nothing happens.
            if (this.m_rightCell.First == null || this.m_rightCell.Second == null)
            {
                return;
            }

            // The cell is looked up by the string "Distance", the same text used as the distance
            // column's binding path.
            var cell = this.m_rightCell.First.GetCell("Distance", this.dgRecords);
            if (cell == null)
            {
                return;
            }

            // The read-only check covers rows whose distance cell cannot be edited. When editing
            // is allowed, the cell enters edit mode and then takes focus, so typing goes straight
            // into it.
            if (cell.IsReadOnly)
            {
                return;
            }

            cell.IsEditing = true;
            cell.Focus();
        }

        /// <summary>
        ///     数据表格，在删除记录后的处理事件的方法。
        /// </summary>
        private void DgRecordsOnExecutedRoutedEvent(object sender, ExecutedRoutedEventArgs e)
        {
            // Other executed commands routed through this handler are ignored. Only a delete marks
            // the rules as modified and asks for the marks to be reset.
            if (e.Command == DataGrid.DeleteCommand)
            {
                this.RuleCtrlViewModel.RulesViewModel.SetModifiedFlag();
                Messenger.Default.Send<object>(null, "ResetMarkRecords");
            }
        }

        /// <summary>
        ///     数据表格，在添加行之后的处理事件的方法。
        /// </summary>
        private void DgRecordsLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Each row is coloured as the grid creates it, which also covers rows that did not
            // exist when MarkRecords last ran.
            this.MarkRecord(e.Row);
        }
    }
}
