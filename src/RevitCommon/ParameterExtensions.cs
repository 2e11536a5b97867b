/*
 * Wraps ParameterUtils' conversions of a Parameter's stored value to bool, color and element,
 * forwarding each call unchanged so that type checks and errors come from ParameterUtils.
 */
using Autodesk.Revit.DB;

namespace RevitCommon {
    public static class ParameterExtensions {
        public static bool AsBool(this Parameter param) {
            return ParameterUtils.AsBool(param);
        }

        public static Color AsColor(this Parameter param) {
            return ParameterUtils.AsColor(param);
        }

        public static Element AsElement(Parameter param) {
            return ParameterUtils.AsElement(param);
        }

        public static T AsElement<T>(this Parameter param) where T : Element {
            return ParameterUtils.AsElement<T>(param);
        }
    }
}
