/*
 * Code-behind for the opening-creation window. It makes sure each family-type combo box keeps a
 * selection whenever its family combo box changes, and it opens the rule manager as a child
 * dialog. After that dialog it refreshes the rule list. It also shows a help popup. The data comes
 * from the ViewModelLocator singleton through bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Collections;
using MainUi.Detection;
using UiCommon;

namespace MainUi.Opening
{
    /// <summary>
    /// CreateOpeningsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOpeningsWindow : UniqueWindow
    {
        // 构造器
        public CreateOpeningsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 保证任意一个ComboBox至少选中一项
        /// </summary>
        /// <param name="combo"></param>
        private void RequireAtLeastSelected(ComboBox combo)
        {
            // A null combo is ignored, so the helper can be called before or without the named
            // control.
            if (combo == null)
                return;

            // 无可选项时，跳过
            if (combo.ItemsSource.IsEmpty())
                return;

            // 有可选项但是未选中，则选中第一项
            if (combo.SelectedIndex == -1)
                combo.SelectedIndex = 0;
        }

        private void btnRuleManager_Click(object sender, RoutedEventArgs e)
        {
            var window = new RulesWindow
            {
                Owner = this
            };
            // The rules window is told which rule is current, or gets null if none is current,
            // before it opens.
            Singleton<ViewModel.ViewModelLocator>.Instance.Rules.DefaultRuleName =
                Singleton<ViewModel.ViewModelLocator>.Instance.CreateOpening.CurrentRule?.Name;

            try
            {
                // The rule list is refreshed only when the rules dialog returns true, so edits
                // made there show in cmbRules.
                if (window.ShowDialog() == true)
                    cmbRules.Items.Refresh();
            }
            catch (Exception)
            {
                // Any exception while the dialog is shown is swallowed after the window is closed,
                // so the command reports nothing.
                window.Close();
            }
        }

        /// <summary>
        /// 管道族类型选择变化
        /// </summary>
        private void cmbPipeFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the pipe family can leave its type combo with new items and no selection,
            // so the first type is picked.
            RequireAtLeastSelected(cmbPipeSymbol);
        }

        /// <summary>
        /// 圆形风管族类型选择变化
        /// </summary>
        private void cmbRoundDuctFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RequireAtLeastSelected(cmbRoundDuctSymbol);
        }

        /// <summary>
        /// 矩形风管族类型选择变化
        /// </summary>
        private void cmbRectDuctFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RequireAtLeastSelected(cmbRectDuctSymbol);
        }

        /// <summary>
        /// 电缆桥架族类型选择变化
        /// </summary>
        private void cmbCableTrayFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RequireAtLeastSelected(cmbCableTraySymbol);
        }

        /// <summary>
        /// 线管族类型选择变化
        /// </summary>
        private void cmbConduitFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RequireAtLeastSelected(cmbConduitSymbol);
        }

        private void hlShowHelp_Click(object sender, RoutedEventArgs e)
        {
            popHelp.IsOpen = true;
        }
    }
}
