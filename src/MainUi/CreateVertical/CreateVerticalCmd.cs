/*
 * Opens one modeless window for creating vertical elements from a plan view that is not a ceiling
 * plan. The view, its level and the document's levels are exposed through static properties for
 * that window to read. Execute checks the active view and records that context. It then matches
 * the two option buttons to the configuration and either keeps the loaded window or creates and
 * shows a new one. Activating another view closes the window through
 * CreateVertical_OnViewActivated.
 */
using GalaSoft.MvvmLight;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppContext.Protector;
using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Structure;

using Autodesk.Revit.UI;

using Common;

using RevitCommon;

using RevitCommon.Ribbon;


using UiCommon;
using MainUi.GuiCommon;


namespace MainUi.CreateVertical
{
    [TransactionAttribute(TransactionMode.Manual), Auth(AuthType.Registered)]
    public sealed class CreateVerticalCmd : UniqueTransactionCmd
    {
        public static CreateVerticalWindow WindowEntry { get; private set; }

        /// <summary>
        /// Level that the current plan view is generated from; it is replaced on every successful
        /// run of Execute.
        /// </summary>
        public static ElementId RefLevelId { get; private set; }
        /// <summary>
        /// Integer form of RefLevelId, or -1 while no run has set it yet.
        /// </summary>
        public static int RefLevelIdInt { get { return RefLevelId?.IntegerValue ?? -1; } }
        /// <summary>
        /// Every Level element in the document, collected again on each run.
        /// </summary>
        public static List<Level> LevelsInDoc { get; private set; }
        public static ElementId PlanViewId { get; private set; }

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            try
            {
                if (cmd.View == null || !cmd.View.IsValidObject)
                {
                    msg = "没有找到有效的视图";
                    return Result.Failed;
                }

                // Any ViewPlan is accepted except a ceiling plan; sections, 3D views and sheets
                // fail here.
                if (!(cmd.View is ViewPlan) || cmd.View.ViewType == ViewType.CeilingPlan)
                {
                    msg = "必须在平面视图创建（不包含天花板视图）";
                    return Result.Failed;
                }

                PlanViewId = cmd.View.Id;
                ViewPlan vp = Aid.Doc.GetElement(PlanViewId) as ViewPlan;
                // vp is not null here because the view passed the ViewPlan check, and GenLevel
                // supplies the level that the plan belongs to.
                RefLevelId = vp.GenLevel.Id;
                LevelsInDoc = new FilteredElementCollector(Aid.Doc).OfClass(typeof(Level)).Cast<Level>().ToList();
                // Reading these Button properties runs each toggle command's static constructor,
                // and both toggles then show the saved settings before the window appears.
                AutoRotateCmd.Button.SetChecked(Workspace.GuiConfig.CreateVerticalAutoRotate);
                AutoConnectCmd.Button.SetChecked(Workspace.GuiConfig.CreateVerticalAutoConnect);
                // At most one window is open at a time: a loaded window is kept, so only the
                // static context above is refreshed.
                if (WindowEntry == null || !WindowEntry.IsLoaded)
                {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<CreateVerticalWindow>();
                    WindowEntry.Expandable = true;
                    // The handler is attached together with each new window and closes that window
                    // as soon as the user switches views.
                    Aid.UiApp.ViewActivated += CreateVertical_OnViewActivated;
                    var uiView = Aid.UiDoc.GetActiveUIView();
                    WindowEntry.SetStartLocation(uiView);
                    WindowEntry.CommandType = GetType();
                    WindowEntry.Show();
                }
                return Result.Succeeded;
            }
            catch (System.Exception e)
            {
                msg = DiagnosticUtils.GetExceptionMessage(e);
                return Result.Failed;
            }
        }
        protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            // Both the base check and a non-ceiling plan as the active graphical view are
            // required; a null active view fails the is test, so the method returns false.
            if (base.IsCommandAvailable(uiApp, selectedCategories))
            {
                var view = uiApp.ActiveUIDocument.ActiveGraphicalView;
                if (view is ViewPlan && view.ViewType != ViewType.CeilingPlan)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        public static void CreateVertical_OnViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            WindowEntry?.Close();
        }
    }
}
