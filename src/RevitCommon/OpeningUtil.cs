/*
 * Classifies Revit elements as possible opening hosts (walls, roofs, ceilings, floors, structural
 * columns and framing) or as runs (ducts, pipes, cable trays, conduits). It also maps a run
 * category to the opening pipe kinds that category can stand for. The static constructor fills
 * four fixed sets, one of categories and one of classes for each side, and every check below reads
 * them. An element qualifies only when both its exact runtime class and its built-in category are
 * in the matching pair of sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.Attributes;

namespace RevitCommon
{
    public static class OpeningUtil
    {
        /// <summary>
        /// These are filled once in the static constructor, and the public properties hand out
        /// these same instances.
        /// </summary>
        private static readonly ISet<BuiltInCategory> hostCategories;
        private static readonly ISet<BuiltInCategory> pipeCategories;
        private static readonly ISet<Type> hostTypes;
        private static readonly ISet<Type> pipeTypes;

        static OpeningUtil()
        {
            hostCategories = new HashSet<BuiltInCategory>
            {
                BuiltInCategory.OST_Walls,
                BuiltInCategory.OST_Roofs,
                BuiltInCategory.OST_Ceilings,
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_StructuralColumns,
                BuiltInCategory.OST_StructuralFraming
            };
            pipeCategories = new HashSet<BuiltInCategory>
            {
                BuiltInCategory.OST_DuctCurves,
                BuiltInCategory.OST_PipeCurves,
                BuiltInCategory.OST_CableTray,
                BuiltInCategory.OST_Conduit
            };
            var types = new HashSet<Type>();
            types.Add(typeof(Wall));
            types.Add(typeof(FootPrintRoof));
            types.Add(typeof(ExtrusionRoof));
            types.Add(typeof(Ceiling));
            types.Add(typeof(Floor));
            // FamilyInstance is listed so that structural columns and framing can pass. The
            // category set keeps other family instances, such as doors, from counting as hosts.
            types.Add(typeof(FamilyInstance));
            hostTypes = types;
            types = new HashSet<Type>();
            types.Add(typeof(Duct));
            types.Add(typeof(Pipe));
            types.Add(typeof(CableTray));
            types.Add(typeof(Conduit));
            pipeTypes = types;
        }

        /// <summary>
        /// Callers get the live set, so anything added to or removed from it changes what
        /// MightBeHost and IsHost answer afterwards.
        /// </summary>
        public static ISet<BuiltInCategory> HostCategories
        {
            get
            {
                return hostCategories;
            }
        }

        public static ISet<BuiltInCategory> PipeCategories
        {
            get
            {
                return pipeCategories;
            }
        }

        public static ISet<Type> HostTypes
        {
            get
            {
                return hostTypes;
            }
        }

        public static ISet<Type> PipeTypes
        {
            get
            {
                return pipeTypes;
            }
        }

        public static bool MightBeHost(BuiltInCategory bic)
        {
            return HostCategories.Contains(bic);
        }

        /// <summary>
        /// Matching is by exact type. HashSet compares Type objects by equality, so a class derived
        /// from one listed here is not found.
        /// </summary>
        public static bool MightBeHost(Type type)
        {
            return HostTypes.Contains(type);
        }

        /// <summary>
        /// Both tests must pass. For example, a FamilyInstance in OST_StructuralFraming is a host,
        /// while a Wall checked against OST_Floors is not.
        /// </summary>
        public static bool IsHost(Type type, BuiltInCategory bic)
        {
            return MightBeHost(type) && MightBeHost(bic);
        }

        public static bool IsHost(Element elem)
        {
            // A null element is simply not a host, rather than an error.
            if (elem is null)
            {
                return false;
            }
            var type = elem.GetType();
            var bic = elem.GetBuiltInCategory();
            return IsHost(type, bic);
        }

        public static bool MightBePipe(BuiltInCategory bic)
        {
            return PipeCategories.Contains(bic);
        }

        public static bool MightBePipe(Type type)
        {
            return PipeTypes.Contains(type);
        }

        /// <summary>
        /// For example, a Duct in OST_DuctCurves passes, but a Duct checked against any other
        /// category fails.
        /// </summary>
        public static bool IsPipe(Type type, BuiltInCategory bic)
        {
            return MightBePipe(type) && MightBePipe(bic);
        }

        public static bool IsPipe(Element elem)
        {
            // A null element is simply not a run.
            if (elem is null)
            {
                return false;
            }
            var type = elem.GetType();
            var bic = elem.GetBuiltInCategory();
            return IsPipe(type, bic);
        }

        /// <summary>
        /// A new set is built on each call, so callers may change it freely. A category outside the
        /// four run categories gives an empty set.
        /// </summary>
        public static SortedSet<OpeningPipeType> GetOpeningPipeTypes(BuiltInCategory bic)
        {
            var result = new SortedSet<OpeningPipeType>();
            switch (bic)
            {
                case BuiltInCategory.OST_CableTray:
                    result.Add(OpeningPipeType.CableTray);
                    break;
                case BuiltInCategory.OST_Conduit:
                    result.Add(OpeningPipeType.Conduit);
                    break;
                // A duct category yields two entries, RectDuct and RoundDuct, while each other run
                // category yields exactly one.
                case BuiltInCategory.OST_DuctCurves:
                    result.Add(OpeningPipeType.RectDuct);
                    result.Add(OpeningPipeType.RoundDuct);
                    break;
                case BuiltInCategory.OST_PipeCurves:
                    result.Add(OpeningPipeType.Pipe);
                    break;
            }
            return result;
        }
    }
}
