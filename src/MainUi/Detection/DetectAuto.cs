/*
 * Runs automatic checking of a Revit document by hooking document-change and idle events. Start
 * registers both handlers. Each document change adds the added, deleted and modified element ids
 * to three shared sets. On idle, the first pass after Start runs a full detection behind a
 * progress dialog. Later passes hand the collected sets to the agent for an incremental check and
 * raise an event with the records it returns. The sets are cleared after every idle pass, and End
 * unregisters the handlers, clears state and empties the agent's results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Common;
using Detection;
using GalaSoft.MvvmLight.Messaging;
using UiCommon;
using Wintellect.PowerCollections;

namespace MainUi.Detection
{
    /// <summary>
    /// 自动检查命令类
    /// </summary>
    public static class DetectAuto
    {
        /// <summary>
        /// The one agent shared by every pass, created with AutoDetecting switched on.
        /// </summary>
        private static readonly DetectAgent detectAgent = new DetectAgent {AutoDetecting = true};

        /// <summary>
        /// 自动分析检查代理
        /// </summary>
        public static DetectAgent Agent => detectAgent;

        /// <summary>
        /// 自动分析是否已经运行
        /// </summary>
        public static bool IsAutoRunning { get; private set; }

        /// <summary>
        /// 第一次分析标志
        /// 第一次分析时做全量分析，不属于DetectAutoCommand的成员变量，
        /// 因为自动监控下一次运行也要求重新做一次全量分析
        /// </summary>
        public static bool FirstTime { get; set; }

        public static event EventHandler<FirstHandlingCompletedEventArgs> FirstHandlingCompleted;

        public static event EventHandler<EachHandlingCompletedEventArgs> EachHandlingCompleted;

        public static event EventHandler<AutoBeginningEventArgs> Beginning;

        public static event EventHandler<AutoEndedEventArgs> Ended;

        /// <summary>
        /// The three sets fill from document-change events and empty after each idle pass or on
        /// End; set semantics drop repeated ids across many change events.
        /// </summary>
        private static readonly ISet<ElementId> addedIds = new HashSet<ElementId>();

        private static readonly ISet<ElementId> deletedIds = new HashSet<ElementId>();

        private static readonly ISet<ElementId> modifiedIds = new HashSet<ElementId>();

        /// <summary>
        /// 在“文档变更”事件中得到的增加的图元Id。
        /// </summary>
        private static ISet<ElementId> Added => addedIds;

        /// <summary>
        /// 在“文档变更”事件中得到的删除的图元Id。
        /// </summary>
        private static ISet<ElementId> Deleted => deletedIds;

        /// <summary>
        /// 在“文档变更”事件中得到的修改的图元Id。
        /// </summary>
        private static ISet<ElementId> Modified => modifiedIds;

        /// <summary>
        /// The same id can land in both the added and modified sets, since each call only unions
        /// into its own set.
        /// </summary>
        public static void AddAdded(IEnumerable<ElementId> ids)
        {
            Added.UnionWith(ids);
        }

        public static void AddDeleted(IEnumerable<ElementId> ids)
        {
            Deleted.UnionWith(ids);
        }

        public static void AddModified(IEnumerable<ElementId> ids)
        {
            Modified.UnionWith(ids);
        }

        /// <summary>
        /// Null means change events are read without filtering, which is the state before Start and
        /// after End.
        /// </summary>
        private static ElementFilter elementFilter;

        /// <summary>
        /// “文档变更”事件参数的图元过滤器。
        /// </summary>
        private static ElementFilter Filter => elementFilter;

        private static void SetFilter(ElementFilter value)
        {
            elementFilter = value;
        }

        /// <summary>
        /// Clears only the three change sets, despite the name; End and every idle pass call it
        /// too.
        /// </summary>
        private static void BeforeStart()
        {
            Added.Clear();
            Deleted.Clear();
            Modified.Clear();
        }

        /// <summary>
        /// 开始自动分析。
        /// </summary>
        public static void Start()
        {
            if (IsAutoRunning)
            {
                Logger.Error("自动分析已经启动。");
                throw new InvalidOperationException("自动分析已经启动。");
            }

            // Raised before IsAutoRunning is set, so handlers still see the running flag as false.
            Beginning?.Invoke(null,new AutoBeginningEventArgs(Agent.Doc));

            IsAutoRunning = true;
            FirstTime = true;

            // The filter is built once per Start, so later changes to the agent's settings need a
            // restart to apply.
            SetFilter(Agent.CreateElementFilter());

            // 启动“文档变更”与“空闲”事件处理
            RevitEventManager.RegisterDocumentChanged(Event_DocumentChanged);
            RevitEventManager.RegisterIdling(Event_Idling);

            Logger.Info("自动分析启动。");
        }

        /// <summary>
        /// 结束自动分析
        /// </summary>
        public static void End()
        {
            if (!IsAutoRunning)
            {
                return;
            }

            RevitEventManager.UnregisterIdling(Event_Idling);
            RevitEventManager.UnregisterDocumentChanged(Event_DocumentChanged);
            SetFilter(null);
            // Drops any changes collected but not yet handled by an idle pass.
            BeforeStart();
            IsAutoRunning = false;

            // Raised before Agent.Clear, so handlers can still read the agent's results.
            Ended?.Invoke(null, new AutoEndedEventArgs(Agent.Doc));

            // 清空检查代理的结果
            Agent.Clear();

            Logger.Info("自动分析结束。");
        }

        /// <summary>
        /// 引发模拟的空闲事件
        /// </summary>
        public static void RaiseIdling()
        {
            if (!IsAutoRunning)
            {
                return;
            }

            // Both arguments are null, which Event_Idling accepts because it never reads them.
            Event_Idling(null, null);
        }

        // 收集变化的图元
        private static void Event_DocumentChanged(object a, DocumentChangedEventArgs b)
        {
            var added= (Filter == null ? b.GetAddedElementIds() : b.GetAddedElementIds(Filter));
            // Deleted ids are taken unfiltered, unlike added and modified ids.
            var deleted= b.GetDeletedElementIds();
            var modified = (Filter == null ? b.GetModifiedElementIds() : b.GetModifiedElementIds(Filter));

            AddAdded(added);
            AddModified(modified);
            AddDeleted(deleted);
        }

        private static void Event_Idling(object a, IdlingEventArgs b)
        {
            // Nothing to do when the full pass is done and no change has been collected since the
            // last idle pass.
            if (!FirstTime && Modified.IsEmpty() && Added.IsEmpty() && Deleted.IsEmpty())
            {
                return;
            }

            try
            {
                if (FirstTime)
                {
                    ProgressManager.Create("启动动态分析时间较长，请耐心等待完成", true, false);
                    // Cancelling the dialog calls End, which unregisters these handlers and clears
                    // the agent.
                    ProgressManager.Canceled += OnProgressDialogClosed;

                    var task = DoFirst(Agent);
                    ProgressManager.Show();
                    // If the detection task has faulted by the time Show returns, GetResult
                    // rethrows its exception so the catch below reports it.
                    if (task.IsFaulted)
                    {
                        task.GetAwaiter().GetResult();
                    }

                    // Reached only without an exception, so a failed full pass leaves FirstTime
                    // true.
                    FirstTime = false;

                    FirstHandlingCompleted?.Invoke(null, new FirstHandlingCompletedEventArgs(Agent.Doc));
                }
                else
                {
                    Logger.Info("增量检查增、删、改。");

                    var incrementRecords = Agent.DetectIncrement(Added, Deleted, Modified);

                    EachHandlingCompleted?.Invoke(null, new EachHandlingCompletedEventArgs(Agent.Doc, incrementRecords));
                }
            }
            catch (Exception ex)
            {
                var errorMessage = "发生以下错误，自动检查将关闭。\n\n" + ex.Message;
                Logger.Error(ex, errorMessage);

                RevitCommon.Util.ShowTaskDialog(errorMessage, "");

                // 通知MainWindowViewModel停止正在运行的自动分析
                Messenger.Default.Send<Document>(null, "StopAutoDetecting");
            }
            finally
            {
                // Runs after success or failure, so ids collected before this pass are never
                // handled twice.
                BeforeStart();
            }
        }

        /// <summary>
        /// 取消进度条对话框后，结束自动分析
        /// </summary>
        private static void OnProgressDialogClosed(object a, EventArgs b)
        {
            End();
        }

        private static async Task DoFirst(DetectAgent agent)
        {
            try
            {
                // 全量
                if (ProgressManager.CanCancel())
                {
                    // The token only stops the task from starting if it is already cancelled; it
                    // does not interrupt Detect once running.
                    await Task.Run(agent.Detect, ProgressManager.CancellationTokenSource.Token);
                }
                else
                {
                    await Task.Run(agent.Detect);
                }
            }
            finally
            {
                // Closing in finally makes sure the dialog is dismissed even when Detect throws.
                ProgressManager.Close();
            }
        }
    }

    public class EachHandlingCompletedEventArgs : EventArgs
    {
        public EachHandlingCompletedEventArgs(Document doc, Pair<IList<IResultRecord>, IList<IResultRecord>> incrementRecords)
        {
            // The document must be non-null, while FirstHandlingCompletedEventArgs accepts any
            // value.
            doc.AssertNotNull();

            Doc = doc;
            this.IncrementRecords = incrementRecords;
        }

        public Document Doc { get; set; }

        public Pair<IList<IResultRecord>, IList<IResultRecord>> IncrementRecords { get; }
    }

    public class FirstHandlingCompletedEventArgs : EventArgs
    {
        public FirstHandlingCompletedEventArgs(Document doc)
        {
            Doc = doc;
        }

        public Document Doc { get; set; }
    }
}
