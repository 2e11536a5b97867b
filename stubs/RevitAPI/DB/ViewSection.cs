// Stand-in for the host's Autodesk.Revit.DB.ViewSection (RevitAPI): a section, elevation or detail view,
// looking along its own direction.
namespace Autodesk.Revit.DB
{
    public class ViewSection : View
    {
        private XYZ viewDirection = XYZ.BasisY.Negate();
        private XYZ upDirection = XYZ.BasisZ;
        private XYZ origin = XYZ.Zero;

        internal ViewSection()
        {
            ViewType = ViewType.Section;
        }

        public override XYZ ViewDirection
        {
            get { return viewDirection; }
        }

        public override XYZ UpDirection
        {
            get { return upDirection; }
        }

        public override XYZ Origin
        {
            get { return origin; }
        }

        /// <summary>Sets where the section stands and where it looks from (the direction points toward the viewer).</summary>
        internal void Orient(XYZ origin, XYZ viewDirection, XYZ upDirection)
        {
            this.origin = origin;
            this.viewDirection = viewDirection.Normalize();
            this.upDirection = upDirection.Normalize();
        }
    }
}
