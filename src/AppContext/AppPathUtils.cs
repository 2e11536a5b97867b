/*
 * Builds the absolute paths the add-in uses for per-user data, license files and installed
 * configuration, by joining base folders from FileUtils with fixed folder and file names. Most
 * getters compute a path on first call, store it in a private static field and return that stored
 * string afterwards; the rest rebuild it with Path.Combine on every call. Getters build on one
 * another: the data chain runs app data, then Soldarix, then NorneRix, then License, then
 * Register.dat, and the roaming chains add a Revit version folder taken from Global.RevitVersion.
 * Only the two app data getters create directories, and only when asked.
 */
using System.IO;


using System.Runtime.CompilerServices;

using Common;

namespace AppContext
{
    /// <summary>
    /// 路径相关实用方法
    /// </summary>
    public static class AppPathUtils
    {
        #region “程序数据”路径相关
        /// <summary>
        /// Cached full path of the main assembly, which lives in the Revit-version app folder
        /// rather than the plain app folder that GetTrialDataFile2 uses.
        /// </summary>
        private static string pMainAssemblyFile;
        /// <summary>
        /// 主程序集文件路径
        /// 格式：(AppDir)\MainApp.dll
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMainAppFile()
        {
            // The paths are joined only while the field is unset. AppInfo.ProductVersion depends
            // on this path to find the file it reads.
            if (pMainAssemblyFile.IsNullOrEmpty())
            {
                pMainAssemblyFile = Path.Combine(FileUtils.GetAppDirWithRevitVersion(), AppInfo.MainAppAssembly);

            }
            return pMainAssemblyFile;
        }

        private static string pSoldarixAppDataDir;

        /// <summary>
        /// Zey的数据路径
        /// 格式 (AppDataDir)\Soldarix
        /// Zey所有产品的数据目录
        /// </summary>
        /// <param name="create">是否创建目录</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSoldarixAppDataDir(bool create = false)
        {
            if (pSoldarixAppDataDir.IsNullOrEmpty())
            {
                // Note the folder name is Soldarix, not the one shown in the summary.
                pSoldarixAppDataDir = System.IO.Path.Combine(FileUtils.GetAppDataDir(), "Soldarix");
            }
            // The create check runs on every call, not just the first, so a later call with create
            // set still makes the folder. Directory.CreateDirectory does nothing if the folder
            // exists, and it also creates any missing parents.
            if (create)
            {
                System.IO.Directory.CreateDirectory(pSoldarixAppDataDir);
            }

            return pSoldarixAppDataDir;
        }



        private static string pNaiveDataDir;

        /// <summary>
        /// Naive的数据目录
        /// 格式 (AppDataDir)\Soldarix\NorneRix
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNaiveAppDataDir(bool create = false)
        {
            if (pNaiveDataDir.IsNullOrEmpty())
            {
                // Built from GetSoldarixAppDataDir without create, giving for example
                // (AppDataDir)\Soldarix\NorneRix. Calling this with create still makes the
                // Soldarix parent, because CreateDirectory builds the whole chain.
                pNaiveDataDir = Path.Combine(GetSoldarixAppDataDir(), "NorneRix");
            }
            if (create)
            {
                Directory.CreateDirectory(pNaiveDataDir);
            }
            return pNaiveDataDir;
        }


        private static string pRegisterFileDir;
        /// <summary>
        /// 获取注册码目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRegisterDir()
        {
            if (pRegisterFileDir.IsNullOrEmpty())
            {
                // Resolves to (AppDataDir)\Soldarix\NorneRix\License. The folder is never created
                // here, so writing a file into it fails with DirectoryNotFoundException unless
                // something has created the folder first.
                pRegisterFileDir = Path.Combine(AppPathUtils.GetNaiveAppDataDir(), "License");
            }
            return pRegisterFileDir;
        }

        private static string pRegisterFile;

        /// <summary>
        /// 获取注册码文件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRegisterFile()
        {
            if (pRegisterFile.IsNullOrEmpty())
            {
                // Full license file path, for example
                // (AppDataDir)\Soldarix\NorneRix\License\Register.dat. GetTrialDataFile1 puts
                // Trial.dat in this same License folder.
                pRegisterFile = Path.Combine(GetRegisterDir(), "Register.dat");
            }
            return pRegisterFile;
        }


        private static string pSoldarixAppRoamingDir;

        /// <summary>
        /// 覆盖安装路径下用来保存的配置数据，注册信息，错误日志等信息，防止覆盖安装
        /// Zey的数据路径
        /// 格式 (RoamingDir)\Soldarix
        /// Zey所有产品的数据目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSoldarixAppRoamingDir()
        {
            if (pSoldarixAppRoamingDir.IsNullOrEmpty())
            {
                // Uses the user's roaming base from FileUtils, which is separate from the app data
                // base used by GetSoldarixAppDataDir. Unlike the app data getters, this never
                // creates the folder.
                pSoldarixAppRoamingDir = Path.Combine(FileUtils.GetUserAppDataRoamingDir(), "Soldarix");
               
            }

            return pSoldarixAppRoamingDir;
        }



