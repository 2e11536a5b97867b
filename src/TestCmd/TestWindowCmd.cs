/*
 * Opens one modeless test window at a time. If the window is already loaded it is reused.
 * Otherwise a new one is built and placed at the top-left corner of the active Revit view.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MainUi.GuiCommon;
using RevitCommon;
using UiCommon;

namespace TestCmd
{
    /// <summary>
    /// 测试命令
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public sealed class TestWindowCmd : UniqueCommand
    {
        /// <summary>
        /// 取得或设置唯一的窗口实例
        /// </summary>
        internal static TestWindow WindowEntry { get; set; }

        /// <inheritdoc />
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            Aid = new CmdAid(cmd);

            try
            {
                // A closed window is no longer loaded, so it is replaced rather than shown again.
                if (WindowEntry is null || !WindowEntry.IsLoaded)
                {
                    WindowEntry = MvvmLightUtil.NewWpfElementEntry<TestWindow>();
                    WindowEntry.CommandType = GetType();
                    var uiView = Aid.UiDoc.GetActiveUIView();
                    // Manual startup location is needed, or WPF ignores the Left and Top set
                    // below.
                    WindowEntry.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    WindowEntry.Left = uiView.GetWindowRectangle().Left;
                    WindowEntry.Top = uiView.GetWindowRectangle().Top;
                    var view = Aid.Doc.GetElement(uiView.ViewId) as View;
                    // Show rather than ShowDialog, so the command returns while the window stays
                    // open.
                    WindowEntry.Show();
                }
                // Returns Succeeded even when an existing window was reused.
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any failure during creation or placement is shown to the user and reported as
                // Failed.
                ex.ShowExceptionMessage();
                return Result.Failed;
            }
        }
    }
}
