/*
 * Revit command that opens one modeless offset-point window, in the same way as the dimension
 * command. Before that, it checks the view the command was run in. 3D views and plan views are
 * accepted, as are section views whose view direction is perpendicular to the Z axis. Any other
 * view fails with a message. The window is then created only when none is stored or the stored one
 * is not loaded, and it is placed relative to the UI view of the command's view.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AppContext.Protector;
using RevitCommon;
using UiCommon;
using MainUi.GuiCommon;

namespace MainUi.OffsetSaddleBend
{
    [Transaction(TransactionMode.Manual), Auth(AuthType.Registered)]
    public sealed class OffsetPointCmd : UniqueTransactionCmd
    {
        /// <summary>
        /// 只保留一个窗体，不可同时拥有多个窗体
        /// </summary>
        public static OffsetPointWindow WindowEntry { get; private set; }

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            Aid = new CmdAid(cmd);
            var uiDoc = Aid.UiDoc;
            try
            {
                View view = cmd.View;
                // The UIView is looked up for cmd.View, the view the command ran in, and is later
                // used to place the window.
                UIView uiView = uiDoc.GetUiView(view);

                // A view direction perpendicular to Z means the view looks horizontally, so
                // elevations and vertical sections pass. A tilted section or a drafting view
                // fails.
                if (!((view is View3D) || (view is ViewPlan)
                    || (view is ViewSection vs && vs.ViewDirection.IsPerpendicularTo(XYZ.BasisZ))))
                {
                    msg = "定点偏移/翻弯只支持三维视图、平面视图、立面视图和竖直剖面视图";
                    return Result.Failed;
                }

                // The view check runs before this reuse check, so an unsupported view fails even
                // while a window is already open.
                if (WindowEntry == null || !WindowEntry.IsLoaded)
                {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<OffsetPointWindow>();
                    WindowEntry.Expandable = true;
                    WindowEntry.CommandType = GetType();
                    WindowEntry.SetStartLocation(uiView);
                    View actView = Aid.Doc.GetElement(uiView.ViewId) as View;

                    WindowEntry.Show();
                }
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                msg = "发生异常： " + e.Message;
                return Result.Failed;
            }
        }
    }
}
