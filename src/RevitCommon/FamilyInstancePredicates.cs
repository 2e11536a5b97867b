/*
 * Classifies a family instance as an MEP fitting in two ways. The first four predicates assert
 * that the instance is non-null and valid, then compare its built-in category with one fitting
 * category each. The rest read the instance's part type through GetMepPartType and test it against
 * a fixed set of PartType values, with no assertion. Each predicate stands alone, so they can be
 * called in any order. The part-type sets overlap: Unfold counts as both a transition and a union.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class FamilyInstancePredicates
    {
        #region 风管管件类型判断

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsDuctFitting(this FamilyInstance instance)
        {
            // The assertion runs before the category lookup, so a null or invalid instance is
            // rejected rather than read. A valid instance of any other category simply yields
            // false.
            instance.AssertNotNullAndValid(nameof(instance));

            return instance.GetBuiltInCategory() == BuiltInCategory.OST_DuctFitting;
        }

        #endregion 风管管件类型判断

        #region 水管管件类型判断

        /// <summary> 判断是否为管路管件。 </summary>
        /// <param name="famInstance">管路管件。</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPipeFitting(this FamilyInstance famInstance)
        {
            // Same guard as the duct check. Only OST_PipeFitting returns true, so pipes and pipe
            // accessories give false.
            famInstance.AssertNotNullAndValid(nameof(famInstance));

            var builtInCategory = famInstance.GetBuiltInCategory();

            return builtInCategory == BuiltInCategory.OST_PipeFitting;
        }

        #endregion 水管管件类型判断

        #region 电缆桥架管件类型判断

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsCableTrayFitting(this FamilyInstance famInstance)
        {
            // Guard first, then a single category comparison. Cable tray and conduit fittings are
            // separate categories, so neither matches the other's check.
            famInstance.AssertNotNullAndValid(nameof(famInstance));

            return famInstance.GetBuiltInCategory() == BuiltInCategory.OST_CableTrayFitting;
        }

        #endregion 电缆桥架管件类型判断

        #region 电气导管管件类型判断

        /// <summary> 载入的族实例，是否为导管管件？ </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsConduitFitting(this FamilyInstance famInstance)
        {
            famInstance.AssertNotNullAndValid(nameof(famInstance));
            return famInstance.GetBuiltInCategory() == BuiltInCategory.OST_ConduitFitting;
        }

        #endregion 电气导管管件类型判断

        #region 三通管件判断

        /// <summary> 参数 famInstance 是否为机电管道三通管件。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepTee(this FamilyInstance famInstance)
        {
            // Grouping is by part type rather than category. A duct tap, box lateral, junction or
            // wye returns true alongside a plain tee, and any other part type, including
            // Undefined, returns false.
            var partType = famInstance.GetMepPartType();

            switch (partType)
            {
                case PartType.Tee:
                case PartType.DuctTap:
                case PartType.BoxLateral:
                case PartType.Junction:
                case PartType.Wye:
                    return true;
                default:
                    return false;
            }
        }

        #endregion 三通管件判断

        #region 弯管管件的判断

        /// <summary> 参数 famInstance 是否为机电管道弯管管件。 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepElbow(this FamilyInstance famInstance)
        {
            // Early and late offsets, corner elbows, radius bends and Vanezero all count as
            // elbows. Every other part type falls to the default and returns false.
            var partType = famInstance.GetMepPartType();

            switch (partType)
            {
                case PartType.Elbow:
                case PartType.Earlyoffset:
                case PartType.Lateoffset:
                case PartType.Cornerelbow:
                case PartType.Radiusbend:
                case PartType.Vanezero:
                    return true;
                default:
                    return false;
            }
        }

        #endregion 弯管管件的判断

        #region 过渡件判断

        /// <summary> 管件是否为机电管到过渡管件。 </summary>
        public static bool IsMepTransition(this FamilyInstance famInstance)
        {
            // Unfold is also in the union set below, so an instance of that part type passes both
            // IsMepTransition and IsMepUnion. A caller testing several predicates may get more
            // than one match.
            var partType = famInstance.GetMepPartType();

            switch (partType)
            {
                case PartType.Transition:
                case PartType.Unfold:
                case PartType.BoxReduction:
                    return true;

                default:
                    return false;
            }
        }

        #endregion 过渡件判断

        #region 活接头判断

        /// <summary> 管件是否为机电管道活接头。 </summary>
        public static bool IsMepUnion(this FamilyInstance famInstance)
        {
            var partType = famInstance.GetMepPartType();
            switch (partType)
            {
                case PartType.Union:
                case PartType.Unfold:
                case PartType.BoxUpstand:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary> 管件是否为管道法兰。 </summary>
        public static bool IsPlumbingFlange(this FamilyInstance famInstance)
        {
            // Only the Flange part type matches, and Flange is not in the union set above.
            var partType = famInstance.GetMepPartType();
            return partType == PartType.Flange;
        }

        #endregion 活接头判断

        #region 机电管道 Tap, Cap, Cross 管件

        /// <summary> 判断管件是否为机电管道 Tap 管件。 </summary>
        public static bool IsMepTap(this FamilyInstance famInstance)
        {
            var partType = famInstance.GetMepPartType();
            // Both adjustable and perpendicular taps count. DuctTap is not in this set and returns
            // false here; it is grouped with the tees instead.
            return partType == PartType.TapAdjustable || partType == PartType.TapPerpendicular;
        }

        /// <summary> 判断管件是否为机电管道 Cap 管件。 </summary>
        public static bool IsMepCap(this FamilyInstance famInstance)
        {
            var partType = famInstance.GetMepPartType();
            return partType == PartType.Cap || partType == PartType.BoxClosure;
        }

        /// <summary> 判断管件是否为机电管道 Cross 管件。 </summary>
        public static bool IsMepCross(this FamilyInstance famInstance)
        {
            var partType = famInstance.GetMepPartType();
            // Besides the cross types, Crossover, Pressurefitting and Doubleoffset also return
            // true, so a double offset is a cross in this classification rather than an elbow.
            switch (partType)
            {
                case PartType.Cross:
                case PartType.BoxCross:
                case PartType.Crossover:
                case PartType.Pressurefitting:
                case PartType.Doubleoffset:
                    return true;
                default:
                    return false;
            }
        }

        #endregion 机电管道 Tap, Cap, Cross 管件
    }
}
