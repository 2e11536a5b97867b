// Stand-in for the host's Autodesk.Revit.DB.Plumbing.PlumbingUtils (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public static class PlumbingUtils
    {
        public static ElementId BreakCurve(Document document, ElementId pipeId, XYZ ptBreak)
        {
            if (!(document.GetElement(pipeId) is Pipe pipe))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a pipe.");
            }
            return pipe.Break(ptBreak);
        }
    }
}
