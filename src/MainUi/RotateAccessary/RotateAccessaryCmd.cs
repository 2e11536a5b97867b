/*
 * Revit external command that opens RotateAccessaryWindow as a modeless window and keeps it in a
 * static property, so only one instance is shown at a time.
 */
namespace MainUi.RotateAccessary
{
    using System;
    using Autodesk.Revit.Attributes;
    using AppContext.Protector;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using GalaSoft.MvvmLight.Ioc;
    using RevitCommon;
    using UiCommon;
    using ExternalCommandData = Autodesk.Revit.UI.ExternalCommandData;

    /// <summary>
    /// 旋转末端
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Auth(AuthType.Registered)]
    public sealed class RotateAccessaryCmd: UniqueTransactionCmd
    {
        /// <summary>
        /// Holds the last window opened by this command; it lives after Execute returns because
        /// Show does not block.
        /// </summary>
        public static RotateAccessaryWindow WindowEntry { get; private set; }

        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet es)
        {
            try
            {
                // If the window from an earlier run is still loaded, the command succeeds without
                // opening a second one.
                if(WindowEntry != null && WindowEntry.IsLoaded)
                {
                    return Result.Succeeded;
                }

                WindowEntry = MainUi.GuiCommon.MvvmLightUtil.NewWpfElementEntry<RotateAccessaryWindow>();
                // Records this command's runtime type on the window.
                WindowEntry.CommandType = this.GetType();
                var uiView = Aid.View.GetUiView(false, false);
                WindowEntry.SetStartLocation(uiView);
                // Show returns at once, so the transaction-mode command ends while the window
                // stays open.
                WindowEntry.Show();

                return Result.Succeeded;
            }
            catch(Exception ex)
            {
                // Any exception becomes the Revit failure message instead of propagating.
                msg = Common.DiagnosticUtils.GetExceptionMessage(ex, null);
                return Result.Failed;
            }
        }
    }
}
