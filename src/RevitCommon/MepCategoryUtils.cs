/*
 * Maps MepCategory flag values to Simplified Chinese or English display names and back, to Revit
 * element classes, to built-in categories and to lists of MepFamily values. ToString walks
 * SingleCategories and tests each bit against the input, so a combined value becomes several names
 * joined by " | ", while FromString recognises only one name at a time. ToTypes and
 * ToBuiltInCategories instead walk every declared enum member and use IsSet, so a member counts
 * only when all its bits are present. GetMepCategory goes the other way, from a live Revit curve
 * element to a single enum value.
 */
namespace RevitCommon
{
   using System.Collections.Generic;
   using System.Text;
   using Autodesk.Revit.DB;
   using Autodesk.Revit.ApplicationServices;

   /// <summary>
   /// MEP类别枚举值对应的Revit类型、内建类别、常规族的通用接口类
   /// </summary>
   public static class MepCategoryUtils
   {
      /// <summary>
      /// 简体中文GUI无：无
      /// </summary>
      public const string CHS_NONE = "无";

      /// <summary>
      /// 简体中文GUI类别：风管
      /// </summary>
      public const string CHS_DUCT = "风管";

      /// <summary>
      /// 简体中文GUI类别：软风管
      /// </summary>
      public const string CHS_FLEX_DUCT = "软风管";

      /// <summary>
      /// 简体中文GUI类别：管道
      /// </summary>
      public const string CHS_PIPE = "管道";

      /// <summary>
      /// 简体中文GUI类别：软管道
      /// </summary>
      public const string CHS_FLEX_PIPE = "软管道";

      /// <summary>
      /// 简体中文GUI类别：导线
      /// </summary>
      public const string CHS_WIRE = "导线";

      /// <summary>
      /// 简体中文GUI类别：电缆桥架
      /// </summary>
      public const string CHS_CABLE_TRAY = "电缆桥架";

      /// <summary>
      /// 简体中文GUI类别：线管
      /// </summary>
      public const string CHS_CONDUIT = "线管";

      /// <summary>
      /// 简体中文GUI类别：风管保温层
      /// </summary>
      public const string CHS_DUCT_INSULATION = "风管保温层";

      /// <summary>
      /// 简体中文GUI类别：管道保温层
      /// </summary>
      public const string CHS_PIPE_INSULATION = "管道保温层";

      /// <summary>
      /// 简体中文GUI类别：风管内衬
      /// </summary>
      public const string CHS_DUCT_LINING = "风管内衬";

      /// <summary>
      /// 简体中文GUI类别：管综分析连接
      /// </summary>
      public const string CHS_MEP_ANALYTICAL_CONNECTION = "管综分析连接";

      /// <summary>
      /// 英文GUI类别：None
      /// </summary>
      public const string ENU_NONE = "None";

      /// <summary>
      /// 英文GUI类别：Duct
      /// </summary>
      public const string ENU_DUCT = "Ducts";

      /// <summary>
      /// 英文GUI类别：Flex Duct
      /// </summary>
      public const string ENU_FLEX_DUCT = "Flex Ducts";

      /// <summary>
      /// 英文GUI类别：Pipe
      /// </summary>
      public const string ENU_PIPE = "Pipes";

      /// <summary>
      /// 英文GUI类别：Flex Pipe
      /// </summary>
      public const string ENU_FLEX_PIPE = "Flex Pipes";

      /// <summary>
      /// 英文GUI类别：Wire
      /// </summary>
      public const string ENU_WIRE = "Wires";

      /// <summary>
      /// 英文GUI类别：Cable Tray
      /// </summary>
      public const string ENU_CABLE_TRAY = "Cable Trays";

      /// <summary>
      /// 英文GUI类别：Conduit
      /// </summary>
      public const string ENU_CONDUIT = "Conduits";

      /// <summary>
      /// 英文GUI类别：Duct Insulation
      /// </summary>
      public const string ENU_DUCT_INSULATION = "Duct Insulations";

      /// <summary>
      /// 英文GUI类别：Pipe Insulation
      /// </summary>
      public const string ENU_PIPE_INSULATION = "Pipe Insulations";

