/*
 * Converts a Revit Parameter's raw stored value into a bool, a Color or the referenced Element,
 * checking that StorageType matches before reading and throwing ArgumentException on a mismatch.
 */
using Autodesk.Revit.DB;
using Common;
using System;

namespace RevitCommon {
    public static class ParameterUtils {
        public static bool AsBool(Parameter param) {
            param.AssertNotNull(nameof(param));

            if (param.StorageType != StorageType.Integer) {
                throw new ArgumentException("参数值类型不是 Integer。", nameof(param));
            }

            var v = param.AsInteger();
            // Any nonzero integer counts as true, so 1 and -1 both give true.
            return v != 0;
        }

        public static Color AsColor(Parameter param) {
            param.AssertNotNull(nameof(param));

            if (param.StorageType != StorageType.Integer) {
                throw new ArgumentException("参数值类型不是 Integer。", nameof(param));
            }

            var value = param.AsInteger();

            // Red is in the low byte, green in the next and blue in the third; for example
            // 0x00FF8000 gives R=0x00, G=0x80, B=0xFF.
            var c = System.Drawing.Color.FromArgb(value & 0xff, value >> 8 & 0xff, value >> 16 & 0xff);

            return new Color(c.R, c.G, c.B);
        }

        public static Element AsElement(Parameter param) {
            param.AssertNotNull(nameof(param));

            if (param.StorageType != StorageType.ElementId) {
                throw new ArgumentException("参数值类型不是 ElementId", nameof(param));
            }

            var id = param.AsElementId();

            // The id is resolved in the document that owns the parameter's element.
            return param.Element.Document.GetElement(id);
        }

        public static T AsElement<T>(Parameter param) where T : Element {
            param.AssertNotNull(nameof(param));

            // Because of the as cast, an element of another type yields null rather than an
            // exception.
            return AsElement(param) as T;
        }
    }
}
