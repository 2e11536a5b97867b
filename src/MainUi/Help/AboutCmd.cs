/*
 * Runs the About command: it logs the invocation, builds the About window through the retrying
 * factory, sets the Revit window as its owner and shows it modally until it is closed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using MainUi.GuiCommon;
using MainUi.Help;
using RevitCommon;
using static RevitCommon.Workspace;

namespace MainUi.Help
{
    [Transaction ( TransactionMode.Manual )]
    public class AboutCmd : CommandBase
    {
        protected override Result Execute ( ExternalCommandData cmd, ref string msg, ElementSet elems )
        {
            AboutWindow wnd = null;
            try
            {
                Logger.Info ( new CmdLogEntry ( CmdCode.About, CmdStage.None ) );

                wnd = MvvmLightUtil.NewWpfElementEntry<AboutWindow> ();

                RevitWindow.SetWpfOwner ( wnd );
                wnd.ShowDialog ();
            }
            catch ( Exception ex )
            {
                // The window is still null if construction failed, so only a created window is
                // closed, and the error text goes back to Revit through msg.
                wnd?.Close ();

                msg = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        protected override bool IsCommandAvailable ( UIApplication applicationData, CategorySet selectedCategories )
        {
            return true;
        }
    }
}
