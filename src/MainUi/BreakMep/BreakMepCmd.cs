/*
 * Checks that the active view is a 3D, plan, elevation or vertical section view, then shows one
 * BreakMepWindow placed from the active view's UI view. While that window is still loaded, running
 * the command again only returns success, and any exception is turned into the failure message.
 */
namespace MainUi.BreakMep
{
    using System;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    using AppContext.Protector;
    using Common;
    using GuiCommon;
    using RevitCommon;
    using UiCommon;

    using static Common.DiagnosticUtils;

    /// <summary>
    /// 定点偏移
    /// </summary>
    [Auth(AuthType.Registered)]
    [Transaction(TransactionMode.Manual)]
    public sealed class BreakMepCmd: UniqueTransactionCmd
    {
        /// <summary>
        /// Shared across runs of the command; a new window is created only when this is null or the
        /// previous window is no longer loaded.
        /// </summary>
        public static BreakMepWindow WindowEntry { get; private set; }

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            try
            {
                var v = Aid.View;
                // 3D and plan views pass outright; a section view passes only when its view
                // direction is perpendicular to Z, which covers elevations and vertical sections,
                // and every other view fails with msg set.
                if ((!(v is View3D) && !(v is ViewPlan)) && !(v is ViewSection && Aid.View.ViewDirection.IsPerpendicularTo(XYZ.BasisZ)))
                {
                    msg = "定点偏移/翻弯只支持三维视图、平面视图、立面视图和竖直剖面视图";
                    return Result.Failed;
                }

                // Returning here without creating anything keeps a repeated command from opening a
                // second window.
                if (WindowEntry != null && WindowEntry.IsLoaded)
                {
                    return Result.Succeeded;
                }

                WindowEntry = MvvmLightUtil.NewWpfElementEntry<BreakMepWindow>();
                WindowEntry.CommandType = this.GetType();

                var uiView = Aid.View.GetUiView(false, false);
                WindowEntry.SetStartLocation(uiView);

                WindowEntry.Show();
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                msg = GetExceptionMessage(e);
                return Result.Failed;
            }
        }
    }
}
