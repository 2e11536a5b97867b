/*
 * Guards method arguments of Revit types by throwing an ArgumentException whose message comes from
 * Locale.Exceptions and whose ParamName is the name the caller passes. ArgumentHelper holds the
 * checks as static methods. ArgumentHelperExtensions wraps each one as an extension, so a caller
 * can write arg.AssertNotNullAndValid(nameof(arg)), and it forwards the generic null and emptiness
 * checks to Common.ArgumentHelper. The checks keep no state and can be called in any order; each
 * returns normally only when the argument passes.
 */
using System;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Colors = Autodesk.Revit.DB.Color;

namespace RevitCommon
{
    /// <summary>
    /// 使用ArgumentHelper主要好处：① 统一不同应用场合的参数验证；
    /// ② 简化方法内的参数验证代码，由静态方法处理；③ 在遇到异常时，统一报出正确的参数异常信息。
    /// </summary>
    public static class ArgumentHelper
    {
        /// <summary>
        /// Rejects both a null reference and ElementId.InvalidElementId, so an id that refers to no
        /// element fails here rather than inside a later Revit call.
        /// </summary>
        public static void AssertNotNullAndValid(ElementId arg, string argName)
        {
            if (arg == null || arg == ElementId.InvalidElementId)
                throw new ArgumentException(message: Locale.Exceptions.ElementIdEmpty,
                    paramName: argName);
        }

        /// <summary>
        /// IsValidObject turns false once the underlying Revit object can no longer be used, for
        /// example after the element is deleted, so a stale reference fails here.
        /// </summary>
        public static void AssertNotNullAndValid(Element arg, string argName)
        {
            if (arg == null || !arg.IsValidObject)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }

        public static void AssertNotNullAndValid(ElemWrap arg, string argName)
        {
            if (arg == null || !arg.IsValid)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }

        /// <summary>
        /// This check has a different name from the other overloads. The Document extension below
        /// maps onto it, so both spellings run the same null and IsValidObject check.
        /// </summary>
        public static void AssertNotNullOrInvalid(Document arg, string argName)
        {
            if (arg == null || !arg.IsValidObject)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }

        /// <summary>
        /// Null and invalid views are checked in two separate steps, but both raise the same
        /// exception with the same message.
        /// </summary>
        public static void AssertNotNullAndValid(UIView arg, string argName)
        {
            if (arg == null)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);

            if (!arg.IsValidObject)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }

        public static void AssertNotNullAndValid(BoundingBoxXYZ arg, string argName)
        {
            if (arg == null || arg.IsEmpty())
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }

        /// <summary>
        /// A Revit Color reports IsValid as false when it holds no valid color value, and that case
        /// fails just like null.
        /// </summary>
        public static void AssertNotNullAndValid(Colors arg, string argName)
        {
            if (arg == null || !arg.IsValid)
                throw new ArgumentException(message: Locale.Exceptions.ElementEmpty,
                    paramName: argName);
        }
    }

    public static class ArgumentHelperExtensions
    {
        /// <summary>
        /// The generic checks, for calls written ArgumentHelperExtensions.AssertNotNull(x, "x")
        /// inside RevitCommon; they forward to Common.ArgumentHelper. They are not extension
        /// methods, so x.AssertNotNull("x") stays bound to Common.ArgumentHelperExtensions.
        /// </summary>
        public static void AssertNotNull<T>(T arg, string argName)
        {
            Common.ArgumentHelper.AssertNotNull(arg, argName);
        }

        /// <summary>
        /// Extension form for files that import only RevitCommon. Where Common is imported as well,
        /// Common.ArgumentHelperExtensions.AssertNotNull&lt;T&gt; is the better match, so the two
        /// never clash; both throw the same ArgumentNullException.
        /// </summary>
        public static void AssertNotNull(this object arg, string argName)
        {
            Common.ArgumentHelper.AssertNotNull(arg, argName);
        }

        /// <summary>
        /// Forwards to Common.ArgumentHelper, which decides what counts as empty. These two are
        /// plain static methods, not extensions.
        /// </summary>
        public static void AssertNotNullOrEmpty(string arg, string argName)
        {
            Common.ArgumentHelper.AssertNotNullOrEmpty(arg, argName);
        }

        public static void AssertNotNullOrEmpty<T>(System.Collections.Generic.IEnumerable<T> arg, string argName)
        {
            Common.ArgumentHelper.AssertNotNullOrEmpty(arg, argName);
        }

        /// <summary>
        /// Each extension from here down only passes its argument and name on to the matching
        /// ArgumentHelper check, so the behaviour is defined in one place.
        /// </summary>
        public static void AssertNotNullAndValid(this ElementId arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }

        public static void AssertNotNullAndValid(this Element arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }

        public static void AssertNotNullAndValid(this ElemWrap arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }

        /// <summary>
        /// The Document extension keeps the AssertNotNullAndValid name used for every other type
        /// while calling AssertNotNullOrInvalid.
        /// </summary>
        public static void AssertNotNullAndValid(this Document arg, string argName)
        {
            ArgumentHelper.AssertNotNullOrInvalid(arg, argName: argName);
        }

        public static void AssertNotNullAndValid(this UIView arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }

        public static void AssertNotNullAndValid(this BoundingBoxXYZ arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }

        public static void AssertNotNullAndValid(this Colors arg, string argName)
        {
            ArgumentHelper.AssertNotNullAndValid(arg, argName: argName);
        }
    }
}
