/*
 * Exposes one shared ResultsModel that holds rule results for the whole process.
 */
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
    public static class ResultManager
    {
        private static readonly ResultsModel resultsModel = new ResultsModel();

        public static ResultsModel ResultsModel
        { get => resultsModel; }
    }
}
