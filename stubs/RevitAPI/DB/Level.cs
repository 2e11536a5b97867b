// Stand-in for the host's Autodesk.Revit.DB.Level (RevitAPI): a named elevation.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private double elevation;

        internal Level()
        {
        }

        public double Elevation
        {
            get { return elevation; }
            set
            {
                elevation = value;
                NotifyModified();
            }
        }

        /// <summary>Adds a level at an elevation (the host's Level.Create).</summary>
        internal static Level Create(Document document, double elevation)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }
            var level = new Level { elevation = elevation };
            level.Name = "Level " + (document.Elements.OfType<Level>().Count() + 1);
            document.AddElement(level);
            level.Category = document.GetCategory(BuiltInCategory.OST_Levels);
            return level;
        }

        internal override void ApplyTransform(Transform transform)
        {
            elevation = transform.OfPoint(new XYZ(0, 0, elevation)).Z;
            base.ApplyTransform(transform);
        }
    }
}
