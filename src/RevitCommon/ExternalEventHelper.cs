/*
 * Queues actions and runs them in Revit's API context through one ExternalEvent owned by a
 * singleton. Init must run once before AddToInvoke, Invoke or InvokeDelay, because it creates the
 * handler and the event those methods use. AddToInvoke enqueues a named action and raises the
 * event. When Revit later calls HandlerCommon.Execute, it empties the whole queue, raising Started
 * before each action and Ended after it. The singleton forwards both events to its own
 * subscribers, and OnStarted first stores the current UIApplication in Workspace.UiApp.
 */
using System;
using System.Collections.Generic;
using SWF = System.Windows.Forms;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Threading;
using Common;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

namespace RevitCommon
{
    //--------------------------------------------------------------------------------
    #region 调用外部事件单例
    /// <summary>
    /// Revit 外部事件调用工具
    /// </summary>
    public sealed class ExternalEventHelper : Singleton<ExternalEventHelper>
    {
        #region 自定义事件 Started, Ended
        public event EventHandler<ExternalEventArg> Started;     //自定义Started事件
        public event EventHandler<ExternalEventArg> Ended;     //自定义Ended事件
        #endregion

        #region 成员变量
        /// <summary>
        /// The handler owns the action queue; Init sets it together with the event, and both stay
        /// null until Init runs.
        /// </summary>
        private HandlerCommon _Handler;
        private Autodesk.Revit.UI.ExternalEvent _ExternalEvent;
        #endregion

        #region 成员方法

        //公共方法 --------------------------------------
        //------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ExternalEventHelper() : base() { }
        //------------------------------------

        //------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // Makes Init idempotent: a second call keeps the existing event instead of creating
            // another ExternalEvent with a separate queue.
            if (_Handler != null || _ExternalEvent != null) return;

            _Handler = new HandlerCommon();
            _ExternalEvent = Autodesk.Revit.UI.ExternalEvent.Create(_Handler);

            // These subscriptions are what let per-action Started and Ended notifications reach
            // the singleton's public events.
            _Handler.Started += OnStarted;
            _Handler.Ended += OnEnded;
        }

        /// <param name="action"></param>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToInvoke(Action<UIApplication> action, string name = null)
        {
            // Blank names are replaced with a GUID because Execute skips entries with blank keys;
            // without this, an unnamed action would be dequeued and silently dropped.
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Guid.NewGuid().ToString();
            }
            _Handler.Actions.Enqueue(new KeyValuePair<string, Action<UIApplication>>(name, action));
            // Raise only requests a callback. Every action enqueued before Execute runs is handled
            // by that one call, because Execute loops until the queue is empty.
            _ExternalEvent.Raise();
        }
        //------------------------------------

        /// <summary>
        /// 总是在下一次执行执行，每个Action执行之前抛出Started事件
        /// </summary>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Invoke(Action<UIApplication> action)
        {
            // This checks only the singleton instance; Init must still have been called, or
            // AddToInvoke will fail on the null handler.
            Instance.AssertNotNull("Instance");
            Instance.AddToInvoke(action);
        }

        /// <summary>
        /// 延迟指定的毫秒数后加入执行队列，执行时间不精确
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeDelay(int milliseconds, Action<UIApplication> action)
        {
            Instance.AssertNotNull("Instance");
            // The delay is a lower bound. For example, with 500 the action is enqueued about 500
            // ms later, and it runs only when Revit next calls Execute.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += (sender, args) =>
            {
                var timerself = sender as DispatcherTimer;                //获取调用
                // Stopping inside the first tick makes the timer fire once; otherwise the same
                // action would be enqueued again on every interval.
                timerself.Stop();
                Singleton<ExternalEventHelper>.Instance.AddToInvoke(action);
            };
            timer.Start();
        }

        //事件方法 --------------------------------------
        //------------------------------------
        private void OnEnded(object sender, ExternalEventArg args)
        {
            Ended?.Invoke(this, args);
        }
        //------------------------------------

        //------------------------------------
        private void OnStarted(object sender, ExternalEventArg args)
        {
            // The stored UIApplication is set before the listeners run, so Started subscribers and
            // the action itself see the current one.
            Workspace.UiApp = args.UiApp;
            Started?.Invoke(this, args);
        }
        //------------------------------------
        #endregion

        #region 内嵌处理器
        //处理器
        private sealed class HandlerCommon : IExternalEventHandler           //处理器
        {
            public void Execute(UIApplication uiApp)
            {
                CmdAid aid = new CmdAid(uiApp);
                while (Actions.Count > 0)
                {
                    var action = Actions.Dequeue();
                    // Entries with a blank name or a null action are discarded, and no Started or
                    // Ended event is raised for them.
                    if (string.IsNullOrWhiteSpace(action.Key)
                        || action.Value == null
                        )
                    {
                        continue;
                    }
                    // Each action runs in its own try block. A throwing action, or a throwing
                    // Started listener, is reported through DiagnosticUtils, and the remaining
                    // queued actions still run.
                    try
                    {
                        Started?.Invoke(this, new ExternalEventArg(uiApp, action.Key));
                        action.Value(uiApp);
                    }
                    catch (Exception exc)
                    {
                        DiagnosticUtils.Diagnostic(exc);
                    }
                    finally
                    {
                        // Ended is raised even after a failure. Its own try block keeps an
                        // exception from an Ended listener from leaving Execute and abandoning the
                        // rest of the queue.
                        try
                        {
                            Ended?.Invoke(this, new ExternalEventArg(uiApp, action.Key));
                        }
                        catch (Exception finalExc)
                        {
                            DiagnosticUtils.Diagnostic(finalExc, "HandlerCommon.Execute() finally 块发生异常");
                        }
                    }
                }
            }

            #region 成员变量 自定义事件
            /// <summary>
            /// The queue is first-in, first-out, so actions run in the order AddToInvoke received
            /// them.
            /// </summary>
            private readonly Queue<KeyValuePair<string, Action<UIApplication>>> _Actions
                = new Queue<KeyValuePair<string, Action<UIApplication>>>();
            //自定义事件
            public event EventHandler<ExternalEventArg> Started;     //自定义Before事件
            public event EventHandler<ExternalEventArg> Ended;     //自定义After事件
            #endregion

            #region 公有属性
            public Queue<KeyValuePair<string, Action<UIApplication>>> Actions
            {
                get { return _Actions; }
            }
            #endregion

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetName()
            {
                return string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// 外部事件参数
    /// </summary>
    public class ExternalEventArg : EventArgs
    {
        /// <summary>
        /// Carries the UIApplication from Execute and the queue entry's name, which is a GUID when
        /// the caller gave no name.
        /// </summary>
        private readonly UIApplication _UiApp;
        private readonly string _Name;

        /// <param name="uiApp"></param>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExternalEventArg(UIApplication uiApp, string name)
        {
            _UiApp = uiApp;
            _Name = name;
        }

        public UIApplication UiApp { [MethodImpl(MethodImplOptions.NoInlining)] get { return _UiApp; } }

        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get { return _Name; } }
    }
    #endregion
}
