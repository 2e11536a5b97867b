// Stand-in for the host's Autodesk.Revit.DB.ModelPath and ModelPathUtils (RevitAPI): the path of a model file.
namespace Autodesk.Revit.DB
{
    public class ModelPath : APIObject
    {
        internal ModelPath(string path)
        {
            UserVisiblePath = path ?? string.Empty;
        }

        internal string UserVisiblePath { get; }
    }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath)
        {
            return new ModelPath(strPath);
        }
    }
}
