// Stand-in for the host's Autodesk.Revit.DB.ElementQuickFilter and ElementSlowFilter (RevitAPI).
namespace Autodesk.Revit.DB
{
    public abstract class ElementQuickFilter : ElementFilter
    {
        internal ElementQuickFilter(bool inverted)
            : base(inverted)
        {
        }
    }

    public abstract class ElementSlowFilter : ElementFilter
    {
        internal ElementSlowFilter(bool inverted)
            : base(inverted)
        {
        }
    }
}
