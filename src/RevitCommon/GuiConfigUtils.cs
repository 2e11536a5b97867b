/*
 * Converts configuration strings to enum values and picks matching strings, falling back to an
 * allowed value when the input does not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using Common;
using JetBrains.Annotations;
using Microsoft.Win32;

namespace RevitCommon
{
    public static class GuiConfigUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ToEnum<T>([CanBeNull] this string value, T? @default = null, IEnumerable<T> enumValues = null) where T : struct
        {
            // Duplicates are dropped; a null or empty list means any value of T is allowed.
            var list = enumValues?.Distinct().ToList();
            // Example: with enumValues {B, C} and default C, the text "A" parses to A, which is
            // not allowed, so C is returned. Without a default, B, the first listed, is returned.
            if (Enum.TryParse(value, out T ret))
            {
                if (list != null && list.Count > 0)
                {
                    if (list.Contains(ret))
                    {
                        return ret;
                    }
                    if (@default.HasValue && list.Contains(@default.Value))
                    {
                        return @default.Value;
                    }
                    return list[0];
                }
                return ret;
            }
            if (@default.HasValue)
            {
                var defaultValue = @default.Value;
                if (list != null && list.Count > 0)
                {
                    if (list.Contains(defaultValue))
                    {
                        return defaultValue;
                    }
                    return list[0];
                }
                return defaultValue;
            }
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            // With no parse, default or list, the first value Enum.GetValues returns is used,
            // ordered by underlying value.
            return (T) Enum.GetValues(typeof(T)).GetValue(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static string HitStrings(this string value, IEnumerable<string> values)
        {
            if (values == null)
            {
                return null;
            }
            if (value != null)
            {
                foreach (var s in values)
                {
                    if (value.OrdinalEquals(s, false))
                    {
                        return s;
                    }
                }
            }
            // When nothing matches, or value is null, the first element is returned, or null if
            // values is empty.
            return values.FirstOrDefault();
        }
    }
}