        private static string pNaiveAppRoamingDir;

        /// <summary>
        /// Naive的数据目录
        /// 格式 (RoamingDir)\Soldarix\NorneRix
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNaiveAppRoamingDir()
        {
            if (pNaiveAppRoamingDir.IsNullOrEmpty())
            {
                // Roaming counterpart of GetNaiveAppDataDir, for example
                // (RoamingDir)\Soldarix\NorneRix. No folder is created.
                pNaiveAppRoamingDir = Path.Combine(GetSoldarixAppRoamingDir(), "NorneRix");
             
            }
            return pNaiveAppRoamingDir;
        }

        private static string pSoldarixVersionAppRoamingDir;
        /// <summary>
        /// 按Revit版本区分的Naive数据目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNaiveAppVersionRoamingDir()
        {
            if (pSoldarixVersionAppRoamingDir.IsNullOrEmpty())
            {
                // The folder name carries the Revit API version, giving for example Revit2019
                // under the NorneRix roaming folder, so data for different Revit versions stays
                // apart.
                pSoldarixVersionAppRoamingDir = Path.Combine(GetNaiveAppRoamingDir(), "Revit" + Global.RevitVersion.ToString());

            }
            // The stored value keeps the version seen on the first call. RevitVersion is a fixed
            // getter, so later calls would build the same string anyway.
            return pSoldarixVersionAppRoamingDir;
        }


        /// <summary>
        /// Kept apart from pSoldarixAppRoamingDir, so the local and roaming getter chains each
        /// cache their own copy of the path.
        /// </summary>
        private static string pSoldarixAppLocalDir;

        /// <summary>
        /// 安装在覆盖安装路径下，给用户读取的配置信息，可以在安装过程中通过安装路径读取配置
        /// Zey的数据路径
        /// 格式 (RoamingDir)\Soldarix
        /// Zey所有产品的数据目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSoldarixAppLocalDir()
        {
            // This resolves to the same roaming Soldarix folder as GetSoldarixAppRoamingDir, not
            // to a local application data folder.
            if (pSoldarixAppLocalDir.IsNullOrEmpty())
            {
                pSoldarixAppLocalDir =Path.Combine(FileUtils.GetUserAppDataRoamingDir(), "Soldarix");
                
            }

            return pSoldarixAppLocalDir;
        }



        private static string pNaiveAppLocalDir;

        /// <summary>
        /// Naive的数据目录
        /// 格式 (RoamingDir)\Soldarix\NorneRix
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNaiveAppLocalDir()
        {
            if (pNaiveAppLocalDir.IsNullOrEmpty())
            {
                // Because the parent resolves to the roaming base, this gives the same string as
                // GetNaiveAppRoamingDir, for example (RoamingDir)\Soldarix\NorneRix.
                pNaiveAppLocalDir = Path.Combine(GetSoldarixAppLocalDir(), "NorneRix");
             
            }
         
            return pNaiveAppLocalDir;
        }

        private static string pSoldarixVersionAppLocalDir;
        /// <summary>
        /// 按Revit版本区分的Naive数据目录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNaiveAppVersionLocalDir()
        {
            if (pSoldarixVersionAppLocalDir.IsNullOrEmpty())
            {
                // Appends the version folder, giving for example
                // (RoamingDir)\Soldarix\NorneRix\Revit2019, the same result as
                // GetNaiveAppVersionRoamingDir.
                pSoldarixVersionAppLocalDir = Path.Combine(GetNaiveAppLocalDir(), "Revit" + Global.RevitVersion.ToString());

            }
          
            return pSoldarixVersionAppLocalDir;
        }
        #endregion

