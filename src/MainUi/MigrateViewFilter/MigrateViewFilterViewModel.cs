/*
 * Holds the dialog's state: the source view, a flat tree of filter nodes, and a two-level tree of
 * view-family groups with view children, all filled by the command before the window opens.
 * CheckedFilters and CheckedViews read the user's ticks back out of those trees, and OkCmd can
 * execute only when each yields at least one item. OK and Cancel both record DialogResult and then
 * send MessageToken.CancelToView through the MvvmLight messenger. The command reads DialogResult
 * after ShowDialog returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Revit.DB;
using Common;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using RevitCommon;
using UiCommon;
using Forms = System.Windows.Forms;

namespace MainUi.MigrateViewFilter
{
    #region Class:MigrateViewFilterViewModel

    public sealed class MigrateViewFilterViewModel : NaiveVmBase
    {
        #region Fields and Constants

        private View sourceView;
        private ViewFamilyType sourceViewFamily;
        private TreeRootNode filterRootNode = new TreeRootNode();
        private TreeRootNode viewRootNode = new TreeRootNode();
        /// <summary>
        /// Starts as Cancel so the dialog counts as cancelled unless OkCmd runs.
        /// </summary>
        private MessageBoxResult dialogResult = MessageBoxResult.Cancel;

        private RelayCommand okCmd;
        private RelayCommand cancelCmd;

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Init()
        {
            SourceView.AssertNotNull(nameof(SourceView));
            DialogResult = MessageBoxResult.Cancel;
            // SourceViewFamily comes from the source view's type element and is null when that
            // element is not a ViewFamilyType.
            SourceViewFamily = SourceView.Document.GetElement(SourceView.GetTypeId()) as ViewFamilyType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Reset()
        {
            SourceView = null;
            // Clearing both trees means the next fill starts with no nodes left over from an
            // earlier source view.
            this.ViewRootNode.Children.Clear();
            this.FilterRootNode.Children.Clear();
        }

        #endregion

        #region Properties

        public View SourceView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => sourceView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Set(() => this.SourceView, ref sourceView, value);
        }

        public ViewFamilyType SourceViewFamily
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => sourceViewFamily;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Set(() => this.SourceViewFamily, ref sourceViewFamily, value);
        }

        public TreeRootNode FilterRootNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => filterRootNode;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Set(() => this.FilterRootNode, ref filterRootNode, value);
        }

        public TreeRootNode ViewRootNode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => viewRootNode;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => Set(() => this.ViewRootNode, ref viewRootNode, value);
        }

        /// <summary>
        /// Only direct children of the filter root count, and IsChecked must be exactly true, so a
        /// node whose state is null is left out.
        /// </summary>
        public IEnumerable<ParameterFilterElement> CheckedFilters => FilterRootNode.Children.Where(a => a.IsChecked == true).Select(a => ((RevitElemNode) a).Elem).Cast<ParameterFilterElement>();

        /// <summary>
        /// Flattens the groups to their view children and ignores the group nodes themselves; a
        /// group with two of its three views ticked contributes exactly those two views.
        /// </summary>
        public IEnumerable<View> CheckedViews => ViewRootNode.Children.SelectMany(a => a.Children).Cast<RevitElemNode>().Where(a => a.IsChecked == true).Select(a => a.Elem).Cast<View>();

        internal MessageBoxResult DialogResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => dialogResult;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => dialogResult = value;
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command is created on first access and then reused; its predicate re-runs both
        /// checked-item queries each time CanExecute is asked.
        /// </summary>
        public RelayCommand OkCmd => okCmd ?? (okCmd = new RelayCommand(() =>
        {
            DialogResult = MessageBoxResult.OK;
            Messenger.Default.Send(MessageToken.CancelToView);
        }, () => this.CheckedFilters.Any() && this.CheckedViews.Any()));

        public RelayCommand CancelCmd => cancelCmd ?? (cancelCmd = new RelayCommand(Cancel));

        #endregion

        #region Overrides of NaiveVmBase

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Cancel()
        {
            DialogResult = MessageBoxResult.Cancel;
            Messenger.Default.Send(MessageToken.CancelToView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleKeyUp(Forms.KeyEventArgs e)
        {
            // Return goes through OkCmd and Escape through CancelCmd, so the keyboard sets
            // DialogResult the same way the buttons do.
            if (e.KeyData == Forms.Keys.Return)
            {
                this.OkCmd?.Execute(null);
            }
            else if (e.KeyData == Forms.Keys.Escape)
            {
                this.CancelCmd?.Execute(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HandleMsg(MessageToken mt)
        {
        }

        #endregion
    }

    #endregion
}