      /// <summary>
      /// 英文GUI类别：Duct Lining
      /// </summary>
      public const string ENU_DUCT_LINING = "Duct Linings";

      /// <summary>
      /// 英文GUI类别：MEP Analytical Connection
      /// </summary>
      public const string ENU_MEP_ANALYTICAL_CONNECTION = "MEP Analytical Connections";

      /// <summary>
      /// These are the members that ToString tests one by one, each paired with its own name
      /// constant. The set holds no composite member such as RegularMep, so ToString always reports
      /// a combined value through these parts.
      /// </summary>
      internal static HashSet<MepCategory> SingleCategories { get; } = new HashSet<MepCategory>
      {
            MepCategory.None,
            MepCategory.Duct,
            MepCategory.FlexDuct,
            MepCategory.Pipe,
            MepCategory.FlexPipe,
            MepCategory.Wire,
            MepCategory.CableTray,
            MepCategory.Conduit,
            MepCategory.DuctInsulation,
            MepCategory.PipeInsulation,
            MepCategory.DuctLining,
            MepCategory.MepAnalyticalConnection
      };

      /// <summary>
      /// 将枚举值转换为字符串
      /// </summary>
      /// <param name="ctgr">枚举值</param>
      /// <param name="lang">语言</param>
      /// <returns>转换后的字符串</returns>
      public static string ToString(MepCategory ctgr, LanguageType lang)
      {
         var result = (StringBuilder)null;
         // Only Simplified Chinese and the two English variants are handled; any other language
         // falls out of the switch to the exception at the end.
         switch (lang)
         {
            case LanguageType.Chinese_Simplified:
               result = new StringBuilder();
               foreach (var c in SingleCategories)
               {
                  // A member matches when it shares any bit with ctgr, not only when all its bits
                  // are set, which differs from IsSet. For example, Duct combined with Pipe passes
                  // at both Duct and Pipe and yields two names, such as "Ducts | Pipes" in
                  // English, in the set's enumeration order.
                  if ((ctgr & c) != 0)
                  {
                     // The separator is added only before the second and later names, so a single
                     // match carries no " | ".
                     if (result.Length > 0) result.Append(" | ");
                     switch (c)
                     {
                        case MepCategory.Duct: result.Append(CHS_DUCT); break;
                        case MepCategory.FlexDuct: result.Append(CHS_FLEX_DUCT); break;
                        case MepCategory.Pipe: result.Append(CHS_PIPE); break;
                        case MepCategory.FlexPipe: result.Append(CHS_FLEX_PIPE); break;
                        case MepCategory.Wire: result.Append(CHS_WIRE); break;
                        case MepCategory.CableTray: result.Append(CHS_CABLE_TRAY); break;
                        case MepCategory.Conduit: result.Append(CHS_CONDUIT); break;
                        case MepCategory.DuctInsulation: result.Append(CHS_DUCT_INSULATION); break;
                        case MepCategory.PipeInsulation: result.Append(CHS_PIPE_INSULATION); break;
                        case MepCategory.DuctLining: result.Append(CHS_DUCT_LINING); break;
                        case MepCategory.MepAnalyticalConnection: result.Append(CHS_MEP_ANALYTICAL_CONNECTION); break;
                        default: break;
                     }
                  }
               }
               // When nothing matched, the none text is returned instead of an empty string, for
               // example "无" for a value that has none of these bits.
               if (result.Length <= 0) result.Append(CHS_NONE);
               return result.ToString();
            // US and British English share the same plural names.
            case LanguageType.English_USA:
            case LanguageType.English_GB:
               result = new StringBuilder();
               foreach (var c in SingleCategories)
               {
                  if ((ctgr & c) != 0)
                  {
                     if (result.Length > 0) result.Append(" | ");
                     switch (c)
                     {
                        case MepCategory.Duct: result.Append(ENU_DUCT); break;
                        case MepCategory.FlexDuct: result.Append(ENU_FLEX_DUCT); break;
                        case MepCategory.Pipe: result.Append(ENU_PIPE); break;
                        case MepCategory.FlexPipe: result.Append(ENU_FLEX_PIPE); break;
                        case MepCategory.Wire: result.Append(ENU_WIRE); break;
                        case MepCategory.CableTray: result.Append(ENU_CABLE_TRAY); break;
                        case MepCategory.Conduit: result.Append(ENU_CONDUIT); break;
                        case MepCategory.DuctInsulation: result.Append(ENU_DUCT_INSULATION); break;
                        case MepCategory.PipeInsulation: result.Append(ENU_PIPE_INSULATION); break;
                        case MepCategory.DuctLining: result.Append(ENU_DUCT_LINING); break;
                        case MepCategory.MepAnalyticalConnection: result.Append(ENU_MEP_ANALYTICAL_CONNECTION); break;
                        default: break;
                     }
                  }
               }
               // As in the Chinese branch, an empty result becomes "None".
               if (result.Length <= 0) result.Append(ENU_NONE);
               return result.ToString();
         }
         // Reached only for a language other than the three handled above.
         throw new System.NotSupportedException("不支持的语言类型：" + lang.ToString());
      }

