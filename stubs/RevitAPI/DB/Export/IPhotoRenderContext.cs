// Stand-in for the host's Autodesk.Revit.DB.IPhotoRenderContext (RevitAPI).
namespace Autodesk.Revit.DB
{
    public interface IPhotoRenderContext : IExportContext
    {
    }
}
