/*
 * Maps MEP curve family values to and from display names in two languages, sorts them into
 * categories and into round or non-round shapes, and queries a Revit document for the curve types
 * of one family. ToString chooses the ENU_ names for the two English language types and the CHS_
 * names for every other language. FromString accepts a name from either set, so a name produced by
 * ToString in any language parses back to the same family. GetMepCurveTypes relies on ToString:
 * the language decides which exact family name the document filter must match. The two static
 * family sets are shared and exposed through properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using Common;

namespace RevitCommon
{
    public static class MepFamilyUtils
    {
        #region 字符串常量
        /// <summary>
        /// Names that ToString returns for any language other than the two English ones. Each CHS_
        /// value pairs with the ENU_ constant of the same suffix, and FromString maps both members
        /// of a pair to one family.
        /// </summary>
        public const string CHS_UNDEFINED = "未定义";
        public const string CHS_ROUND_DUCT = "圆形风管";
        public const string CHS_OVAL_DUCT = "椭圆形风管";
        public const string CHS_RECTANGULAR_DUCT = "矩形风管";
        public const string CHS_FLEX_DUCT_ROUND = "圆形软风管";
        public const string CHS_FLEX_DUCT_RECTANGULAR = "矩形软风管";
        public const string CHS_PIPE = "管道类型";
        public const string CHS_FLEX_PIPE = "圆形软管";
        public const string CHS_CONDUIT_WITH_FITTINGS = "带配件的线管";
        public const string CHS_CONDUIT_WITHOUT_FITTINGS = "无配件的线管";
        public const string CHS_CABLE_TRAY_WITH_FITTINGS = "带配件的电缆桥架";
        public const string CHS_CABLE_TRAY_WITHOUT_FITTINGS = "无配件的电缆桥架";

        /// <summary>
        /// English names, used only for English_USA and English_GB. They are also the exact strings
        /// GetMepCurveTypes compares against family names, so editing one changes which document
        /// types are found.
        /// </summary>
        public const string ENU_UNDEFINED = "Undefined";
        public const string ENU_ROUND_DUCT = "Round Duct";
        public const string ENU_OVAL_DUCT = "Oval Duct";
        public const string ENU_RECTANGULAR_DUCT = "Rectangular Duct";
        public const string ENU_FLEX_DUCT_ROUND = "Flex Duct Round";
        public const string ENU_FLEX_DUCT_RECTANGULAR = "Flex Duct Rectangular";
        public const string ENU_PIPE = "Pipe Types";
        public const string ENU_FLEX_PIPE = "Flex Pipe Round";
        public const string ENU_CONDUIT_WITH_FITTINGS = "Conduit with Fittings";
        public const string ENU_CONDUIT_WITHOUT_FITTINGS = "Conduit without Fittings";
        public const string ENU_CABLE_TRAY_WITH_FITTINGS = "Cable Tray with Fittings";
        public const string ENU_CABLE_TRAY_WITHOUT_FITTINGS = "Cable Tray without Fittings";
        #endregion

        #region 族集合
        /// <summary>
        /// The eleven families that ToString, GetCategory and IsRound each handle by name.
        /// Undefined is not included.
        /// </summary>
        private static readonly HashSet<MepFamily> builtInFamilies = new HashSet<MepFamily>
        {
            MepFamily.RoundDuct,
            MepFamily.OvalDuct,
            MepFamily.RectangularDuct,
            MepFamily.FlexDuctRound,
            MepFamily.FlexDuctRectangular,
            MepFamily.PipeTypes,
            MepFamily.FlexPipeTypes,
            MepFamily.ConduitWithFittings,
            MepFamily.ConduitWithoutFittings,
            MepFamily.CableTrayWithFittings,
            MepFamily.CableTrayWithoutFittings
        };
        /// <summary>
        /// The built-in set without the three flexible families (FlexDuctRound,
        /// FlexDuctRectangular, FlexPipeTypes). That leaves eight: the rigid duct, pipe, conduit
        /// and cable tray families.
        /// </summary>
        private static readonly HashSet<MepFamily> regularFamilies = new HashSet<MepFamily>
        {
            MepFamily.RoundDuct,
            MepFamily.OvalDuct,
            MepFamily.RectangularDuct,
            MepFamily.PipeTypes,
            MepFamily.ConduitWithFittings,
            MepFamily.ConduitWithoutFittings,
            MepFamily.CableTrayWithFittings,
            MepFamily.CableTrayWithoutFittings
        };
        #endregion

        #region 属性定义
        /// <summary>
        /// Returns the static set instance itself rather than a copy, so an Add or Remove by any
        /// caller changes the set every later caller sees.
        /// </summary>
        public static HashSet<MepFamily> BuiltInFamilies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return builtInFamilies; }
        }

        /// <summary>
        /// Same sharing as BuiltInFamilies: the returned set is the static field itself.
        /// </summary>
        public static HashSet<MepFamily> RegularFamilies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return regularFamilies; }
        }
        #endregion

        /// <summary>
        /// 输出带语言的字符串
        /// </summary>
        /// <param name="fml"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString(MepFamily fml, LanguageType lang)
        {
            // Language only chooses between two name tables. English_USA and English_GB get ENU_
            // names, and every other LanguageType falls to the default branch and gets CHS_ names.
            switch (lang)
            {
                case LanguageType.English_USA:
                case LanguageType.English_GB:
                    switch (fml)
                    {
                        case MepFamily.RoundDuct:
                            return ENU_ROUND_DUCT;
                        case MepFamily.OvalDuct:
                            return ENU_OVAL_DUCT;
                        case MepFamily.RectangularDuct:
                            return ENU_RECTANGULAR_DUCT;
                        case MepFamily.FlexDuctRound:
                            return ENU_FLEX_DUCT_ROUND;
                        case MepFamily.FlexDuctRectangular:
                            return ENU_FLEX_DUCT_RECTANGULAR;
                        case MepFamily.PipeTypes:
                            return ENU_PIPE;
                        case MepFamily.FlexPipeTypes:
                            return ENU_FLEX_PIPE;
                        case MepFamily.ConduitWithFittings:
                            return ENU_CONDUIT_WITH_FITTINGS;
                        case MepFamily.ConduitWithoutFittings:
                            return ENU_CONDUIT_WITHOUT_FITTINGS;
                        case MepFamily.CableTrayWithFittings:
                            return ENU_CABLE_TRAY_WITH_FITTINGS;
                        case MepFamily.CableTrayWithoutFittings:
                            return ENU_CABLE_TRAY_WITHOUT_FITTINGS;
                        // Undefined and any unlisted value yield the undefined name instead of
                        // throwing, unlike GetCategory and IsRound.
                        default:
                            return ENU_UNDEFINED;
                    }

                default:
                    switch (fml)
                    {
                        case MepFamily.RoundDuct:
                            return CHS_ROUND_DUCT;
                        case MepFamily.OvalDuct:
                            return CHS_OVAL_DUCT;
                        case MepFamily.RectangularDuct:
                            return CHS_RECTANGULAR_DUCT;
                        case MepFamily.FlexDuctRound:
                            return CHS_FLEX_DUCT_ROUND;
                        case MepFamily.FlexDuctRectangular:
                            return CHS_FLEX_DUCT_RECTANGULAR;
                        case MepFamily.PipeTypes:
                            return CHS_PIPE;
                        case MepFamily.FlexPipeTypes:
                            return CHS_FLEX_PIPE;
                        case MepFamily.ConduitWithFittings:
                            return CHS_CONDUIT_WITH_FITTINGS;
                        case MepFamily.ConduitWithoutFittings:
                            return CHS_CONDUIT_WITHOUT_FITTINGS;
                        case MepFamily.CableTrayWithFittings:
                            return CHS_CABLE_TRAY_WITH_FITTINGS;
                        case MepFamily.CableTrayWithoutFittings:
                            return CHS_CABLE_TRAY_WITHOUT_FITTINGS;
                        default:
                            return CHS_UNDEFINED;
                    }
            }
        }

        /// <summary>
        /// 从字符串中输出对应的族枚举
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MepFamily FromString(string str)
        {
            // Null, empty and whitespace-only input return Undefined before the switch. Any other
            // input must match a constant exactly, because a string switch compares
            // case-sensitively. So "round duct", or a name with trailing spaces, also ends as
            // Undefined.
            if (string.IsNullOrWhiteSpace(str))
            {
                return MepFamily.Undefined;
            }

            // Both languages share one switch, so the caller need not know which language produced
            // the name. For example, ToString(MepFamily.PipeTypes, English_USA) gives "Pipe
            // Types", which maps back to PipeTypes here. The undefined names are not listed; they
            // reach the default branch and also give Undefined.
            switch (str)
            {
                case CHS_ROUND_DUCT:
                case ENU_ROUND_DUCT:
                    return MepFamily.RoundDuct;
                case CHS_OVAL_DUCT:
                case ENU_OVAL_DUCT:
                    return MepFamily.OvalDuct;
                case CHS_RECTANGULAR_DUCT:
                case ENU_RECTANGULAR_DUCT:
                    return MepFamily.RectangularDuct;
                case CHS_FLEX_DUCT_ROUND:
                case ENU_FLEX_DUCT_ROUND:
                    return MepFamily.FlexDuctRound;
                case CHS_FLEX_DUCT_RECTANGULAR:
                case ENU_FLEX_DUCT_RECTANGULAR:
                    return MepFamily.FlexDuctRectangular;
                case CHS_PIPE:
                case ENU_PIPE:
                    return MepFamily.PipeTypes;
                case CHS_FLEX_PIPE:
                case ENU_FLEX_PIPE:
                    return MepFamily.FlexPipeTypes;
                case CHS_CONDUIT_WITH_FITTINGS:
                case ENU_CONDUIT_WITH_FITTINGS:
                    return MepFamily.ConduitWithFittings;
                case CHS_CONDUIT_WITHOUT_FITTINGS:
                case ENU_CONDUIT_WITHOUT_FITTINGS:
                    return MepFamily.ConduitWithoutFittings;
                case CHS_CABLE_TRAY_WITH_FITTINGS:
                case ENU_CABLE_TRAY_WITH_FITTINGS:
                    return MepFamily.CableTrayWithFittings;
                case CHS_CABLE_TRAY_WITHOUT_FITTINGS:
                case ENU_CABLE_TRAY_WITHOUT_FITTINGS:
                    return MepFamily.CableTrayWithoutFittings;
                default:
                    return MepFamily.Undefined;
            }
        }

        /// <summary>
        /// 输出带语言的字符串列表
        /// </summary>
        /// <param name="fmls"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> ToString(IEnumerable<MepFamily> fmls, LanguageType lang)
        {
            fmls.AssertNotNull(nameof(fmls));
            var list = new List<string>();
            // One entry is produced per input, in enumeration order, with duplicates kept. Unknown
            // values become the undefined name of the chosen language rather than being dropped.
            foreach (var fml in fmls)
            {
                list.Add(ToString(fml, lang));
            }

            return list;
        }

        /// <summary>
        /// 从字符串列表中输出对应的族枚举
        /// </summary>
        /// <param name="strs"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MepFamily> FromString(IEnumerable<string> strs)
        {
            strs.AssertNotNull(nameof(strs));
            var list = new List<MepFamily>();
            // Each string is parsed by the single-string overload. Null or unmatched entries stay
            // in the result as Undefined, so the output count equals the input count.
            foreach (var str in strs)
            {
                list.Add(FromString(str));
            }

            return list;
        }

        /// <summary>
        /// 输出族枚举类
        /// </summary>
        /// <param name="fml"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MepCategory GetCategory(MepFamily fml)
        {
            // Undefined maps to None instead of throwing; only values outside the listed cases
            // throw. Round, oval and rectangular ducts share Duct, and the with/without-fittings
            // variants share CableTray or Conduit.
            switch (fml)
            {
                case MepFamily.Undefined:
                    return MepCategory.None;
                case MepFamily.RoundDuct:
                case MepFamily.OvalDuct:
                case MepFamily.RectangularDuct:
                    return MepCategory.Duct;
                case MepFamily.FlexDuctRound:
                case MepFamily.FlexDuctRectangular:
                    return MepCategory.FlexDuct;
                case MepFamily.PipeTypes:
                    return MepCategory.Pipe;
                case MepFamily.FlexPipeTypes:
                    return MepCategory.FlexPipe;
                case MepFamily.CableTrayWithFittings:
                case MepFamily.CableTrayWithoutFittings:
                    return MepCategory.CableTray;
                case MepFamily.ConduitWithFittings:
                case MepFamily.ConduitWithoutFittings:
                    return MepCategory.Conduit;
                default:
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(fml), fml.ToString());
            }
        }

        /// <summary>
        /// 获得某个MEP族下的所有类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fml"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MEPCurveType> GetMepCurveTypes(Document doc, MepFamily fml, LanguageType lang)
        {
            // The family name is taken in the requested language and compared exactly below. A
            // document whose family names are in the other language therefore yields an empty
            // list. For Undefined the name is still computed, but the class switch throws before
            // any query runs.
            var shortFamName = ToString(fml, lang);

            //Family名的过滤器
            var paraId = new ElementId(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
            var paraVal = new ParameterValueProvider(paraId);
            var paraCmp = new FilterStringEquals();
            // The final true makes the comparison case-sensitive, and FilterStringEquals requires
            // the whole family name to match.
            var rule = new FilterStringRule(paraVal, paraCmp, shortFamName, true);
            var paraFltr = new ElementParameterFilter(rule);

            //类名的过滤器
            ElementClassFilter clsFltr = null;
            // The class filter limits results to the Revit type class of the family's category, so
            // a type from another category that shares the family name is excluded. Every branch
            // names an MEPCurveType subclass, which keeps the Cast below valid.
            switch (fml)
            {
                case MepFamily.RoundDuct:
                case MepFamily.OvalDuct:
                case MepFamily.RectangularDuct:
                    clsFltr = new ElementClassFilter(typeof(DuctType));
                    break;
                case MepFamily.FlexDuctRound:
                case MepFamily.FlexDuctRectangular:
                    clsFltr = new ElementClassFilter(typeof(FlexDuctType));
                    break;
                case MepFamily.PipeTypes:
                    clsFltr = new ElementClassFilter(typeof(PipeType));
                    break;
                case MepFamily.FlexPipeTypes:
                    clsFltr = new ElementClassFilter(typeof(FlexPipeType));
                    break;
                case MepFamily.CableTrayWithFittings:
                case MepFamily.CableTrayWithoutFittings:
                    clsFltr = new ElementClassFilter(typeof(CableTrayType));
                    break;
                case MepFamily.ConduitWithFittings:
                case MepFamily.ConduitWithoutFittings:
                    clsFltr = new ElementClassFilter(typeof(ConduitType));
                    break;
                default:
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(fml), fml.ToString());
            }

            //and门过滤器（类名和族名过滤器进行and操作）
            var andFltr = new LogicalAndFilter(clsFltr, paraFltr);

            //集合收集器
            var collector = new FilteredElementCollector(doc);
            // Both filters are applied together in one pass over the document. Because the class
            // filters name type classes, only types are returned, never placed instances.
            return collector.WherePasses(andFltr).Cast<MEPCurveType>().ToList();

        }

        /// <summary>
        /// 判断某个族是否为圆形
        /// </summary>
        /// <param name="fml"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRound(this MepFamily fml)
        {
            // Conduit counts as round and cable tray as not round, regardless of fittings; oval
            // duct is grouped with the non-round families. Undefined is not listed and throws, so
            // callers must handle it first.
            switch (fml)
            {
                case MepFamily.RoundDuct:
                case MepFamily.FlexDuctRound:
                case MepFamily.PipeTypes:
                case MepFamily.FlexPipeTypes:
                case MepFamily.ConduitWithFittings:
                case MepFamily.ConduitWithoutFittings:
                    return true;
                case MepFamily.OvalDuct:
                case MepFamily.RectangularDuct:
                case MepFamily.FlexDuctRectangular:
                case MepFamily.CableTrayWithFittings:
                case MepFamily.CableTrayWithoutFittings:
                    return false;
                default:
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(fml), fml.ToString());
            }
        }
    }
}
