/*
 * Stores the Revit application language for the rest of the add-in to read. It starts as Unknown,
 * for which CultureManager.GetCulture returns null, so it must be set before a Revit culture is
 * requested.
 */
using System.Runtime.CompilerServices;

using Autodesk.Revit.ApplicationServices;

namespace AppContext
{
    /// <summary>
    /// Revit实用功能
    /// </summary>
    public static class RevitInfo
    {
        #region 通用信息
        private static LanguageType languageType = LanguageType.Unknown;

        /// <summary>
        /// RevitApp语言
        /// </summary>
        public static LanguageType LanguageType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return languageType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                languageType = value;
            }
        }
        #endregion
    }
}
