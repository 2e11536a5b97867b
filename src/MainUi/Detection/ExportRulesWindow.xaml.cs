/*
 * WPF dialog that lists every rule from RuleManager.RulesModel as a checkable node and writes the
 * checked ones to disk as .rule files through XmlSerializeHelper. On load it rebuilds a two-level
 * tree in which RootNode holds CheckAllNode, and CheckAllNode's children are RuleNode wrappers.
 * The OK handler collects the checked RuleNodes and asks for a folder with the command's shared
 * FolderBrowserDialog. It may create a dated subfolder, saves each rule there and closes with
 * DialogResult true. IfShowRuleManager is exposed as a dependency property and is read by the
 * caller after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using Common;
using Detection;

namespace MainUi.Detection
{
    /// <summary>
    /// Logique d'interaction pour ExportRulesWindow.xaml
    /// </summary>
    public partial class ExportRulesWindow : UiCommon.NaiveWindowBase
    {
        private RevitCommon.CmdAid _Aid;

        #region DependencyProperty

        public static readonly DependencyProperty IfShowRuleManagerProperty =
            DependencyProperty.Register("IfShowRuleManager", typeof (bool), typeof (ExportRulesWindow),
                                        new PropertyMetadata(default(bool)));

        public bool IfShowRuleManager
        {
            get { return (bool) GetValue(IfShowRuleManagerProperty); }
            set { SetValue(IfShowRuleManagerProperty, value); }
        }


        /// <summary>
        /// The node given as default metadata is created once and shared by every window that does
        /// not set its own RootNode, which is why Window_Loaded clears its children before
        /// refilling them.
        /// </summary>
        public static readonly DependencyProperty RootNodeProperty =
            DependencyProperty.Register("RootNode", typeof (TreeRootNode), typeof (ExportRulesWindow),
                                        new PropertyMetadata(new TreeRootNode
                                        {
                                            IsInitiallySelected = true
                                        }));

        #region CheckAll/CheckNone checkbox

        /// <summary>
        /// Like RootNode, this default instance is shared across window instances and carries state
        /// from one opening to the next unless it is cleared.
        /// </summary>
        public static readonly DependencyProperty CheckAllNodeProperty =
            DependencyProperty.Register("CheckAllNode", typeof (CheckAllNode), typeof (ExportRulesWindow),
                                        new PropertyMetadata(new CheckAllNode
                                        {
                                            IsInitiallySelected = true
                                        }));

        public CheckAllNode CheckAllNode
        {
            get { return (CheckAllNode) GetValue(CheckAllNodeProperty); }
            set { SetValue(CheckAllNodeProperty, value); }
        }

        #endregion

        public TreeRootNode RootNode
        {
            get { return (TreeRootNode) GetValue(RootNodeProperty); }
            set { SetValue(RootNodeProperty, value); }
        }

        #endregion

        public RevitCommon.CmdAid Aid
        {
            get { return _Aid; }
            set { _Aid = value; }
        }

        public ExportRulesWindow()
        {
            InitializeComponent();
        }

        private List<IRule> GetSelectedRules()
        {
            var result = new List<IRule>();
            // Only direct children of CheckAllNode are examined, and the loop's cast expects each
            // child to be a RuleNode, as Window_Loaded arranges. A null IsChecked (the
            // indeterminate state) counts as not selected, and nodes without a Rule are skipped.
            foreach (RuleNode ruleNode in CheckAllNode.Children)
            {
                var isChecked = ruleNode.IsChecked;

                if (isChecked != null && isChecked.Value && ruleNode.Rule != null)
                {
                    result.Add(ruleNode.Rule);
                }
            }

            return result;
        }

        #region DependencyPropertyDefault

        /// <summary>
        /// 是否自动创建文件夹
        /// </summary>
        public static readonly DependencyProperty IfAutoNewFolderProperty =
            DependencyProperty.Register("IfAutoNewFolder", typeof (bool), typeof (ExportRulesWindow),
                                        new PropertyMetadata(true));

        public bool IfAutoNewFolder
        {
            get { return (bool) GetValue(IfAutoNewFolderProperty); }
            set { SetValue(IfAutoNewFolderProperty, value); }
        }

        #endregion

        #region Events

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both lists are cleared first because the default node instances are shared, so
            // without this a second opening would list every rule twice.
            this.RootNode.Children.Clear();
            this.CheckAllNode.Children.Clear();

            this.RootNode.Add(this.CheckAllNode);

            // Each rule gets one node under CheckAllNode, in the order AllRules yields them.
            foreach (var r in RuleManager.RulesModel.AllRules)
            {
                this.CheckAllNode.Add(new RuleNode(r));
            }
        }

        private void xButtonOk_Click(object sender, RoutedEventArgs e)
        {
            var selectedRules = GetSelectedRules();
            string selectedPath = null;

            // With nothing checked, only a prompt is shown and the window stays open.
            if (selectedRules.Any())
            {
                var dlg = ExportDetectionRulesCmd.FolderDialog;
                // The finally block restores the hook even if the folder dialog, directory
                // creation or a save throws.
                try
                {
                    // 禁用鼠标键盘Hook
                    UnsubscribeHook();

                    var res = dlg.ShowDialog();
                    if (res == System.Windows.Forms.DialogResult.OK || res == System.Windows.Forms.DialogResult.Yes)
                    {
                        var baseDir = dlg.SelectedPath;

                        if (IfAutoNewFolder)
                        {
                            // The folder name is a fixed prefix plus today's date as eight digits
                            // (year, month, day), so exports made on the same day collide and fall
                            // into the numbered branch below.
                            var targetFolderName = "管综分析规则_" + DateTime.Now.ToString("yyyyMMdd");
                            selectedPath = System.IO.Path.Combine(baseDir, targetFolderName);
                            if (System.IO.Directory.Exists(selectedPath))
                            {
                                // Candidates " 副本1", " 副本2" and so on are tried, and the first
                                // free one is created. The bound is the number of subdirectories
                                // in baseDir, and the dated folder is one of them, so at most
                                // count minus one candidates can already exist. For example, with
                                // three subfolders, the dated folder and " 副本1" among them, i=1 is
                                // taken and i=2 is created.
                                var count = System.IO.Directory.GetDirectories(baseDir).Length;
                                for (int i = 1; i <= count; i++)
                                {
                                    selectedPath = System.IO.Path.Combine(baseDir, targetFolderName + " 副本" + i);
                                    if (!System.IO.Directory.Exists(selectedPath))
                                    {
                                        System.IO.Directory.CreateDirectory(selectedPath);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                System.IO.Directory.CreateDirectory(selectedPath);
                            }
                        }
                        else
                        {
                            // With auto-folder off, files go straight into the chosen folder.
                            selectedPath = baseDir;
                        }

                        foreach (var selectedRule in selectedRules)
                        {
                            // Each file is named after the rule's Name, so rules sharing a Name
                            // map to the same path.
                            XmlSerializeHelper.SaveAs(selectedRule, System.IO.Path.Combine(selectedPath, selectedRule.Name + ".rule"));
                        }

                        TaskDialog.Show(Locale.Application.AppName, "导出成功");

                        // Setting DialogResult closes the window and makes ShowDialog return true.
                        // If the folder dialog is cancelled, this line is not reached and the
                        // window stays open.
                        DialogResult = true;
                    }
                }
                finally
                {
                    // 重新启用鼠标键盘Hook
                    SubscribeHook();
                }
            }
            else
            {
                TaskDialog.Show(Locale.Application.AppName, "请选择规则");
            }
        }

        private void xButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window with ShowDialog returning false.
            DialogResult = false;
        }

        #endregion
    }


    /// <summary>
    /// 树节点：规则
    /// </summary>
    public sealed class RuleNode : TreeViewElement
    {
        /// <summary>
        /// The wrapped rule, fixed at construction and shared with clones.
        /// </summary>
        private readonly IRule _rule;

        public IRule Rule
        {
            get { return _rule; }
        }

        /// <summary>
        /// Alias for Title, which holds the rule's name as it was when the node was built.
        /// </summary>
        public string Name
        {
            get { return Title; }
        }

        /// <summary>
        /// A null rule is rejected. Title is taken from rule.Name once, so a later rename of the
        /// rule does not change Title, Name or ToString.
        /// </summary>
        public RuleNode(IRule rule)
        {
            ArgumentHelperExtensions.AssertNotNull(rule, "rule");

            _rule = rule;
            Title = rule.Name;
        }

        #region Object/Clone

        /// <summary>
        /// Clone constructor: the base class copies node state, and the same IRule reference is
        /// reused rather than duplicated.
        /// </summary>
        private RuleNode(RuleNode other) : base(other)
        {
            _rule = other.Rule;
        }

        public override string ToString()
        {
            return Title;
        }

        public override object Clone()
        {
            return new RuleNode(this);
        }

        #endregion
    }
}
