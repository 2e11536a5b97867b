/*
 * Orders Revit levels by elevation with a tolerance, and uses that order to pick levels from a
 * document or a list. Compare treats elevations within Constants.Epsilon as equal and then breaks
 * the tie with ElementIdComparer in the same direction. The static helpers sort with the Ascend or
 * Descend singleton and scan the result. The document-based helpers first require a non-null,
 * valid Document or Level.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public sealed class LevelElevationComparer : IComparer<Level>
    {
        #region Properties

        private static readonly LevelElevationComparer Instance =
            new LevelElevationComparer(false);

        public static LevelElevationComparer Ascend => Instance;

        private static readonly LevelElevationComparer InstanceInversed =
            new LevelElevationComparer(true);

        public static LevelElevationComparer Descend => InstanceInversed;

        private bool IsDescending { get; set; }

        #endregion

        #region Constructors

        private LevelElevationComparer(bool descend)
        {
            IsDescending = descend;
        }

        #endregion

        #region Common

        /// <summary>
        /// The lower elevation sorts first when ascending, and Descend only flips the sign.
        /// Example: elevations 0 and 3.5 give -1 ascending and 1 descending.
        /// </summary>
        public int Compare(Level x, Level y)
        {
            var a = x.Elevation;
            var b = y.Elevation;
            // Elevations equal within tolerance are not reported as 0. The tie goes to
            // ElementIdComparer in the matching direction, so distinct levels at one height still
            // get a fixed order.
            if (a.AlmostEquals(b, Constants.Epsilon))
                return IsDescending
                    ? ElementIdComparer.Descend.Compare(x, y)
                    : ElementIdComparer.Ascend.Compare(x, y);

            if (a.LessThan(b, Constants.Epsilon))
                return IsDescending ? 1 : -1;
            if (a.GreaterThan(b, Constants.Epsilon))
                return IsDescending ? -1 : 1;
            throw new System.InvalidOperationException(nameof(LevelElevationComparer));
        }

        /// <summary>
        /// Returns the lowest level at or above zero, else the highest level, else null when there
        /// are no levels. Example: elevations -3, 0, 4 give the 0 level, and -6, -3 give the -3
        /// level.
        /// </summary>
        public static Level GetBaseLevel(Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            if (!doc.IsValidObject)
                throw new System.InvalidOperationException(nameof(doc));

            var lvlCltor = new FilteredElementCollector(doc).OfClass(typeof(Level));
            var lvls = lvlCltor.OfType<Level>().ToList();
            if (lvls.Any())
            {
                lvls.Sort(Ascend);

                foreach (var level in lvls)
                    if (!level.Elevation.LessThan(0, Constants.Epsilon))
                        return level;

                return lvls.Last();
            }

            return null;
        }

        /// <summary>
        /// Makes the same choice as the Document overload on a caller's sequence, without null or
        /// validity checks, after copying the input to a list for sorting.
        /// </summary>
        public static Level GetBaseLevel(IEnumerable<Level> levels)
        {
            var lvls = levels.ToList();
            if (lvls.Any())
            {
                lvls.Sort(Ascend);

                foreach (var level in lvls)
                    if (!level.Elevation.LessThan(0, Constants.Epsilon))
                        return level;

                return lvls.Last();
            }

            return null;
        }

        /// <summary>
        /// Picks the smallest absolute elevation. Only a strictly smaller value replaces the best
        /// so far, so the first of any tied levels wins. Example: -2, 1, -1 gives the level at 1.
        /// </summary>
        public static Level GetCloseToZeroLevel(IEnumerable<Level> levels)
        {
            var lst = levels.ToArray();
            if (lst.Any())
            {
                double min = double.MaxValue;
                Level result = null;
                foreach (var level in lst)
                {
                    var abs = System.Math.Abs(level.Elevation);
                    if (abs.LessThan(min, Constants.Epsilon))
                    {
                        min = abs;
                        result = level;
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Returns the nearest level strictly above lvl, excluding lvl by id, because the ascending
        /// sort puts the nearest first. With no level above, lvl itself comes back, never null.
        /// </summary>
        public static Level GetHigherLevel(Level lvl)
        {
            lvl.AssertNotNull(nameof(lvl));
            if (!lvl.IsValidObject)
                throw new System.InvalidOperationException(nameof(lvl));

            var doc = lvl.Document;
            var lvlCltor = new FilteredElementCollector(doc).OfClass(typeof(Level));
            var lvls = lvlCltor.OfType<Level>()
                .Where(a => lvl.Id.IntegerValue != a.Id.IntegerValue &&
                            a.Elevation.GreaterThan(lvl.Elevation, Constants.Epsilon))
                .ToList();

            if (lvls.Any())
            {
                lvls.Sort(Ascend);

                return lvls.First();
            }

            return lvl;
        }

        /// <summary>
        /// Mirrors GetHigherLevel: it keeps levels strictly below, sorts them descending so the
        /// nearest is first, and returns lvl when none is lower.
        /// </summary>
        public static Level GetLowerLevel(Level lvl)
        {
            lvl.AssertNotNull(nameof(lvl));
            if (!lvl.IsValidObject)
                throw new System.InvalidOperationException(nameof(lvl));

            var doc = lvl.Document;
            var lvlCltor = new FilteredElementCollector(doc).OfClass(typeof(Level));
            var lvls = lvlCltor.OfType<Level>()
                .Where(a => lvl.Id.IntegerValue != a.Id.IntegerValue &&
                    a.Elevation.LessThan(lvl.Elevation, Constants.Epsilon))
                .ToList();

            if (lvls.Any())
            {
                lvls.Sort(Descend);

                return lvls.First();
            }

            return lvl;
        }

        #endregion
    }
}
