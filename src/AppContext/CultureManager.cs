/*
 * Maps language identifiers to CultureInfo objects. The static constructor fills a dictionary with
 * one cached CultureInfo per CultureType value, using each enum value as a numeric culture
 * identifier, and the lookup methods read from that dictionary. Separately, GetCulture turns a
 * Revit LanguageType into a new CultureInfo, and GetRevitCulture applies it to the language stored
 * in RevitInfo.
 */
using System.Collections.Generic;

using System.Globalization;

using System.Linq;

using System.Runtime.CompilerServices;

using Autodesk.Revit.ApplicationServices;

namespace AppContext
{
    /// <summary>
    /// 语言环境管理器
    /// </summary>
    public static class CultureManager
    {
        
        private static readonly Dictionary<CultureType, CultureInfo> _supportedCultureDict;
   
        
        static CultureManager()
        {
            _supportedCultureDict = new Dictionary<CultureType, CultureInfo>();
            // Runs once, before any member of the class is used. If any CultureType value is not a
            // culture identifier the system knows, GetCultureInfo throws, the type fails to
            // initialize, and every later use throws TypeInitializationException.
            InitSupportedCutureInfos();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitSupportedCutureInfos()
        {
            var cultures = System.Enum.GetValues(typeof(CultureType));
            foreach (CultureType item in cultures)
            {
                var lcid = (int)item;
                var cultureInfo = CultureInfo.GetCultureInfo(lcid);
                // Add throws on a repeated key, so two enum names sharing one numeric value would
                // stop initialization.
                _supportedCultureDict.Add(item, cultureInfo);
            }
        }
        /// <summary>
        /// 获取所有支持的语言
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CultureInfo[] GetSupportedCultures()
        {
            // Returns a new array on each call, so callers can change it without touching the
            // dictionary. The elements are the read-only cached instances from GetCultureInfo.
            return _supportedCultureDict.Values.ToArray();
        }

        /// <summary>
        /// 获取某种语言
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CultureInfo GetSupportedCulture(CultureType cultureType)
        {
            CultureInfo culture;
            if (!_supportedCultureDict.TryGetValue(cultureType, out culture))
            {
                // Null when the value is not a declared CultureType member, for example an
                // arbitrary integer cast to the enum.
                return null;
            }
            return culture;
        }

        /// <summary>
        /// 简体中文
        /// </summary>
        public static CultureInfo Curlture_zh_CN { get => GetSupportedCulture(CultureType.zh_CN); }





        /// <summary>
        /// 获取与Revit语言相对应的Culture
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CultureInfo GetRevitCulture()
        {
            // Returns null until RevitInfo.LanguageType has been set, because its default,
            // Unknown, falls to the default branch of GetCulture.
            return GetCulture(RevitInfo.LanguageType);
        }

        /// <summary>
        /// 根据Revit语言类型获取culture
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CultureInfo GetCulture(LanguageType languageType)
        {
            // Each call builds a new CultureInfo, unlike the cached ones above. Any language not
            // listed, including Unknown, yields null.
            switch (languageType)
            {
                case LanguageType.English_USA:
                    return new CultureInfo("en-US");
                case LanguageType.German:
                    return new CultureInfo("de-DE");
                case LanguageType.Spanish:
                    return new CultureInfo("es-ES");
                case LanguageType.French:
                    return new CultureInfo("fr-FR");
                case LanguageType.Italian:
                    return new CultureInfo("it-IT");
                case LanguageType.Dutch:
                    return new CultureInfo(1043);
                case LanguageType.Chinese_Simplified:
                    return new CultureInfo("zh-CN");
                case LanguageType.Chinese_Traditional:
                    return new CultureInfo("zh-TW");

                case LanguageType.Japanese:
                    return new CultureInfo("ja-JP");
                case LanguageType.Korean:
                    return new CultureInfo("ko-KR");
                case LanguageType.Russian:
                    return new CultureInfo("ru-RU");
                case LanguageType.Czech:
                    return new CultureInfo("cs-CZ");
                case LanguageType.Polish:
                    return new CultureInfo("pl-PL");
                case LanguageType.Hungarian:
                    return new CultureInfo("hu-HU");
                case LanguageType.Brazilian_Portuguese:
                    return new CultureInfo("pt-BR");
                case LanguageType.English_GB:
                    return new CultureInfo("en-GB");


                default:
                    return null;
            }
        }
    }
}
