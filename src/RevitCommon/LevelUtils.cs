/*
 * Finds levels in a Revit document by elevation: a base level, the level closest to zero, and the
 * next level above or below a given one. The document overload of GetBaseLevel gathers every Level
 * and passes them to the sequence overload. The higher and lower lookups each gather levels from
 * the given level's own document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using Enumerable = System.Linq.Enumerable;

namespace RevitCommon {
  public static class LevelUtils {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Level GetBaseLevel(Document doc) {
      doc.AssertNotNull(nameof(doc));
      if (doc.IsValidObject == false) {
        throw new InvalidOperationException(nameof(doc));
      }

      var levels = new FilteredElementCollector(doc)
        .OfClass(typeof(Level));

      return GetBaseLevel(levels.Cast<Level>());
    }
    
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Level GetBaseLevel(IEnumerable<Level> levels) {
      // Sorting by elevation and then by id keeps the result repeatable when elevations tie. The
      // method takes the first level at or above zero, or the highest level if every level is
      // below zero. For example, -3, 0, 4 gives the 0 level and -6, -3 gives -3. An empty input
      // gives null.
      var sortedList = levels
        .OrderBy(l => l.Elevation, DoubleComparer.DefaultRough)
        .ThenBy(l => l.Id.IntegerValue)
        .ToList();

      return sortedList
               .FirstOrDefault(l => l.Elevation >= 0)
             ?? sortedList.LastOrDefault();
    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Level GetCloseToZeroLevel(IEnumerable<Level> levels) {
      // The smallest absolute elevation wins, so -1 beats 2. An empty input gives null.
      return levels
        .OrderBy(l => Math.Abs(l.Elevation), DoubleComparer.DefaultRough)
        .FirstOrDefault();
    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Level GetHigherLevel(Level level) {
      level.AssertNotNullAndValid(nameof(level));
      var doc = level.Document;

      var levels = new FilteredElementCollector(doc)
        .OfClass(typeof(Level));

      // The given level is in the collection too, but the strict GreaterThan test leaves it out.
      // The result is null when no level is higher.
      return levels
        .Cast<Level>()
        .OrderBy(l => l.Elevation)
        .FirstOrDefault(l => l.Elevation.GreaterThan(level.Elevation));
    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Level GetLowerLevel(Level level) {
      level.AssertNotNullAndValid(nameof(level));
      var doc = level.Document;

      var levels = new FilteredElementCollector(doc)
        .OfClass(typeof(Level));

      // Descending order makes the first strictly lower level the nearest one below. The result is
      // null at the bottom level.
      return levels
        .Cast<Level>()
        .OrderByDescending(l => l.Elevation)
        .FirstOrDefault(l => level.Elevation.GreaterThan(l.Elevation));
    }
  }
}
