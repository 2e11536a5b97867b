/*
 * Revit add-in entry point that sets up the plug-in when Revit starts and takes it down on exit.
 * OnStartup stores the controlled application, creates the command aid and caches the UI language,
 * and initialises the MVVM Light dispatcher before any WPF use. It then gives the opening updater
 * its id and registers Revit events. After that it builds the ribbon, registers the analysis dock
 * pane and the external event helper, and registers the opening updater only when the config
 * enables linkage. OnShutdown unregisters the events, stops logging and the console, and saves the
 * GUI config.
 */
using System;
using System.Windows.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Detection;
using GalaSoft.MvvmLight.Threading;
using RevitCommon;
using RevitCommon.Ribbon;
using UiCommon;

namespace MainUi
{
    public class MainEntry : IExternalApplication
    {
        public const string PACK_URI_PREFIX = "pack://application:,,,/ImageRes;component/";
        /// <summary>
        /// 主 Ribbon 界面的按钮包。
        /// </summary>
        private static CmdAid _Aid;
        /// <summary>
        /// Revit 的界面显示语言。
        /// </summary>
        private static LanguageType _Language;


        /// <summary>
        /// 生成当前执行 Assembly 的 Uri 前半部分。
        /// </summary>
        /// <param name="path">文件路径。</param>
        /// <returns>生成后的 Uri。</returns>
        public static string GenPackUriExecutingAssembly(string path)
        {
            // Unlike PACK_URI_PREFIX, which names the ImageRes assembly, this prefix names MainUi
            // itself; path is appended exactly as given.
            return "pack://application:,,,/MainUi;component/" + path;
        }
        /// <summary>
        /// 运行主程序的工具。
        /// </summary>
        public static CmdAid Aid
        {
            get => _Aid;
            private set => _Aid = value;
        }

        public static LanguageType Language
        {
            get => _Language;
            private set => _Language = value;
        }



        public Result OnShutdown(UIControlledApplication application)
        {
            RevitEventManager.UnregisterStart(application);

            // 卸载时关闭日志界面
            Logger.Shutdown();
            ConsoleManager.Hide();

            Workspace.GuiConfig.Save();
            return Result.Succeeded;
        }


        public Result OnStartup(UIControlledApplication app)
        {
            Workspace.UiCtrlApp = app;
            Aid = new CmdAid(app);
            Language = Aid.CtrlApp.Language;
            double ver = double.Parse(Aid.CtrlApp.VersionNumber);
            
            // 使用 WPF 前注册调度器。
            DispatcherHelper.Initialize();

            // The updater id pairs the add-in id with the updater's fixed Guid, and it must be set
            // before Register is called further down.
            Singleton<OpeningUpdater>.Instance.UpdaterId = new UpdaterId(
                Aid.UiApp.ActiveAddInId, OpeningUpdater.UpdaterGuid);
            
            // 注册 Revit 事件
            RevitEventManager.RegisterStart(app);
            
            // 创建 Ribbon 界面。
            try
            {
                // A ribbon failure only shows a dialog, so startup still continues and returns
                // Succeeded.
                CreateRibbonInterface();
            }
            catch (Exception)
            { 
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("创建 Ribbon 界面失败。");
                TaskDialog.Show(Locale.Application.AppName, sb.ToString());
            }

            // 注册 DockablePane
            RegisterDockableFrame();
            
            // 初始化交互外部事件句柄。
            Logger.Trace("检查分析停靠面板注册。");

            Singleton<ExternalEventHelper>.Instance.Init();

            // 初始化开洞单元的变化更新器并检查基础开洞按钮状态。
            if (Workspace.AppConfig.OpeningLinkage)
            {
                Singleton<OpeningUpdater>.Instance.Register();
            }
            else
            {
                // With linkage off the updater is never registered, so the toggle button is shown
                // unchecked to match.
                RibbonManager.OpeningLinkageButton.SetChecked(false);
            }

            // 记录程序调度程序。
            Workspace.MainDispatcher = Dispatcher.CurrentDispatcher;
            
            return Result.Succeeded;
        }


        /// <summary>
        /// 创建 Ribbon 界面。
        /// </summary>
        private static void CreateRibbonInterface()
        {
            RibbonManager.ShowDefaultRibbon(Aid.UiCtrlApp);
            RibbonManager.ShowDebugRibbon(Aid.UiCtrlApp);
        }


        /// <summary>
        /// 注册检查分析停靠窗口。
        /// </summary>
        private static void RegisterDockableFrame()
        {
            // Width and MinWidth are set to the same value, so the pane opens at its narrowest
            // allowed size. The pane id comes from the shared app context, so visibility handlers
            // can match against it.
            var detectPane = GuiCommon.MvvmLightUtil.NewWpfElementEntry<DetectPane>();
            detectPane.MinWidth = 245;
            detectPane.Width = 245;
            Aid.UiCtrlApp.RegisterDockablePane(AppContext.Global.DetectPaneId,
                "管线综合排布分析", detectPane);
        }
    }
}
