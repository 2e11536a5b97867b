/*
 * Holds process-wide access to the running Revit application, its active document and the
 * plug-in's configuration. The application objects form a chain in which each property derives
 * from the previous one and yields null as soon as a link is missing. The static constructor loads
 * both config files the first time any Workspace member is touched, so AppConfig and GuiConfig are
 * set before other code reads them.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon
{
    public static class Workspace
    {
        #region 静态属性

        /// <summary>
        /// 主线程调度器，创建窗体时用到，防止Revit API线程中创建窗体报错：
        /// 调用线程无法访问此对象，因为另一个线程拥有该对象
        /// </summary>
        public static System.Windows.Threading.Dispatcher MainDispatcher { get; set; }

        /// <summary>
        /// 应用程序控制器
        /// </summary>
        public static UIControlledApplication UiCtrlApp { get; set; }

        /// <summary>
        /// Set through the UiApp setter. While it stays null, the getter derives a UIApplication
        /// from UiCtrlApp on every read, without caching it.
        /// </summary>
        private static UIApplication _uiApp;

        /// <summary>
        /// UI应用程序
        /// </summary>
        public static UIApplication UiApp
        {
            get
            {
                if (_uiApp != null)
                    return _uiApp;

                var ctrlApp = UiCtrlApp;
                if (ctrlApp == null)
                    return null;

                return UIControlledApplicationExt.GetUIApplication(ctrlApp);
            }
            set { _uiApp = value; }
        }

        /// <summary>
        /// 应用程序
        /// </summary>
        public static Application App => UiApp?.Application;

        /// <summary>
        /// UI文档
        /// </summary>
        public static UIDocument UiDoc => UiApp?.ActiveUIDocument;

        /// <summary>
        /// 文档
        /// </summary>
        public static Document Doc => UiDoc?.Document;

        /// <summary>
        /// Null while no application is available, through the same null-propagating chain.
        /// </summary>
        public static string VersionNumber => App?.VersionNumber;

        #endregion 静态属性

        #region 静态方法

        /// <summary>
        /// Scans the open documents and returns the first whose Guid, read through
        /// DocInfoManager.TryGetGuid, equals docGuid. Documents without a readable Guid are
        /// skipped, and null means no match.
        /// </summary>
        public static Document GetDocument(Guid docGuid)
        {
            docGuid.AssertNotEmpty(nameof(docGuid));

            foreach (Document doc in App.Documents)
            {
                Guid guid;
                var isGetGuid = DocInfoManager.TryGetGuid(doc, out guid);
                if (isGetGuid && guid == docGuid)
                    return doc;
            }
            return null;
        }

        #endregion 静态方法

        #region 配置

        public static AppConfig AppConfig {get; set; }
        public static GuiConfig GuiConfig { get; set; }

        static Workspace()
        {
            load_app_config();
            load_gui_config();
        }

        /// <summary>
        /// A missing file, or any exception thrown while loading it, falls through to the default
        /// configuration, which is then saved.
        /// </summary>
        static void load_app_config()
        {
            var path = AppContext.AppPathUtils.AppConfigFile;
            var isExist = System.IO.File.Exists(path);
            if (isExist)
            {
                try
                {
                    AppConfig = AppConfig.Load(path);
                    return;
                }
                catch (Exception)
                {
                }
            }

            AppConfig = AppConfig.Default;
            AppConfig.Save();
        }

        /// <summary>
        /// Follows the same load-or-default-and-save steps as load_app_config, for the GUI settings
        /// file.
        /// </summary>
        static void load_gui_config()
        {
            var path = AppContext.AppPathUtils.GuiConfigFile;
            var isExist = System.IO.File.Exists(path);
            if (isExist)
            {
                try
                {
                    GuiConfig = GuiConfig.Load(path);
                    return;
                }
                catch (Exception)
                {
                }
            }

            GuiConfig = GuiConfig.Default;
            GuiConfig.Save();
        }

        #endregion 配置

        #region 窗口


        /// <summary>
        /// Both window members forward to static members of RevitNativeWindow.
        /// </summary>
        public static RevitNativeWindow RevitWindow => RevitNativeWindow.RevitWindow;

        public static IntPtr RevitWindowHandle => RevitNativeWindow.RevitWindowHandle;

        #endregion
    }
}