      /// <summary>
      /// 将枚举值转换为字符串
      /// </summary>
      /// <param name="ctgrs">枚举值</param>
      /// <param name="lang">语言</param>
      /// <returns>转换后的字符串列表</returns>
      public static IEnumerable<string> ToString(IEnumerable<MepCategory> ctgrs, LanguageType lang)
      {
         // The list is built eagerly, one string per input in input order. A combined value still
         // yields one joined string, and a null sequence fails at the foreach.
         var result = new List<string>();
         foreach (var ctgr in ctgrs)
         {
            result.Add(ToString(ctgr, lang));
         }
         return result;
      }

      /// <summary>
      /// 从中文或英文的MEP类别枚举清单中返回对应的值
      /// </summary>
      /// <param name="str">字符串</param>
      /// <returns>转换后的MEP类别枚举</returns>
      public static MepCategory FromString(string str)
      {
         // Null, empty or whitespace-only text yields None instead of an exception.
         if (string.IsNullOrWhiteSpace(str)) return MepCategory.None;
         // Matching is exact and case-sensitive against the plural English names and the Chinese
         // names. So "Duct", or "Ducts" with surrounding spaces, falls through to None. A joined
         // string such as "Ducts | Pipes" from ToString is not split, so it also yields None.
         switch (str)
         {
            case ENU_DUCT:
            case CHS_DUCT:
               return MepCategory.Duct;
            case ENU_FLEX_DUCT:
            case CHS_FLEX_DUCT:
               return MepCategory.FlexDuct;
            case ENU_PIPE:
            case CHS_PIPE:
               return MepCategory.Pipe;
            case ENU_FLEX_PIPE:
            case CHS_FLEX_PIPE:
               return MepCategory.FlexPipe;
            case ENU_WIRE:
            case CHS_WIRE:
               return MepCategory.Wire;
            case ENU_CABLE_TRAY:
            case CHS_CABLE_TRAY:
               return MepCategory.CableTray;
            case ENU_CONDUIT:
            case CHS_CONDUIT:
               return MepCategory.Conduit;
            case ENU_DUCT_INSULATION:
            case CHS_DUCT_INSULATION:
               return MepCategory.DuctInsulation;
            case ENU_PIPE_INSULATION:
            case CHS_PIPE_INSULATION:
               return MepCategory.PipeInsulation;
            case ENU_DUCT_LINING:
            case CHS_DUCT_LINING:
               return MepCategory.DuctLining;
            case ENU_MEP_ANALYTICAL_CONNECTION:
            case CHS_MEP_ANALYTICAL_CONNECTION:
               return MepCategory.MepAnalyticalConnection;
            // Unknown text, including "None" and "无", maps to None without an error. A misspelt
            // name therefore looks the same as an intended none.
            default:
               return MepCategory.None;
         }
      }

      /// <summary>
      /// 将字符串列表（中文或英文的MEP类别枚举清单)
      /// </summary>
      /// <param name="strs">字符串列表</param>
      /// <returns>转换后的MEP类别枚举的列表</returns>
      public static IEnumerable<MepCategory> FromString(IEnumerable<string> strs)
      {
         // The list is built eagerly, one enum value per input string, keeping the input order.
         var result = new List<MepCategory>();
         foreach (var str in strs)
         {
            result.Add(FromString(str));
         }
         return result;
      }

