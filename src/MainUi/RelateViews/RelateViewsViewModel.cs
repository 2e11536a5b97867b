/*
 * View model for the view-linking dialog. It holds the tree of view nodes, the rectify option and
 * the ids of the views the user checked. The buttons and the Enter and Escape keys send OkToView
 * or CancelToView to the window through the MVVM Light default messenger. The window answers OK
 * with OkToViewModel, and HandleMsg then walks the tree, gathers the checked view ids and warns
 * about perspective 3D views that have an active crop box. The tile command runs the tiling
 * utility before sending the same OK message.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using RevitCommon;
using UiCommon;

namespace MainUi.RelateViews
{
    /// <summary> 带视窗联动的视图Model，用于创建二级交互模型。 </summary>
    public sealed class RelateViewsViewModel : NaiveVmBase
    {
        /// <summary> 默认构造函数。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RelateViewsViewModel()
        {
            // The rectify option starts out checked each time a view model is created.
            _rectify = true;
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Init()
        {
            // The result goes back to null and is only refilled when the window confirms, so
            // cancelling leaves it null.
            CheckedViewIds = null;
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Reset()
        {
        }

        /// <summary> Tree结构的根节点。 </summary>
        public TreeRootElement TreeRootNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _treeRootNode;
            // Set raises property-changed, so a tree bound to this property refreshes when a new
            // root is assigned.
            [MethodImpl(MethodImplOptions.NoInlining)] set => Set(() => TreeRootNode, ref _treeRootNode, value);
        }

        /// <summary> [本机原型视图校正]是否勾选。 </summary>
        public bool IfRectify3dOrient
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _rectify;
            [MethodImpl(MethodImplOptions.NoInlining)] set => Set(() => IfRectify3dOrient, ref _rectify, value);
        }

        /// <summary> 所有选中视图的ID集合。 </summary>
        public List<ElementId> CheckedViewIds
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _checkedViewIds;
            // The setter is private because only Init and HandleMsg replace the list.
            [MethodImpl(MethodImplOptions.NoInlining)] private set => _checkedViewIds = value;
        }

        /// <summary> 确定按钮点击命令。 </summary>
        public RelayCommand OkClickCommand
            => _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick));

        /// <summary> 取消按钮点击命令。 </summary>
        public RelayCommand CancelClickCommand
            => _cancelClickCommand ?? (_cancelClickCommand = new RelayCommand(CancelClick));

        /// <summary> 呼叫确定并本机平铺按钮点击命令。 </summary>
        public RelayCommand OkAndTileCommand
            => _okAndTileCommand ?? (_okAndTileCommand = new RelayCommand(OkAndTile));

        /// <summary> 确定按钮按下时向视图发送确定消息的函数。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OkClick()
        {
            // The window reacts by setting DialogResult, sending OkToViewModel back and closing;
            // that reply is what fills CheckedViewIds.
            Messenger.Default.Send(MessageToken.OkToView);
        }

        /// <summary> 取消按钮按下时向视图发送取消消息的函数。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelClick()
        {
            // The cancel path never triggers HandleMsg's collection, so CheckedViewIds is not
            // refilled.
            Messenger.Default.Send(MessageToken.CancelToView);
        }

        /// <summary> 呼叫确定按钮的函数，并执行本机平铺函数。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OkAndTile()
        {
            // 调用平铺函数
            RelateViewsUiUtils.TileViewsCommand(Workspace.UiApp);
            // 视窗关闭
            Messenger.Default.Send(MessageToken.OkToView);
        }

        /// <summary> 统一传递消息。 </summary>
        /// <param name="token"> 消息模式。 </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleMsg(MessageToken token)
        {
            // Any token other than OkToViewModel is ignored, including the cancel reply.
            if (token != MessageToken.OkToViewModel) return;
            // 获取全部选中视图
            if (CheckedViewIds == null) CheckedViewIds = new List<ElementId>();
            // The list is reused and cleared, so confirming twice does not duplicate ids from the
            // earlier pass.
            CheckedViewIds.Clear();

            var viewNodes = TraverseViewNodes(TreeRootNode);
            // 是否存在透视视图&&裁剪视图
            var ifExistPerAndCrop = false;
            // 保存所有ViewNode
            foreach (var viewNode in viewNodes)
            {
                // Comparing with true means only nodes explicitly marked as checked are collected.
                if (viewNode.IsChecked != true) continue;
                CheckedViewIds.Add(viewNode.ViewId);
                // 获取图元，检查是否是透视视图
                if (viewNode.ViewElement is View3D v3 && v3.IsPerspective && v3.CropBoxActive)
                {
                    // The flag only records the case; the warning is shown once after the loop
                    // however many such views are checked, and their ids are still collected.
                    ifExistPerAndCrop = true;
                }
            }

            // 弹出关于裁剪视图的提示框
            if (ifExistPerAndCrop)
            {
                TaskDialog.Show("管综易",
                    "\"裁剪视图\"下无法联动\"透视视图\"，关闭\"裁剪视图\"选项后可恢复",
                    TaskDialogCommonButtons.Ok, TaskDialogResult.Ok);
            }
        }

        /// <summary>捕捉键盘抬起。</summary>
        /// <param name="e">KeyUp事件参数。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleKeyUp(KeyEventArgs e)
        {
            // Enter runs the same command as the OK button and Escape the cancel button; every
            // other key is ignored.
            switch (e.KeyData)
            {
                case Keys.Return:
                    OkClickCommand.Execute(null);
                    break;
                case Keys.Escape:
                    CancelClickCommand.Execute(null);
                    break;
            }
        }

        /// <summary> 遍历ViewType节点下所有ViewNode节点。 </summary>
        /// <param name="rootNode">根节点。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ViewNode> TraverseViewNodes(TreeViewElement rootNode)
        {
            rootNode.AssertNotNull(nameof(rootNode));
            var ret = new List<ViewNode>();
            // Each ViewNode is taken as a leaf and any other child is searched recursively. For
            // root → [CheckAll, FloorPlan group → [v1, v2], 3D group → [v3]] the result is [v1,
            // v2, v3] in tree order, and the check-all node adds nothing unless it has children.
            foreach (var sub in rootNode.Children)
            {
                if (sub is ViewNode)
                    ret.Add(sub as ViewNode);
                else
                    ret.AddRange(TraverseViewNodes(sub));
            }

            return ret;
        }

        private TreeRootElement _treeRootNode;

        private bool _rectify;
        private List<ElementId> _checkedViewIds;
        private RelayCommand _okClickCommand;
        private RelayCommand _cancelClickCommand;
        private RelayCommand _okAndTileCommand;
    }
}
