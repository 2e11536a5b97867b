/*
 * Loads ribbon models from configuration files and builds them in Revit, caches a few buttons
 * looked up by name in the default model, and reorders the add-in's tabs on Revit's ribbon
 * control. Everything after loading reads DefaultRibbonModel, so ShowDefaultRibbon must run first.
 * _GetTabModelRibbonPosition finds a tab's index and _GetPosition picks its target slot;
 * ResetPosition or ResetPositions then makes the move and refreshes the layout.
 */
using AppContext;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Common;
using NLog;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UIFramework;

namespace RevitCommon.Ribbon
{
    [SuppressMessage("Microsoft.Usage", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [SuppressMessage("", "CC0091")]
    [SuppressMessage("", "CC0022")]
    public static class RibbonManager
    {
        /// <summary>
        /// Caches for the properties below. Each is filled on first access by a name lookup in
        /// DefaultRibbonModel.
        /// </summary>
        private static Getter<CheckedButtonModel> _resultPaneButton;
        private static Getter<CheckedButtonModel> _openingLinkageButton;
        private static Getter<PushButtonModel> _userAuthButton;

        /// <summary>
        /// 默认的Ribbon模型
        /// </summary>
        public static RibbonModel DefaultRibbonModel { get; private set; }

        /// <summary>
        /// 调试的Ribbon模型
        /// </summary>
        public static RibbonModel DebugRibbonModel { get; private set; }

        /// <summary>
        /// 创建默认的Ribbon
        /// </summary>
        /// <param name="uiCtrlApp"></param>
        public static void ShowDefaultRibbon(UIControlledApplication uiCtrlApp)
        {
            // The order matters: the model is loaded, given its source path, filled with defaults
            // by SelfModify, and only then created in Revit.
            var cfg = AppPathUtils.GetRibbonConfigFile();
            DefaultRibbonModel = RibbonModel.Load(cfg);
            DefaultRibbonModel.FilePath = cfg;
            DefaultRibbonModel.SelfModify();
            DefaultRibbonModel.CreateRibbon(uiCtrlApp);
        }
        /// <summary>
        /// 创建调试专用的Ribbon
        /// </summary>
        /// <param name="uiCtrlApp"></param>
        [Conditional("DEBUG")]
        public static void ShowDebugRibbon(UIControlledApplication uiCtrlApp)
        {
            // Because of Conditional("DEBUG"), calls are dropped from callers built without DEBUG.
            // Without a debug configuration file, the method simply returns.
            var cfg = AppPathUtils.GetDebugRibbonConfigFile();

            if (!System.IO.File.Exists(cfg))
            {
                return;
            }

            DebugRibbonModel = RibbonModel.Load(cfg);
            DebugRibbonModel.FilePath = cfg;
            DebugRibbonModel.SelfModify();
            DebugRibbonModel.CreateRibbon(uiCtrlApp);
        }

        /// <summary>
        /// 管综分析按钮
        /// </summary>
        public static CheckedButtonModel ResultPaneButton
        {
            get
            {
                // DefaultRibbonModel must already be loaded. The as cast yields null when the
                // named item is not a CheckedButtonModel, and the other two properties work the
                // same way.
                if (!Getter.HasValue(_resultPaneButton))
                {
                    Getter.SetValue(ref _resultPaneButton, DefaultRibbonModel.FindRibbonItem("管综分析") as CheckedButtonModel);
                }
                return _resultPaneButton.Value;
            }
        }

        public static CheckedButtonModel OpeningLinkageButton
        {
            get
            {
                if (!Getter.HasValue(_openingLinkageButton))
                {
                    Getter.SetValue(ref _openingLinkageButton, DefaultRibbonModel.FindRibbonItem("随管联动") as CheckedButtonModel);
                }
                return _openingLinkageButton.Value;
            }
        }

        public static PushButtonModel UserAuthButton
        {
            get
            {
                if (!Getter.HasValue(_userAuthButton))
                {
                    Getter.SetValue(ref _userAuthButton, DefaultRibbonModel.FindRibbonItem("用户授权") as PushButtonModel);
                }
                return _userAuthButton.Value;
            }
        }

        /// <summary>
        /// Walks left from the tab before position. Model tabs directly before it are stepped over
        /// as one block, and foreign add-in tabs are passed over. The walk stops at a Revit
        /// built-in RvtRibbonTab, or just after a model tab once the block is broken. It returns -1
        /// when no move is needed.
        /// </summary>
        private static int _GetPosition(int position)
        {
            var ribbonControl = RevitRibbonControl.RibbonControl;

            int finalPosition = position;
            bool isPosFound = true;

            // 找出我需要开始的位置（主要看中间有没有Dll添加的Tab, 中间的Tab能忽略就忽略）
            for (var i = position - 1; i >= 0; i--)
            {
                var tab = ribbonControl.Tabs[i];
                bool isExists = DefaultRibbonModel.ExistsTab(tab.Id);

                if (isExists)
                {
                    if (isPosFound) // 连续的, 继续试探
                    {
                        continue;
                    }
                    else
                    {
                        // A model tab found after foreign tabs ends the walk, and the target goes
                        // right after it. For example, [Model, X, Target] gives 1.
                        finalPosition = i + 1;
                        break;
                    }
                }
                else
                {
                    isPosFound = false; // 连续性断了，以最后一个为准
                }

                if (tab is RvtRibbonTab)
                {
                    // 遇到Revit内置的功能区就中断了
                    break;
                }
                else
                {
                    // 继续试探
                    finalPosition = i;
                }
            }

            // Example: [Revit, Revit, X, Y, Model] with position 4 visits Y, then X (finalPosition
            // 3, then 2), and stops at the Revit tab, returning 2. [Revit, Model] returns -1.
            if (finalPosition != position)
            {
                return finalPosition;
            }

            return -1;
        }

        private static int _GetTabModelRibbonPosition(string id)
        {
            var ribbonControl = RevitRibbonControl.RibbonControl;
            var itemCount = ribbonControl.Tabs.Count;

            for (var i = 0; i < itemCount; i++)
            {
                var tab = ribbonControl.Tabs[i];

                if (StringExt.OrdinalEquals(tab.Id, id))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Moves one tab to the slot that _GetPosition picks and returns that index. It returns -1
        /// when the tab is missing or already placed.
        /// </summary>
        public static int ResetPosition(string id)
        {
            var ribbonControl = RevitRibbonControl.RibbonControl;

            int position = _GetTabModelRibbonPosition(id);

            if (position == -1)
            {
                return -1;
            }

            int suitablePosition = _GetPosition(position);

            if (suitablePosition == -1)
            {
                return -1;
            }

            ribbonControl.Tabs.Move(position, suitablePosition);

            ribbonControl.UpdateLayout();

            return suitablePosition;
        }

        /// <summary>
        /// Moves all model tabs as a block, found through the model's first tab. First() throws if
        /// the model has no tabs, and the tabs are assumed to sit side by side starting at that
        /// first tab.
        /// </summary>
        public static void ResetPositions()
        {
            var ribbonControl = RevitRibbonControl.RibbonControl;

            // 从插件第一个Panel找出位置
            var id = DefaultRibbonModel.RibbonTabList.First().Id;

            int position = _GetTabModelRibbonPosition(id);

            if (position == -1)
            {
                return;
            }

            int suitablePosition = _GetPosition(position);

            if (suitablePosition == -1)
            {
                return;
            }

            var panelCount = DefaultRibbonModel.RibbonTabList.Count;

            // 接下来，根据当前位置整体后移
            int startIndex = position + panelCount - 1;

            // Moving the block's last index to suitablePosition once per tab keeps the block in
            // order. With A, B and C at indexes 5 to 7 and a target of 2, C, then B, then A land
            // at index 2, leaving A, B, C at 2 to 4.
            for (var i = 0; i < panelCount; i++)
            {
                ribbonControl.Tabs.Move(startIndex, suitablePosition);
            }

            ribbonControl.UpdateLayout();
        }

        public static void UpdateLayout()
        {
            var ribbonControl = RevitRibbonControl.RibbonControl;
            ribbonControl.UpdateLayout();
        }
    }
}
