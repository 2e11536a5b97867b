/*
 * Defines two Revit external commands: one that sends two command identifier strings to
 * CommandInvokeHelper.Invoke, and one that turns on or off the display of ribbon command details.
 * The toggle command keeps a static flag and a static handler on ComponentManager.ItemExecuted.
 * While the handler is attached, every ribbon item executed afterward shows its text and command
 * id in a message box.
 */
using ComponentManager = Autodesk.Windows.ComponentManager;
using Trace = System.Diagnostics.Trace;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UIFramework;

namespace RevitCommon
{
    /// <summary>
    /// 此类用于从外部事件调用语句，注意不能直接调用
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class InvokeExampleCmd : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            // The identifiers are passed one at a time and in this order; the command reports
            // success whatever those calls do, unless one of them throws.
            CommandInvokeHelper.Invoke("CustomCtrl_%CustomCtrl_%CustomCtrl_%Add-Ins%Revit Lookup%Options%Snoop Db..");
            CommandInvokeHelper.Invoke("ID_ZOOM_IN");
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// 此类用于切换是否显示所执行命令的信息
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ShowCommandInfoCmd : IExternalCommand
    {
        /// <summary>
        /// State and handler are static: Revit makes a new command object for every press, so the
        /// second press must find the first one's subscription.
        /// </summary>
        private static bool _State = false;
        public Result Execute(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            // Each press flips between subscribing and unsubscribing, and the flag is updated at
            // the same time, so the handler is never attached twice.
            if (_State)
            {
                ComponentManager.ItemExecuted -= OnItemExecuted;
                _State = false;
            }
            else
            {
                ComponentManager.ItemExecuted += OnItemExecuted;
                _State = true;
            }
            return Result.Succeeded;
        }

        private static void OnItemExecuted(object sender, RibbonItemExecutedEventArgs args)
        {
            // Events without an item are ignored, so neither GetCommandId nor Text is ever read
            // from a null item.
            if (args.Item == null) return;
            string id = ControlHelper.GetCommandId(args.Item);
            var str = $"Text: {args.Item.Text} \nID: {id}";
            Util.ShowMessageBox(str);
        }
    }

}