      /// <summary>
      /// 根据枚举值的类型，判断是否存在指定的类型
      /// </summary>
      /// <param name="val">枚举值</param>
      /// <param name="test">要判断的枚举值类型</param>
      /// <returns>是否存在的判断</returns>
      [System.Diagnostics.DebuggerStepThrough]
      public static bool IsSet(this MepCategory val, MepCategory test)
      {
         // Returns true only when every bit of test is in val; a test value with no bits always
         // passes. For example, val = Duct|Pipe gives true for a test of Duct, but false for a
         // test of Duct|Wire, because Wire is missing.
         return (val & test) == test;
      }

      /// <summary>
      /// 从MEP管道Revit类型中获取对应的枚举值
      /// </summary>
      /// <param name="elem">管道对象</param>
      /// <returns>查找到的MEP类型枚举</returns>
      [System.Diagnostics.DebuggerStepThrough]
      public static MepCategory GetMepCategory(MEPCurve elem)
      {
         // A null element or one that is no longer valid gives None before any type check is made.
         if (elem is null || !elem.IsValidObject) return MepCategory.None;
         // The checks run in this order, and the first class that matches decides the result.
         if (elem is Autodesk.Revit.DB.Mechanical.Duct) return MepCategory.Duct;
         if (elem is Autodesk.Revit.DB.Mechanical.FlexDuct) return MepCategory.FlexDuct;
         if (elem is Autodesk.Revit.DB.Plumbing.Pipe) return MepCategory.Pipe;
         if (elem is Autodesk.Revit.DB.Plumbing.FlexPipe) return MepCategory.FlexPipe;
         if (elem is Autodesk.Revit.DB.Electrical.Wire) return MepCategory.Wire;
         if (elem is Autodesk.Revit.DB.Electrical.CableTray) return MepCategory.CableTray;
         if (elem is Autodesk.Revit.DB.Electrical.Conduit) return MepCategory.Conduit;
         if ((object)elem is Autodesk.Revit.DB.Mechanical.DuctInsulation) return MepCategory.DuctInsulation;
         if ((object)elem is Autodesk.Revit.DB.Plumbing.PipeInsulation) return MepCategory.PipeInsulation;
         if ((object)elem is Autodesk.Revit.DB.Mechanical.DuctLining) return MepCategory.DuctLining;
         if ((object)elem is MEPAnalyticalConnection) return MepCategory.MepAnalyticalConnection;
         // Any other MEPCurve subclass throws InvalidCastException rather than returning None.
         throw new System.InvalidCastException();
      }

      /// <summary>
      /// 从普通MEP管道类别枚举值得到对应的管道类型列表
      /// </summary>
      /// <param name="ctgr">类别枚举值</param>
      /// <returns>管道类型列表</returns>
      [System.Diagnostics.DebuggerStepThrough]
      public static IEnumerable<System.Type> ToTypes(this MepCategory ctgr)
      {
         var result = new List<System.Type>();
         // Walks every declared member of the enum, not only the single-bit ones, and keeps each
         // member whose bits are all in ctgr. Composite members that pass reach the default case
         // and add nothing.
         foreach (MepCategory val in System.Enum.GetValues(typeof(MepCategory)))
         {
            if (MepCategoryUtils.IsSet(ctgr, val))
            {
               // Only Duct, Pipe, CableTray and Conduit map to a class. Flex, wire, insulation,
               // lining and analytical members are dropped, so ToTypes(Wire) is an empty list.
               switch (val)
               {
                  case MepCategory.Duct: result.Add(typeof(Autodesk.Revit.DB.Mechanical.Duct)); break;
                  case MepCategory.Pipe: result.Add(typeof(Autodesk.Revit.DB.Plumbing.Pipe)); break;
                  case MepCategory.CableTray: result.Add(typeof(Autodesk.Revit.DB.Electrical.CableTray)); break;
                  case MepCategory.Conduit: result.Add(typeof(Autodesk.Revit.DB.Electrical.Conduit)); break;
                  default: break;
               }
            }
         }
         return result;
      }

