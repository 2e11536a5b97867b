/*
 * Defines which Revit elements count as hosts (walls, roofs, ceilings, floors, structural columns
 * and framing) and which count as pipes (ducts, pipes, cable trays, conduits). Both are kept as
 * sets of categories and CLR types, built once in the static constructor. Each Might method checks
 * a single set, while IsHost and IsPipe require both the element's runtime type and its category
 * to match. OpeningUpdater copies these sets to build its trigger filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RevitCommon;
// ReSharper disable InconsistentNaming

namespace Detection
{
    /// <summary>
    /// 孔洞相关工具方法与属性。
    /// </summary>
    public static class OpeningUtil
    {
        /// <summary>
        /// 可作为宿主的 BuiltInCategory 集合。
        /// </summary>
        private static readonly ISet<Autodesk.Revit.DB.BuiltInCategory> hostCategories;

        /// <summary>
        /// 可作为管道的 BuiltInCategory 集合。
        /// </summary>
        private static readonly ISet<Autodesk.Revit.DB.BuiltInCategory> pipeCategories;

        /// <summary>
        /// 可作为宿主的类型集合。
        /// </summary>
        private static readonly ISet<Type> hostTypes;

        /// <summary>
        /// 可作为管道的类型集合。
        /// </summary>
        private static readonly ISet<Type> pipeTypes;

        /// <summary>
        /// 可作为宿主的 BuiltInCategory 集合。
        /// </summary>
        public static ISet<Autodesk.Revit.DB.BuiltInCategory> HostCategories => hostCategories;

        /// <summary>
        /// 可作为管道的 BuiltInCategory 集合。
        /// </summary>
        public static ISet<Autodesk.Revit.DB.BuiltInCategory> PipeCategories => pipeCategories;

        /// <summary>
        /// 可作为宿主的类型集合。
        /// </summary>
        public static ISet<Type> HostTypes => hostTypes;

        /// <summary>
        /// 可作为管道的类型集合。
        /// </summary>
        public static ISet<Type> PipeTypes => pipeTypes;

        /// <summary>
        /// 判断一个构件可能是宿主类型。
        /// </summary>
        /// <param name="bic">类别。</param>
        /// <returns>是否可能是宿主。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MightBeHost(Autodesk.Revit.DB.BuiltInCategory bic)
        {
            return HostCategories.Contains(bic);
        }

        /// <summary>
        /// 判断类型可能是宿主类型。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <returns>是否可能是宿主。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MightBeHost(Type type)
        {
            // This is an exact type lookup in a HashSet, so a subclass of a listed type does not
            // match; each roof class therefore has its own entry.
            return HostTypes.Contains(type);
        }

        /// <summary>
        /// 判断一个类型和类别确实是宿主构件类型。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <param name="bic">类别。</param>
        /// <returns>是否是宿主构件类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHost(Type type, Autodesk.Revit.DB.BuiltInCategory bic)
        {
            // Example: a Wall in OST_Walls is a host, and so is a FamilyInstance in
            // OST_StructuralColumns. A FamilyInstance in an unlisted category is not, because it
            // passes only the type check.
            return MightBeHost(type) && MightBeHost(bic);
        }

        /// <summary>
        /// 判断一个构件确实是宿主构件类型。
        /// </summary>
        /// <param name="elem">图元。</param>
        /// <returns>是否是宿主构件类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsHost(Autodesk.Revit.DB.Element elem)
        {
            // A null element returns false instead of throwing.
            if (elem == null)
            {
                return false;
            }

            // GetType gives the runtime class, such as Wall, which is what the type set is matched
            // against.
            var type = elem.GetType();
            var bic = elem.GetBuiltInCategory();
            return IsHost(type, bic);
        }

        /// <summary>
        /// 判断一个类别可能是管类型。
        /// </summary>
        /// <param name="bic">类别。</param>
        /// <returns>是否可能是管类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MightBePipe(Autodesk.Revit.DB.BuiltInCategory bic)
        {
            return PipeCategories.Contains(bic);
        }

        /// <summary>
        /// 判断类型可能是管类型。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <returns>是否可能是管类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool MightBePipe(Type type)
        {
            return PipeTypes.Contains(type);
        }

        /// <summary>
        /// 判断一个类型和类别确实是管类型。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <param name="bic">类别。</param>
        /// <returns>是否是管类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipe(Type type, Autodesk.Revit.DB.BuiltInCategory bic)
        {
            // Fittings are FamilyInstance, which is not in PipeTypes, so IsPipe is false for them.
            return MightBePipe(type) && MightBePipe(bic);
        }

        /// <summary>
        /// 判断一个构件确实是管类型。
        /// </summary>
        /// <param name="elem">图元。</param>
        /// <returns>是否是管类型。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipe(Autodesk.Revit.DB.Element elem)
        {
            if (elem == null)
            {
                return false;
            }

            var type = elem.GetType();
            var bic = elem.GetBuiltInCategory();
            return IsPipe(type, bic);
        }

        /// <summary>
        /// Runs once before the class is first used. The sets are exposed as mutable ISet through
        /// the properties, so a caller that adds to them changes the answers of every method here.
        /// </summary>
        static OpeningUtil()
        {
            hostCategories = new HashSet<Autodesk.Revit.DB.BuiltInCategory>
            {
                Autodesk.Revit.DB.BuiltInCategory.OST_Walls,
                Autodesk.Revit.DB.BuiltInCategory.OST_Roofs,
                Autodesk.Revit.DB.BuiltInCategory.OST_Ceilings,
                Autodesk.Revit.DB.BuiltInCategory.OST_Floors,
                Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns,
                Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming
            };

            pipeCategories = new HashSet<Autodesk.Revit.DB.BuiltInCategory>
            {
                Autodesk.Revit.DB.BuiltInCategory.OST_DuctCurves,
                Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves,
                Autodesk.Revit.DB.BuiltInCategory.OST_CableTray,
                Autodesk.Revit.DB.BuiltInCategory.OST_Conduit
            };

            // FamilyInstance lets column and framing instances pass the type check, and the
            // category set then decides whether they are hosts.
            hostTypes = new HashSet<Type>
            {
                typeof(Autodesk.Revit.DB.Wall),
                typeof(Autodesk.Revit.DB.FootPrintRoof),
                typeof(Autodesk.Revit.DB.ExtrusionRoof),
                typeof(Autodesk.Revit.DB.Ceiling),
                typeof(Autodesk.Revit.DB.Floor),
                typeof(Autodesk.Revit.DB.FamilyInstance)
            };

            pipeTypes = new HashSet<Type>
            {
                typeof(Autodesk.Revit.DB.Mechanical.Duct),
                typeof(Autodesk.Revit.DB.Plumbing.Pipe),
                typeof(Autodesk.Revit.DB.Electrical.CableTray),
                typeof(Autodesk.Revit.DB.Electrical.Conduit)
            };
        }
    }
}
