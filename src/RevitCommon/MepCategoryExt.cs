/*
 * Maps MEP category flags to and from localized category names, and answers two lookups: whether a
 * category counts as round, and which family names belong to it. The Chinese and English constants
 * form parallel sets, one pair per single category, so ConvertToStringChs and ConvertFromStringChs
 * round-trip each single flag. The family-name lookup chooses between MepFamilyNames.CHS and
 * MepFamilyNames.ENU by language, then picks a list by category. Values with no matching case,
 * such as combined flags, throw InvalidOperationException, and every public method is marked
 * obsolete.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RevitCommon {
	public static class MepCategoryExt {

		/// <summary>
		/// Simplified Chinese category names; ConvertFromStringChs compares against these exactly,
		/// so any edit here changes which input strings parse.
		/// </summary>
		public const string CHS_DUCT = "风管";
		public const string CHS_FLEX_DUCT = "软风管";
		public const string CHS_PIPE = "管道";
		public const string CHS_FLEX_PIPE = "软管道";
		public const string CHS_WIRE = "导线";
		public const string CHS_CABLE_TRAY = "电缆桥架";
		public const string CHS_CONDUIT = "线管";
		public const string CHS_DUCT_INSULATION = "风管保温层";
		public const string CHS_PIPE_INSULATION = "管道保温层";
		public const string CHS_DUCT_LINING = "风管内衬";
		public const string CHS_MEP_ANALYTICAL_CONNECTION = "管综分析连接";

		/// <summary>
		/// English names paired one-to-one with the Chinese set; only ConvertToStringEnu uses them,
		/// so no parser accepts them.
		/// </summary>
		public const string ENU_DUCT = "Ducts";
		public const string ENU_FLEX_DUCT = "Flex Ducts";
		public const string ENU_PIPE = "Pipes";
		public const string ENU_FLEX_PIPE = "Flex Pipes";
		public const string ENU_WIRE = "Wires";
		public const string ENU_CABLE_TRAY = "Cable Trays";
		public const string ENU_CONDUIT = "Conduits";
		public const string ENU_DUCT_INSULATION = "Duct Insulations";
		public const string ENU_PIPE_INSULATION = "Pipe Insulations";
		public const string ENU_DUCT_LINING = "Duct Linings";
		public const string ENU_MEP_ANALYTICAL_CONNECTION = "MEP Analytical Connections";

		#region 含有的族与类型
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		public static bool IsRound(MepCategory flag, string mepFmlName) {
			// Pipe and Conduit count as round whatever the family name; Duct depends on the name;
			// every other category, including None, returns false.
			switch (flag) {
				case MepCategory.Pipe:
				case MepCategory.Conduit: {
					return true;
				}case MepCategory.Duct: {
					if (!string.IsNullOrWhiteSpace(mepFmlName)) {
						// Uses an ordinal, case-sensitive comparison with no trimming, so "round
						// duct" or "Round Duct " returns false.
						if (mepFmlName.Equals("圆形风管") || mepFmlName.Equals("Round Duct")) {
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		[DebuggerStepThrough]
		public static IEnumerable<string> GenMepFamilyNames(this MepCategory flag, LanguageType lang = LanguageType.Chinese_Simplified) {
			// None yields null rather than an empty sequence, so callers must check for null.
			if (flag == MepCategory.None) { return null; }
			FamilyNameByCategory tmp;
			// Any language other than Simplified Chinese falls back to the English lists.
			if (lang == LanguageType.Chinese_Simplified) {
				tmp = MepFamilyNames.CHS;
			} else {
				tmp = MepFamilyNames.ENU;
			}
			switch (flag) {
				case MepCategory.Duct: {
					return tmp.DuctFamilies;
				} case MepCategory.Pipe: {
					return tmp.PipeFamilies;
				} case MepCategory.CableTray: {
					return tmp.CableTrayFamilies;
				} case MepCategory.Conduit: {
					return tmp.ConduitFamilies;
				} default: {
					throw new InvalidOperationException("GenMepFamilyNames 方法异常");
				}
			}
		}

		#endregion

		#region 字符串转换与 List 方法

		// 返回 如果 "风管,软风管,管道,软管道,导线,电缆桥架,线管,风管保温层,管道保温层,风管内衬,管综分析连接"
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		public static string ConvertToStringChs(MepCategory flag) {
			switch (flag) {
				// None maps to null; any value not matched below, for example Duct|Pipe, falls to
				// the default case and throws.
				case MepCategory.None: { return null; }
				case MepCategory.Duct: { return CHS_DUCT; }
				case MepCategory.FlexDuct: { return CHS_FLEX_DUCT; }
				case MepCategory.Pipe: { return CHS_PIPE; }
				case MepCategory.FlexPipe: { return CHS_FLEX_PIPE; }
				case MepCategory.Wire: { return CHS_WIRE; }
				case MepCategory.CableTray: { return CHS_CABLE_TRAY; }
				case MepCategory.Conduit: { return CHS_CONDUIT; }
				case MepCategory.DuctInsulation: { return CHS_DUCT_INSULATION; }
				case MepCategory.PipeInsulation: { return CHS_PIPE_INSULATION; }
				case MepCategory.DuctLining: { return CHS_DUCT_LINING; }
				case MepCategory.MepAnalyticalConnection: { return CHS_MEP_ANALYTICAL_CONNECTION; }
				default: {
					throw new InvalidOperationException("不支持复合标志位转换为字符串");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		public static string ConvertToStringEnu(MepCategory flag) {
			// Same mapping as ConvertToStringChs with the English constants, including null for
			// None and a throw for unmatched values.
			switch (flag) {
				case MepCategory.None: { return null; }
				case MepCategory.Duct: { return ENU_DUCT; }
				case MepCategory.FlexDuct: { return ENU_FLEX_DUCT; }
				case MepCategory.Pipe: { return ENU_PIPE; }
				case MepCategory.FlexPipe: { return ENU_FLEX_PIPE; }
				case MepCategory.Wire: { return ENU_WIRE; }
				case MepCategory.CableTray: { return ENU_CABLE_TRAY; }
				case MepCategory.Conduit: { return ENU_CONDUIT; }
				case MepCategory.DuctInsulation: { return ENU_DUCT_INSULATION; }
				case MepCategory.PipeInsulation: { return ENU_PIPE_INSULATION; }
				case MepCategory.DuctLining: { return ENU_DUCT_LINING; }
				case MepCategory.MepAnalyticalConnection: { return ENU_MEP_ANALYTICAL_CONNECTION; }
				default: {
					throw new InvalidOperationException("不支持复合标志位转换为字符串");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		public static MepCategory ConvertFromStringChs(string name) {
			// Null, empty or whitespace input returns None, the reverse of ConvertToStringChs
			// returning null for None.
			if (string.IsNullOrWhiteSpace(name)) { return MepCategory.None; }
			if (name == CHS_DUCT) { return MepCategory.Duct; }
			if (name == CHS_FLEX_DUCT) { return MepCategory.FlexDuct; }
			if (name == CHS_PIPE) { return MepCategory.Pipe; }
			if (name == CHS_FLEX_PIPE) { return MepCategory.FlexPipe; }
			if (name == CHS_WIRE) { return MepCategory.Wire; }
			if (name == CHS_CABLE_TRAY) { return MepCategory.CableTray; }
			if (name == CHS_CONDUIT) { return MepCategory.Conduit; }
			if (name == CHS_DUCT_INSULATION) { return MepCategory.DuctInsulation; }
			if (name == CHS_PIPE_INSULATION) { return MepCategory.PipeInsulation; }
			if (name == CHS_DUCT_LINING) { return MepCategory.DuctLining; }
			if (name == CHS_MEP_ANALYTICAL_CONNECTION) { return MepCategory.MepAnalyticalConnection; }
			// Any other string throws, including the English names: "Ducts" is not recognized.
			throw new InvalidOperationException("name == " + name.ToString());
		}
		#endregion
	}
}