      /// <summary>
      /// 从MEP类别枚举值得到管道对应的内建类别列表
      /// </summary>
      /// <param name="ctgr">类别枚举值</param>
      /// <returns>内建类别列表</returns>
      [System.Diagnostics.DebuggerStepThrough]
      public static IEnumerable<BuiltInCategory> ToBuiltInCategories(MepCategory ctgr)
      {
         var result = new List<BuiltInCategory>();
         // Uses the same all-bits test as ToTypes, so a member is added only when ctgr contains
         // every one of its bits.
         foreach (MepCategory val in System.Enum.GetValues(typeof(MepCategory)))
         {
            if (MepCategoryUtils.IsSet(ctgr, val))
            {
               switch (val)
               {
                  case MepCategory.Duct: result.Add(BuiltInCategory.OST_DuctCurves); break;
                  case MepCategory.FlexDuct: result.Add(BuiltInCategory.OST_FlexDuctCurves); break;
                  case MepCategory.Pipe: result.Add(BuiltInCategory.OST_PipeCurves); break;
                  case MepCategory.FlexPipe: result.Add(BuiltInCategory.OST_FlexPipeCurves); break;
                  case MepCategory.Wire: result.Add(BuiltInCategory.OST_Wire); break;
                  case MepCategory.CableTray: result.Add(BuiltInCategory.OST_CableTray); break;
                  case MepCategory.Conduit: result.Add(BuiltInCategory.OST_Conduit); break;
                  case MepCategory.DuctInsulation: result.Add(BuiltInCategory.OST_DuctInsulations); break;
                  case MepCategory.PipeInsulation: result.Add(BuiltInCategory.OST_PipeInsulations); break;
                  case MepCategory.DuctLining: result.Add(BuiltInCategory.OST_DuctLinings); break;
                  // MepAnalyticalConnection has no case here, so a value made only of it yields an
                  // empty list.
                  default: break;
               }
            }
         }
         return result;
      }

      /// <summary>
      /// 根据MEP类别枚举值得到管道类别对应的常规族类型列表
      /// </summary>
      /// <param name="ctgr">类别枚举值</param>
      /// <returns>常规族类型列表</returns>
      public static IEnumerable<MepFamily> GetFamilies(MepCategory ctgr)
      {
         // Switches on the exact value rather than its bits. A combination such as Duct with Pipe
         // is therefore not split and throws; only the six single members listed and RegularMep
         // are accepted.
         switch (ctgr)
         {
            case MepCategory.Duct:
               // Each call builds a new list, so a caller may change the result without affecting
               // later calls.
               return new List<MepFamily>
               {
                     MepFamily.RoundDuct,
                     MepFamily.OvalDuct,
                     MepFamily.RectangularDuct
               };
            case MepCategory.FlexDuct:
               return new List<MepFamily>
               {
                     MepFamily.FlexDuctRound,
                     MepFamily.FlexDuctRectangular,
               };
            case MepCategory.Pipe:
               return new List<MepFamily>
               {
                     MepFamily.PipeTypes
               };
            case MepCategory.FlexPipe:
               return new List<MepFamily>
               {
                     MepFamily.FlexPipeTypes
               };
            case MepCategory.CableTray:
               return new List<MepFamily>
               {
                     MepFamily.CableTrayWithFittings,
                     MepFamily.CableTrayWithoutFittings
               };
            case MepCategory.Conduit:
               return new List<MepFamily>
               {
                     MepFamily.ConduitWithFittings,
                     MepFamily.ConduitWithoutFittings
               };
            // Gathers the duct, pipe, cable tray and conduit lists through the single-member
            // cases, giving 3 + 1 + 2 + 2 = 8 families. Flex duct and flex pipe families are not
            // included.
            case MepCategory.RegularMep:
               var result = new List<MepFamily>();
               result.AddRange(GetFamilies(MepCategory.Duct));
               result.AddRange(GetFamilies(MepCategory.Pipe));
               result.AddRange(GetFamilies(MepCategory.CableTray));
               result.AddRange(GetFamilies(MepCategory.Conduit));
               return result;
            // Wire, the insulation and lining members, MepAnalyticalConnection and None all end
            // here with NotImplementedException.
            default:
               throw new System.NotImplementedException("不支持的MEP类别：" + ctgr.ToString());
         }
      }
   }
}
