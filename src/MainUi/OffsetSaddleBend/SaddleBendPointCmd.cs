/*
 * External command that opens the point-based offset/saddle bend window. It first checks that the
 * active view is 3D, a plan, or a section whose view direction is perpendicular to Z. It keeps a
 * single window instance in a static property and reuses it.
 */
using UiCommon;
using RevitCommon;
using MepConnection;
using MainUi.GuiCommon;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MainUi.OffsetSaddleBend
{
    [Transaction(TransactionMode.Manual)]
    [AppContext.Protector.Auth(AppContext.Protector.AuthType.Registered)]
    public sealed class SaddleBendPointCmd : UniqueTransactionCmd
    {
        public static SaddleBendPointWindow WindowEntry { get; private set; }
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            Aid = new CmdAid(cmd);
            try
            {
                var view = cmd.View;
                var uiView = Aid.UiDoc.GetUiView(view);

                // A section view passes only if its view direction is perpendicular to world Z,
                // which rules out sections that are not vertical.
                if (!(view is View3D || view is ViewPlan
                   || (view is ViewSection vs && vs.ViewDirection.IsPerpendicularTo(XYZ.BasisZ))))
                {
                    msg = "定点偏移/翻弯只支持三维视图、平面视图、立面视图和竖直剖面视图";
                    return Result.Failed;
                }

                // A new window is created only when none exists or the previous one is no longer
                // loaded; otherwise the command succeeds without changing the open window.
                if (WindowEntry == null || !WindowEntry.IsLoaded)
                {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<SaddleBendPointWindow>();
                    WindowEntry.Expandable = true;
                    WindowEntry.CommandType = GetType();
                    WindowEntry.SetStartLocation(uiView);
                    WindowEntry.Show();
                }
            }
            catch (System.Exception e)
            {
                // Any exception becomes the command's failure message instead of propagating to
                // the host.
                msg = $"发生异常： {e.Message}";
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }

}
