/*
 * Supplies six fixed Revit Color values and a validity check that tolerates null. Each colour
 * getter builds a new Color instance on every access.
 */
using Autodesk.Revit.DB;
using JetBrains.Annotations;

namespace RevitCommon
{
    [PublicAPI]
    public static class ColorUtils
    {
        public static Color Red
        {
            get
            {
                return new Color(255, 0, 0);
            }
        }

        public static Color Green
        {
            get
            {
                return new Color(0, 255, 0);
            }
        }

        public static Color Blue
        {
            get
            {
                return new Color(0, 0, 255);
            }
        }

        public static Color Yellow
        {
            get
            {
                return new Color(255, 255, 0);
            }
        }

        public static Color White
        {
            get
            {
                return new Color(255, 255, 255);
            }
        }

        public static Color Black
        {
            get
            {
                return new Color(0, 0, 0);
            }
        }

        /// <summary>
        /// Because this is an extension method, it can be called on a null reference. It returns
        /// false in that case and otherwise defers to Color.IsValid.
        /// </summary>
        public static bool IsValid([CanBeNull] this Color color)
        {
            return color != null && color.IsValid;
        }
    }
}
