/*
 * Revit external command that opens one modeless MEP curve spacing window. Execute fails with a
 * message when no document is open, the active document is read-only, or a transaction is already
 * open. Otherwise it reuses the stored window while it is still loaded, or creates, positions and
 * shows a new one. IsCommandAvailable enables the command only in views whose type is in the
 * allowed list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using MainUi.GuiCommon;
using MainUi.ViewModel;
using RevitCommon;
using UiCommon;

namespace MainUi.MepCurveSpacing
{
    [Transaction(TransactionMode.Manual)]
    [AppContext.Protector.Auth(AppContext.Protector.AuthType.Registered)]
    public sealed class MepCurveSpacingCmd : UniqueTransactionCmd
    {
        /// <summary>
        /// Wrapped read-only so other code can test membership but cannot add or remove view types.
        /// </summary>
        public static ReadOnlyCollection<ViewType> ALLOW_VIEW_TYPES { get; } = new List<ViewType>
        {
            ViewType.AreaPlan,
            ViewType.CeilingPlan,
            ViewType.Elevation,
            ViewType.EngineeringPlan,
            ViewType.FloorPlan,
            ViewType.Section,
            ViewType.ThreeD,
            ViewType.Detail
        }.AsReadOnly();

        /// <summary>
        /// Static so repeated runs share one window; a closed, unloaded window is replaced on the
        /// next run.
        /// </summary>
        public static UniqueWindow WindowEntry { get; private set; }

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            if (Aid.App.Documents.IsEmpty)
            {
                msg = "没有任何打开的文档";
                return Result.Failed;
            }

            if (Aid.Doc.IsReadOnly)
            {
                msg = "当前文档是只读的。";
                return Result.Failed;
            }

            // IsModifiable is true while a transaction is open, so the command refuses to start
            // inside one.
            if (Aid.Doc.IsModifiable)
            {
                msg = "已经有一个开启的事务，不能启动该命令。";
                return Result.Failed;
            }

            if (WindowEntry is null || !WindowEntry.IsLoaded)
            {
                WindowEntry = MvvmLightUtil.NewWpfElementEntry<MepCurveSpacingWindow>();
                WindowEntry.CommandType = GetType();
                var uiView = Aid.UiDoc.GetActiveUIView();
                WindowEntry.SetStartLocation(uiView);
                var vm = Singleton<ViewModelLocator>.Instance.MepCurveSpacing;
                WindowEntry.Show();
            }
            return Result.Succeeded;
        }

        protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            ViewType viewType = uiApp.ActiveUIDocument.ActiveGraphicalView.ViewType;

            return ALLOW_VIEW_TYPES.Contains(viewType);
        }
    }
}
