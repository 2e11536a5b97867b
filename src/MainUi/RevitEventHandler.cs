/*
 * Static handlers for Revit application, document and UI events, with per-document state keyed by
 * the document's Guid. The open and create handlers give each project document a Guid, run
 * upgrades, build the opening cache and the AVF locate cache, and make sure both AVF styles exist.
 * The closing handler removes the results, caches and highlights held under that Guid.
 * DocumentChanged keeps the opening cache in step with added and deleted elements, but it is
 * skipped while _duringOpening is set. Pane and updater events keep the ribbon toggle buttons in
 * step with the actual state.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common;
using Detection;
using RevitCommon;
using Facilities.Upgrade;
using RevitCommon.Ribbon;
using GalaSoft.MvvmLight.Messaging;
using MainUi.Detection;
using MainUi.ViewModel;
using UiCommon;
using FileUtils = Common.FileUtils;

namespace MainUi
{
    /// <summary>
    /// 其它类应该通过注册方式处理 <see cref="RevitEventHandler"/> 所发布的 Revit 事件。
    /// </summary>
    public static class RevitEventHandler
    {
        /// <summary>
        /// Set only while create/open setup runs. The finally blocks reset it even when setup
        /// throws, so a failure cannot leave change tracking switched off.
        /// </summary>
        private static bool _duringOpening;

        /// <summary>
        /// Assembly resolve handler that loads one of four listed assemblies from the directory
        /// GetAppDirWithRevitVersion returns. A requested name matches when it contains the listed
        /// text.
        /// </summary>
        public static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;
            var dir = FileUtils.GetAppDirWithRevitVersion();
            string assemblyPath = null;

            
            // 如果使用到了 GalaSoft.MvvmLight.Platform 中的 DispatcherHelper，需要解决这个问题。如果改用 WPF 的进程调度
            // 工具就不会有这样的问题。而且尽量保证 GalaSoft.MvvmLight.Platform 不被引用可以减少程序体积。
            if (args.Name.Contains("GalaSoft.MvvmLight.Platform", true))
            {
                assemblyPath = Path.Combine(dir, @"GalaSoft.MvvmLight.Platform.dll");
                if (File.Exists(assemblyPath))
                    assembly = Assembly.LoadFrom(assemblyPath);
            }
            else if (args.Name.Contains("UiCommon,", true))
            {
                // The trailing comma limits the match to this simple name: "UiCommon, Version=..."
                // contains "UiCommon," but "UiCommonExtra, ..." does not.
                assemblyPath = Path.Combine(dir, @"UiCommon.dll");
                if (File.Exists(assemblyPath))
                    assembly = Assembly.LoadFrom(assemblyPath);
            }
            else if (args.Name.Contains("ImageRes,", true))
            {
                assemblyPath = Path.Combine(dir, @"ImageRes.dll");
                if (File.Exists(assemblyPath))
                    assembly = Assembly.LoadFrom(assemblyPath);
            }
            else if (args.Name.Contains("MvvmDialogs", true))
            {
                assemblyPath = Path.Combine(dir, @"MvvmDialogs.dll");
                if (File.Exists(assemblyPath))
                    assembly = Assembly.LoadFrom(assemblyPath);
            }

            // Returns null for any other name, or when the file is missing, which leaves
            // resolution to other handlers or to the runtime's normal failure.
            return assembly;
        }

        /// <summary>
        /// 停靠面板显示状态变更时。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
        {
            // Events from other panes are ignored; only the analysis pane drives the stored
            // visibility flag and the ribbon toggle.
            if (e.PaneId != AppContext.Global.DetectPaneId)
                return;

            AppContext.Global.ResultPaneVisible = e.DockableFrameShown;
            RefreshResultPaneButtonState();
        }

        /// <summary>
        /// 创建文档后，
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            Document doc = e.Document;
            // Pane visibility is synced before the family-document check, so the button state is
            // also correct when a family document is created.
            var paneDetect = Workspace.UiCtrlApp.GetDockablePane(AppContext.Global.DetectPaneId);
            AppContext.Global.ResultPaneVisible = paneDetect.IsShown();
            RefreshResultPaneButtonState();
            if (doc == null || doc.IsFamilyDocument)
                return;

            // The setup transactions below would fire DocumentChanged; this flag makes that
            // handler skip them until the finally block clears it.
            _duringOpening = true;
            try
            {

            // 记录已经检查分析的内容
            Guid docGuid;
            // A new document has no Guid yet, so one is created unconditionally in its own
            // transaction; that Guid then keys the AVF locate cache below.
            using (var t = new Transaction(doc))
            {
                t.Start("创建文档的 Guid");
                docGuid = DocInfoManager.CreateGuid(doc);
                t.Commit();
            }   
            // 进行版本升级。
            UpgradeManager.Upgrade(doc);

            // 创建默认的监视缓存。
            OpeningManager.GetOrCreateCache(doc);
            // 创建与模型相关的分析结果的 AvfCache
            AvfCacheManager.GetOrCreateAvfLocateCache(docGuid);
            

            // 创建默认的 AVF 缓存。
            using (var t = new Transaction(doc))
            {
                t.Start("创建 HighlightStyle AVF 高亮显示样式");
                AvfUtils.CreateHighlightStyle(doc);
                t.Commit();
            }

            // This is a separate transaction from the highlight style, so if it fails and is
            // rolled back on dispose, the already committed highlight style remains.
            using (var t = new Transaction(doc))
            {
                t.Start("创建 IntersectionStyle AVF 高亮显示样式");
                AvfUtils.CreateIntersectionStyle(doc);
                t.Commit();
            }

            }
            finally
            {
                _duringOpening = false;
            }
        }

        /// <summary>
        /// 打开文档后。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            Document doc = e.Document;
            var paneDetect = Workspace.UiCtrlApp.GetDockablePane(AppContext.Global.DetectPaneId);
            AppContext.Global.ResultPaneVisible = paneDetect.IsShown();
            RefreshResultPaneButtonState();
            if (doc == null || doc.IsFamilyDocument)
                return;

            _duringOpening = true;
            try
            {

            // 记录已经检查分析的内容
            if (!DocInfoManager.TryGetGuid(doc, out Guid docGuid))
            {
                // Unlike the created case, a Guid is made only when TryGetGuid finds none, so a
                // document that already has one keeps it and no transaction is opened.
                using (var t = new Transaction(doc))
                {
                    t.Start("创建文档的 Guid");
                    docGuid = DocInfoManager.CreateGuid(doc);
                    t.Commit();
                }
            }

            // 进行版本升级。
            UpgradeManager.Upgrade(doc);

            // 创建默认的监视缓存。
            OpeningManager.GetOrCreateCache(doc);
            // 创建与模型相关的分析结果的 AvfCache
            AvfCacheManager.GetOrCreateAvfLocateCache(docGuid);

            #region 创建默认的 AVF 缓存。
            // The style is checked outside the transaction so that no transaction is opened when
            // the style already exists, and it is checked again inside before creating it.
            if (null == AvfUtils.GetHighlightStyle(doc))
            {
                using (var t = new Transaction(doc))
                {
                    t.Start("创建 HighlightStyle AVF 高亮显示样式");
                    if (null == AvfUtils.GetHighlightStyle(doc))
                        AvfUtils.CreateHighlightStyle(doc);
                    t.Commit();
                }
            }
            
            if (null == AvfUtils.GetIntersectionStyle(doc))
            {
                using (var t = new Transaction(doc))
                {
                    t.Start("创建 IntersectionStyle AVF 高亮显示样式");
                    if (null == AvfUtils.GetIntersectionStyle(doc))
                        AvfUtils.CreateIntersectionStyle(doc);
                    t.Commit();
                }
            }
            #endregion

            // Sent only for project documents, and only after the caches and styles above are in
            // place.
            Messenger.Default.Send(doc, "SwitchDetectAvfHighlight");

            }
            finally
            {
                _duringOpening = false;
            }
        }


        /// <summary>
        /// 退出 Revit 之前。
        /// </summary>
        public static void ApplicationClosing(object sender, ApplicationClosingEventArgs e)
        {
            bool canCancel = e.Cancellable;
        }

        /// <summary>
        /// 关闭文档之前。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // The highlight clear and the auto-detect stop are sent before the family-document
            // return, so they also apply to family documents.
            Document doc = e.Document;

            // 清除分析高亮显示。
            Messenger.Default.Send(e.Document, "ClearDetectAvfHighlight");

            // 如果正在自动检查并且关闭的文档是自动检查时的文档，终止自动检查
            if (DetectAuto.IsAutoRunning && e.Document.IsSame(DetectAuto.Agent.Doc))
                Messenger.Default.Send<Document>(null, "StopAutoDetecting");

            if (doc.IsFamilyDocument)
                return;

            // 清除当前文档的分析记录。
            DocInfoManager.TryGetGuid(e.Document, out Guid guid);

            // 移除分析结果。
            ResultManager.ResultsModel.RemoveResults(guid);
            // 重置视图模型
            Singleton<ViewModelLocator>.Instance.Detect.ResetModel();

            // 移除监视缓存。
            OpeningManager.RemoveCache(e.Document);

            // 清楚AvfCache
            var cache = AvfCacheManager.GetAvfLocateCache(guid);
            // A null cache for this Guid is skipped by the null-conditional call.
            cache?.Clear();
        }

        /// <summary>
        /// 关闭文档之后。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            var docId = e.DocumentId;
        }

        /// <summary>
        /// 文档变更。
        /// </summary>
        internal static void DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Skipped while create/open setup runs, so the setup's own transactions are not
            // applied to the opening cache.
            if (_duringOpening)
                return;
            UpdateOpeningCacheOn(e);
        }

        /// <summary>
        /// 在文档发生变更时更新基础开洞缓存。
        /// </summary>
        /// <param name="e">Revit API 参数。</param>
        private static void UpdateOpeningCacheOn(DocumentChangedEventArgs e)
        {
            e.AssertNotNull(nameof(e));

            // 获取对应文档的监视缓存。
            var doc = e.GetDocument();
            if (doc.IsFamilyDocument)
                return;
            // A project document without a Guid throws here, because the opening cache is looked
            // up by Guid; the create and open handlers make the Guid before this can run.
            if (!DocInfoManager.TryGetGuid(doc, out Guid docGuid))
                throw new DocumentHasNoGuidException("文档没有 Guid");
            var cache = OpeningManager.GetCache(docGuid);

            // 移除删除的已经添加的需要监视的元素
            var deletes = e.GetDeletedElementIds();
            // Deletions are handled before additions, and the cache drops entries related to the
            // deleted ids.
            cache.RemoveRelated(deletes);

            // 添加添加的需要监视的元素。
            var additions = e.GetAddedElementIds();
            foreach (var id in additions)
            {
                var elem = doc.GetElement(id);
                // Only family instances that count as openings are considered, and those for which
                // CreateOpeningBody returns null are left out of the cache.
                if (elem is FamilyInstance fi && fi.IsOpening())
                {
                    var opening = OpeningBody.CreateOpeningBody(fi);
                    if (null != opening)
                        cache.Add(opening);
                }
            }
        }

        /// <summary>
        /// 切换激活的文档之前调用。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void ActiveDocumentSwitching(object sender, ActiveDocumentSwitchingEventArgs e)
        {
            // 如果正在自动检查，则停止
            Messenger.Default.Send(e.CurrentDocument, "StopAutoDetecting");
        }

        /// <summary>
        /// 更换激活的文档之后调用。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void ActiveDocumentSwitched(object sender, ActiveDocumentSwitchedEventArgs e)
        {
            // isFamilyDoc drives three steps: the ribbon contents, hiding the analysis pane, and
            // either closing unique windows or switching the AVF highlight to the project
            // document.
            bool isFamilyDoc = e.CurrentDocument.IsFamilyDocument;
            RibbonManager.DefaultRibbonModel.RefreshShow(isFamilyDoc);

            var paneDetect = Workspace.UiCtrlApp.GetDockablePane(AppContext.Global.DetectPaneId);
            // 如果前台不是项目文档，隐藏分析结果面板。如果没有关闭分析结果，再次打开项目文档时会显示。
            if (paneDetect != null)
            {
                if (isFamilyDoc && paneDetect.IsShown())
                    paneDetect.Hide();
            }
            // 关闭某些界面，这些界面在激活文档为族文档时不能显示
            if (isFamilyDoc)
                UniqueWindow.CloseAll();
            else
                Messenger.Default.Send(e.CurrentDocument, "SwitchDetectAvfHighlight");
        }

        /// <summary>
        /// 空闲时。
        /// </summary>
        internal static void Idling(object sender, IdlingEventArgs e)
        {
            // Cleared on every idle event, so a true value set elsewhere lasts only until Revit
            // next goes idle, unless it is set again.
            AppContext.Global.IsUpdating = false;
        }

        /// <summary>
        /// 刷新检查分析面板按钮的状态。
        /// </summary>
        private static void RefreshResultPaneButtonState()
        {
            // Returns quietly when there is no button, so pane events never fail because of a
            // missing ribbon control.
            if (RibbonManager.ResultPaneButton == null)
                return;

            RibbonManager.ResultPaneButton.SetChecked(AppContext.Global.ResultPaneVisible);
        }

        /// <summary>
        /// 当开洞监视更新器注销或者注册时，通知相应的更新器。
        /// </summary>
        internal static void RefreshOpeningLinkageButtonState(object sender, UpdaterEventArgs args)
        {
            // With no button the early return also skips the config save. Otherwise the registered
            // state is both shown on the button and saved as the new linkage setting.
            if (RibbonManager.OpeningLinkageButton == null)
                return;
            RibbonManager.OpeningLinkageButton.SetChecked(args.IsRegistered);
            Workspace.AppConfig.OpeningLinkage = args.IsRegistered;
            Workspace.AppConfig.Save();
        }
    }
}
