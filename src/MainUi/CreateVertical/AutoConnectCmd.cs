/*
 * Toggles a checked ribbon button and keeps the shared configuration flag
 * CreateVerticalAutoConnect in step with it: Execute flips the button and writes the new state
 * into the configuration, while IsCommandAvailable copies the configuration back onto the button.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;

using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Structure;

using Autodesk.Revit.UI;

using RevitCommon;

using RevitCommon.Ribbon;


using Common;

namespace MainUi.CreateVertical
{
    [TransactionAttribute(TransactionMode.Manual)]
    public sealed class AutoConnectCmd : CommandBase
    {
        /// <summary>
        /// Set once by the static constructor, which looks the item up by its caption; the as cast
        /// gives null when the item is not a CheckedButtonModel.
        /// </summary>
        public static CheckedButtonModel Button { get; private set; }
        protected override Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            try
            {
                // Inverts the current state; for example, a checked button becomes unchecked and
                // the flag is then saved as false.
                if (Button.Checked)
                {
                    Button.SetChecked(false);
                }
                else
                {
                    Button.SetChecked(true);
                }
                Workspace.GuiConfig.CreateVerticalAutoConnect = Button.Checked;
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                msg = DiagnosticUtils.GetExceptionMessage(e);
                return Result.Failed;
            }
        }
        protected override bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            // Runs whenever Revit queries availability, so the button follows the setting even
            // when other code changes it.
            Button.SetChecked(Workspace.GuiConfig.CreateVerticalAutoConnect);
            return base.IsCommandAvailable(uiApp, selectedCategories);
        }
        static AutoConnectCmd()
        {
            Button = RibbonManager.DefaultRibbonModel.FindRibbonItem("自动连接") as CheckedButtonModel;
        }
    }
}
