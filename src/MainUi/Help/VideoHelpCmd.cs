/*
 * Opens the help video web page in the system's default handler through the shell and reports any
 * start-up error back to Revit as a failed command. It runs as a read-only transaction and is
 * always available.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using MainUi.GuiCommon;
using MainUi.Help;
using RevitCommon;

namespace MainUi.Help
{
    [Transaction ( TransactionMode.ReadOnly )]
    public class VideoHelpCmd : CommandBase
    {
        protected override Result Execute ( ExternalCommandData cmd, ref string msg, ElementSet elems )
        {
            try
            {
                Process.Start ( new ProcessStartInfo ( "http://www.nornerix.com/?cat=5" ) );
                return Result.Succeeded;
            }
            catch ( Exception ex )
            {
                msg = ex.Message;
                return Result.Failed;
            }
        }

        protected override bool IsCommandAvailable ( UIApplication applicationData, CategorySet selectedCategories )
        {
            return true;
        }
    }
}
