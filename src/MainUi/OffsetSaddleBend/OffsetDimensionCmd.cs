/*
 * Revit command that opens one modeless offset-dimension window and keeps it in the static
 * WindowEntry. If no window is stored, or the stored one is not loaded, a new one is built through
 * MvvmLightUtil, marked expandable, tagged with this command's type, placed relative to the active
 * UI view and shown. Otherwise the open window is left alone and the command still succeeds. Any
 * exception becomes Result.Failed, with its message returned through msg.
 */
using System;
using System.Windows;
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
    public sealed class OffsetDimensionCmd : UniqueTransactionCmd
    {
        /// <summary>
        /// 只保留一个窗体，不可同时拥有多个窗体
        /// </summary>
        public static OffsetDimensionWindow WindowEntry { get; private set; }

        protected override Result Execute(ExternalCommandData cmdData,
            ref string msg, ElementSet elems)
        {
            Aid = new CmdAid(cmdData);
            var uiDoc = Aid.UiDoc;
            try
            {
                // Running the command again while the window is loaded only returns Succeeded, so
                // a second window is never created.
                if (WindowEntry == null || !WindowEntry.IsLoaded)
                {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<OffsetDimensionWindow>();
                    WindowEntry.Expandable = true;
                    WindowEntry.CommandType = GetType();

                    UIView uiView = uiDoc.GetActiveUIView();
                    // The start location comes from the active UI view and is set before Show, so
                    // the window opens already in place.
                    WindowEntry.SetStartLocation(uiView);
                    View view = Aid.Doc.GetElement(uiView.ViewId) as View;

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
