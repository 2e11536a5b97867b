/*
 * Reads a Revit Parameter's stored value as a boolean, a color or the element it refers to. Each
 * method first checks that the storage type matches and throws ArgumentException if it does not.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     Parameter 类的扩展函数。
    /// </summary>
    public static class ParameterExt
    {
        /// <summary>
        ///     获取参数的布尔值。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AsBool(this Parameter param)
        {
            if (param.StorageType != StorageType.Integer)
            {
                throw new ArgumentException("参数值类型不是 Integer。", nameof(param));
            }

            int value = param.AsInteger();
            // Any non-zero integer counts as true.
            return value != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.Color AsColor(this Parameter param)
        {
            if (param.StorageType != StorageType.Integer)
            {
                throw new ArgumentException("参数值类型不是 Integer。", nameof(param));
            }

            int value = param.AsInteger();
            // Red comes from the lowest byte, green from the next byte and blue from the third.
            // Because >> binds tighter than &, each shift happens before the mask. For example,
            // 33023 (255 + 128 × 256) gives red 255, green 128 and blue 0.
            var color = System.Drawing.Color.FromArgb(
                value & 0xFF,
                value >> 8 & 0xFF,
                value >> 16 & 0xFF);
            return new Autodesk.Revit.DB.Color(color.R, color.G, color.B);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Element AsElement(this Parameter param)
        {
            if (param.StorageType != StorageType.ElementId)
            {
                throw new ArgumentException("参数值类型不是 ElementId", nameof(param));
            }

            ElementId id = param.AsElementId();
            Document doc = param.Element.Document;
            return doc.GetElement(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T AsElement<T>(this Parameter param) where T : Element
        {
            // A null element stays null through the cast, but an element that is not a T throws
            // InvalidCastException.
            return (T) param.AsElement();
        }
    }
}
