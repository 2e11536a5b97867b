/*
 * Revit command that opens the rules window as a modal dialog, after setting the shared rules view
 * model's default rule name from the last imported detection rule file. The command can run only
 * while a document is open and the detection view model allows the rule manager.
 */
using AppContext.Protector;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using MainUi.ViewModel;
using RevitCommon;
using System;
using System.IO;
using UiCommon;

namespace MainUi.Detection
{
    [Auth(AuthType.Registered)]
    [Transaction(TransactionMode.Manual)]
    public class RulesCmd : CommandBase
    {
        protected override Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var window = new RulesWindow();
            window.SetWpfOwner();
            var rulesViewModel = Singleton<ViewModelLocator>.Instance.Rules;
            var path = ImportDetectionRulesCmd.LastImportedRuleName;
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Keeps only the bare file name, for example "D:\rules\Walls.xml" becomes "Walls".
                path = Path.GetFileNameWithoutExtension(path);
                rulesViewModel.DefaultRuleName = path;
            }
            else
            {
                // Cleared so the view model holds no default name when nothing has been imported.
                rulesViewModel.DefaultRuleName = null;
            }
            try
            {
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                // On an error the window is closed and the message goes back to Revit with a
                // failed result.
                window.Close();
                message = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        protected override bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument == null) return false;
            return Singleton<ViewModelLocator>.Instance.Detect.RuleManagerEnabled;
        }
    }
}