        #region 配置文件路径相关
        /// <summary>
        /// Cached path of AppConfig.xml inside the installed Config folder from GetConfigDir.
        /// </summary>
        private static string pAppConfigFile;
        /// <summary>
        /// 应用程序设置
        /// </summary>
        public static string AppConfigFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (pAppConfigFile.IsNullOrEmpty())
                {
                    pAppConfigFile = Path.Combine(AppPathUtils.GetConfigDir(), "AppConfig.xml");
                }
                return pAppConfigFile;
            }
        }


        private static string pGuiConfigFile;

        /// <summary>
        /// 外观相关设置
        /// </summary>
        public static string GuiConfigFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Uses IsNullOrWhiteSpace as its unset test, where the other getters use
                // IsNullOrEmpty. After the first call the field holds a full path ending in
                // GuiConfig.xml.
                if (pGuiConfigFile.IsNullOrWhiteSpace())
                {
                    pGuiConfigFile = Path.Combine(AppPathUtils.GetConfigDir(), "GuiConfig.xml");
                }
                return pGuiConfigFile;
            }
        }

        /// <summary>
        /// 资源路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResourcesDir()
        {
            // Not cached: each call asks FileUtils for the versioned app folder again and joins
            // the names afresh.
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Resources");
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetConfigDir()
        {
            // Config is the parent of AppConfig.xml, GuiConfig.xml, Ribbon.xml, DebugRibbon.xml
            // and the Collision folder, so moving it moves all of them.
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Config");
        }

        /// <summary>
        /// 碰撞文件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCollisionDir()
        {
            return Path.Combine(GetConfigDir(), "Collision");
        }

        private static string pCategoryFile;

        /// <summary>
        /// 图元类别配置文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCategoryFile()
        {
            if (pCategoryFile.IsNullOrEmpty())
            {
                // Depends on GetRulesDir, so the category file always sits in the Rules folder,
                // for example (AppDir)\Rules\Category.csv, where (AppDir) is the versioned app
                // folder.
                pCategoryFile = Path.Combine(GetRulesDir(), "Category.csv");
            }
            return pCategoryFile;
        }

        /// <summary>
        /// 内置过滤器路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFiltersDir()
        {
            // Filters and BuiltInFilters are sibling folders directly under the versioned app
            // folder, and neither path is cached.
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Filters");
        }


        /// <summary>
        /// 预置过滤器路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBuiltInFiltersDir()
        {
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "BuiltInFilters");
        }

        private static string pRulesDir;

        /// <summary>
        /// 规则库路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRulesDir()
        {
            if (pRulesDir.IsNullOrEmpty())
            {
                pRulesDir = Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Rules");
            }

            return pRulesDir;
        }

        /// <summary>
        /// 支持的承载主体类别文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSupportedCategoriesFile()
        {
            // Not cached itself, but it reuses the cached Rules folder, so it sits next to
            // Category.csv.
            return Path.Combine(GetRulesDir(), "SupportedCategories.txt");
        }

        /// <summary>
        /// 开洞路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOpeningDir()
        {
            // The Opening folder is the parent of DefaultOpenings.xml, PipeND.csv, ConduitND.csv
            // and SizeSteps.xml. Each of those getters rejoins its path on every call.
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Opening");
        }

        /// <summary>
        /// 默认开洞设置文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDefaultOpeningsFile()
        {
            return Path.Combine(GetOpeningDir(), "DefaultOpenings.xml");
        }

        /// <summary>
        /// 管道查表文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPipeLookupTableFile()
        {
            return Path.Combine(GetOpeningDir(), "PipeND.csv");
        }

        /// <summary>
        /// 电线套管查表文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetConduitLookupTableFile()
        {
            return Path.Combine(GetOpeningDir(), "ConduitND.csv");
        }


        /// <summary>
        /// 按尺寸大小换算的设置文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSizeStepsFile()
        {
            return Path.Combine(GetOpeningDir(), "SizeSteps.xml");
        }

        /// <summary>
        /// 选项卡路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRibbonConfigFile()
        {
            return Path.Combine(GetConfigDir(), "Ribbon.xml");
        }

        /// <summary>
        /// 调试选项卡路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDebugRibbonConfigFile()
        {
            return Path.Combine(GetConfigDir(), "DebugRibbon.xml");
        }

        /// <summary>
        /// Holds the Video folder path that GetVideoDir returns.
        /// </summary>
        private static string pVideoUrlXml;

        /// <summary>
        /// 视频路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVideoDir()
        {
            if (pVideoUrlXml.IsNullOrEmpty())
            {
                pVideoUrlXml = Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "Video");
            }
            return pVideoUrlXml;
        }

        /// <summary>
        /// 共享参数文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSharedParametersFile()
        {
            // The shared parameter file sits directly in the versioned app folder, not under
            // Config.
            return Path.Combine(FileUtils.GetAppDirWithRevitVersion(), "SharedParameters.txt");
        }

        private static string pTrialDataFile1;

        /// <summary>
        /// 试用数据(NaiveAppDataDir)\License
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTrialDataFile1()
        {
            if (pTrialDataFile1.IsNullOrEmpty())
            {
                // The three-part Path.Combine gives
                // (AppDataDir)\Soldarix\NorneRix\License\Trial.dat, which is inside the folder
                // GetRegisterDir returns.
                pTrialDataFile1 = Path.Combine(GetNaiveAppDataDir(), "License", "Trial.dat");
            }
            return pTrialDataFile1;
        }
        private static string pTrialDataFile2;

        /// <summary>
        /// 安装目录下试用数据文件路径
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTrialDataFile2()
        {
            if (pTrialDataFile2.IsNullOrEmpty())
            {
                // Uses FileUtils.GetAppDir, not GetAppDirWithRevitVersion, so this trial file
                // lives under License in the plain install folder, for example
                // (AppDir)\License\Trial.dat.
                pTrialDataFile2 = Path.Combine(FileUtils.GetAppDir(), "License", "Trial.dat");
            }
            return pTrialDataFile2;
        }

        #endregion



    }
}
