/*
 * Supplies product-level facts: the fixed main assembly file name, and the product version read
 * from that file's version resource. ProductVersion asks AppPathUtils for the full path, which is
 * itself built from MainAppAssembly, so the two classes call into each other.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace AppContext
{
    /// <summary>
    /// 表示关于产品的信息的静态类
    /// </summary>
    public static class AppInfo
    {
        private static readonly string mainAppAssembly = "MainUi.dll";
        private static string productVersion;

        /// <summary>
        /// 主入口程序集(MainApp)
        /// </summary>
        public static string MainAppAssembly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mainAppAssembly;
            }
        }

        /// <summary>
        /// 程序的版本(a.b.c.d), FileVersion, ProductVersion 相同。
        /// 版本号规则：
        /// 零：试用版，没有安装包。
        /// 一：正式版;
        /// 二：更改安装语言。
        /// 三：第三方部署平台集成。
        /// </summary>
        public static string ProductVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Read once and kept. FileVersionInfo.GetVersionInfo throws if the file is
                // missing, and if the file has no product version the field stays null, so the
                // file is read again on the next call.
                if (productVersion == null)
                {
                    var file = AppPathUtils.GetMainAppFile();
                    productVersion = FileVersionInfo.GetVersionInfo(file).ProductVersion;
                }
                return productVersion;
            }
        }
    }
}
