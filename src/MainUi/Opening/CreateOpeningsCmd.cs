/*
 * Logs the create-opening command, then opens the openings window without blocking, placed
 * relative to the active Revit view. The command ends as soon as the window is shown. Any
 * exception becomes the command's failure message.
 */
#region

using System;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;
using UiCommon;
using Window = System.Windows.Window;

#endregion

namespace MainUi.Opening
{
    [AppContext.Protector.Auth(AppContext.Protector.AuthType.Registered)]
    [Transaction(TransactionMode.Manual)]
    public class CreateOpeningsCmd : UniqueTransactionCmd
    {
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elements)
        {
            try
            {
                Logger.Info(new CmdLogEntry(CmdCode.CreateOpening, CmdStage.None));
                UIView uiView = Aid.UiDoc.GetActiveUIView();
                CreateOpeningsWindow w = new CreateOpeningsWindow { CommandType = GetType() };
                UIView uiView2 =
                    cmd.Application.ActiveUIDocument.GetActiveUIView();
                w.SetStartLocation(uiView2);
                // Show is non-modal, so Execute returns Succeeded right away while the window
                // stays open and the user keeps working in it.
                w.Show();
            }
            catch (Exception ex)
            {
                // The message set here goes back to Revit along with the Failed result.
                msg = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
