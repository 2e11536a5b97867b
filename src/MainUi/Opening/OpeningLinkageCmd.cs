/*
 * An external Revit command that toggles the opening updater: each run unregisters the
 * OpeningUpdater singleton if it is registered and registers it otherwise. The run is logged
 * first. Any exception is turned into a failed result whose message is shown to Revit.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Detection;
using RevitCommon;

namespace MainUi.Opening
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class OpeningLinkageCmd : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                Logger.Info(new CmdLogEntry(CmdCode.OpeningLinkage, CmdStage.None));
                // The same singleton keeps the state between runs, so running the command twice
                // restores the original registration.
                if (Singleton<OpeningUpdater>.Instance.IsRegistered())
                    Singleton<OpeningUpdater>.Instance.Unregister();
                else
                    Singleton<OpeningUpdater>.Instance.Register();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
