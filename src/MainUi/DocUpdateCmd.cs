/*
 * A Revit external command, available in any context, that opens DocUpdateWindow modally with the
 * shared DocUpdate view model as its DataContext. It reports success only when the dialog returns
 * true.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Common;
using RevitCommon;
using MainUi.ViewModel;

namespace MainUi
{
    /// <summary>
    /// In Manual mode, Revit opens no transaction for this command.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DocUpdateCmd : UiCommon.UniqueCommand
    {
        /// <summary>
        /// 全局是否允许使用。
        /// </summary>
        /// <param name="applicationData"></param>
        /// <param name="selectedCategories"></param>
        /// <returns></returns>
        protected override bool IsCommandAvailable(UIApplication applicationData,
            Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            // The command stays enabled even when no document is open and nothing is selected.
            return true;
        }

        protected override Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elems)
        {
            // The command's own type is passed to the window.
            DocUpdateWindow win = new DocUpdateWindow
            {
                CommandType = this.GetType()
            };
            win.SetWpfOwner();
            var vm = ViewModelLocator.Instance.DocUpdate;
            win.DataContext = vm;
            bool? res = win.ShowDialog();
            // A false or null dialog result, such as closing the window without confirming, maps
            // to Failed.
            if (!res.HasValue || !res.GetValueOrDefault(false))
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
