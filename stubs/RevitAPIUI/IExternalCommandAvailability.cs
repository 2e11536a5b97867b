// Stand-in for the host's Autodesk.Revit.UI.IExternalCommandAvailability (RevitAPIUI).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }
}
