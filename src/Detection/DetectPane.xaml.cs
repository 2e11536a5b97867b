/*
 * A Revit dockable WPF page that records itself as the static Current instance and reads the
 * screen DPI scale when it is constructed. It tells Revit to dock it on the right, tabbed behind
 * the Properties palette. Its rules button opens the rules dialog through ExternalEventHelper.
 * While the page is loaded, it listens to an application-scope keyboard hook and turns Ctrl+Q and
 * Ctrl+R into the pick and detect button commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RevitCommon;
using Autodesk.Revit.UI;
using Common;
using Wintellect.PowerCollections;
using Forms = System.Windows.Forms;
using Gma.System.MouseKeyHook;
using ViewModelLocator = MainUi.ViewModel.ViewModelLocator;
using MainUi.Detection;

namespace Detection
{
    /// <summary>
    /// DetectPane.xaml 的交互逻辑
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class DetectPane : Page, IDockablePaneProvider
    {
        #region 字段和属性

        #region 当前页面。
        /// <summary>
        /// 当前页面。
        /// </summary>
        public static DetectPane Current { get; private set; }
        #endregion

        #region DPI 设置
        /// <summary>
        /// 系统默认 DPI。
        /// </summary>
        private const float WindowsDpi = 96f;

        /// <summary>
        /// DPI 设置。
        /// </summary>
        private readonly Pair<float, float> _dpiScale;
        #endregion

        #region HOOK 全局热键

        /// <summary>
        /// 上一次按下的键。
        /// </summary>
        protected System.Windows.Forms.Keys LastKeyDown { get; private set; }

        /// <summary>
        /// 捕捉用户 Windows 窗口事件。
        /// </summary>
        /// <remarks>
        /// 此实例为系统的 Application-scope 事件监听。由于相关类都实现了 IDisposable，
        /// 因此其它代码请慎重使用。
        /// </remarks>
        private IKeyboardMouseEvents Events { get; set; }

        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数。
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public DetectPane()
        {
            // Named controls such as btnPickObjects and btnDetect, which the hotkey handler uses,
            // exist only after InitializeComponent has run.
            InitializeComponent();

            // The scale is the screen DPI of Revit's main window divided by 96; for example, a 144
            // DPI screen gives 1.5 on each axis.
            _dpiScale = GetDpiScaleFactor();

            // Current always points to the most recently constructed pane, so building a second
            // instance replaces the first.
            Current = this;
        }
        #endregion

        #region 停靠窗口绑定设置
        /// <summary>
        /// IDockablePaneProvider For Revit API
        /// </summary>
        /// <param name="data"></param>
        void IDockablePaneProvider.SetupDockablePane(DockablePaneProviderData data)
        {
            // Revit hosts this page itself as the pane's content.
            data.FrameworkElement = this;
            DockablePaneState state = new DockablePaneState
            {
                DockPosition = DockPosition.Right,
                TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette
            };
            // The arguments are left, top, right and bottom, so the floating pane starts 245 wide
            // and 600 tall.
            Autodesk.Revit.DB.Rectangle rect = new Autodesk.Revit.DB.Rectangle(1000, 200, 1245, 800);
            state.SetFloatingRectangle(rect);
            data.InitialState = state;
        }
        #endregion

        #region 事件处理器

        /// <summary>
        /// 打开规则创建窗口。
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void RuleManagerClkHandler(object sender, RoutedEventArgs e)
        {
            // If authorization fails, nothing is queued and no window opens.
            if (!CommandBase.CheckAuthorization()) return;

            // The dialog is created and shown inside the callback passed to
            // ExternalEventHelper.Invoke, not directly in the click handler.
            ExternalEventHelper.Invoke((app) =>
            {
                var ruleCreateWindow = new RulesWindow();
                // This prefills the rules window with the name of the detection rule currently
                // selected; the value is null when there is no current rule.
                ViewModelLocator.Instance.Rules.DefaultRuleName
                    = ViewModelLocator.Instance.Detect.CurrentRule?.Name;
                try
                {
                    // The owner is assigned before ShowDialog blocks, so the modal window is
                    // attached to Revit's window.
                    ruleCreateWindow.SetWpfOwner();

                    ruleCreateWindow.ShowDialog();
                }
                catch (Exception)
                {
                    // If setting the owner or showing the dialog fails, the window is closed and
                    // the exception is rethrown with its original stack.
                    ruleCreateWindow.Close();
                    throw;
                }
            });
        }

        /// <summary>
        /// 加载后启动钩子。
        /// </summary>
        private void DetectPaneLoadedHandler(object sender, RoutedEventArgs e)
        {
            // The hook's lifetime follows Loaded and Unloaded, and each Loaded event creates a new
            // hook object.
            SubscribeHook();
        }

        /// <summary>
        /// 卸载后移除钩子。
        /// </summary>
        private void DetectPaneUnloadedHandler(object sender, RoutedEventArgs e)
        {
            // This pairs with the SubscribeHook call made on Loaded.
            UnsubscribeHook();
        }

        private void DetectPane_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion

        #region UI 的方法
        /// <summary>
        /// 用来计算 DPI 系数。系统 DPI 设置为 96
        /// <code>System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(ComponentManager.ApplicationWindow);
        /// float dpix = g.DpiX; float dpiy = g.DpiY;
        /// </code>
        /// </summary>
        /// <returns>返回的 X 轴系数和 Y 轴系数。</returns>
        private Pair<float, float> GetDpiScaleFactor()
        {
            using (System.Drawing.Graphics g
                = System.Drawing.Graphics.FromHwnd(Autodesk.Windows.ComponentManager.ApplicationWindow))
            {
                // The Graphics object is disposed by the using block once both DPI values are
                // read.
                float screenDpiX = g.DpiX, screenDpiY = g.DpiY;
                return Pair.Create(screenDpiX / WindowsDpi, screenDpiY / WindowsDpi);
            }
        }

        private void Check_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region 全局热键

        /// <summary>
        /// 新增对全局键盘钩子的监视。
        /// </summary>
        protected void SubscribeHook()
        {
            // AppEvents hooks only keys sent to this process, not keys from other applications.
            Events = Hook.AppEvents();
            // Removing each handler before adding it keeps a handler from being attached twice to
            // the same Events object.
            Events.KeyDown -= Hook_KeyDown; Events.KeyDown += Hook_KeyDown;
            Events.KeyUp -= Hook_KeyUp; Events.KeyUp += Hook_KeyUp;
        }

        /// <summary>
        /// 移除对全局键盘钩子的监视。
        /// </summary>
        protected void UnsubscribeHook()
        {
            // This must follow a SubscribeHook call, because Events is null afterwards.
            Events.KeyUp -= Hook_KeyUp;
            Events.Dispose();
            Events = null;
        }

        /// <summary>
        /// Event handler for catching Key-Down events.
        /// </summary>
        /// <remarks>
        /// 这里只记录上一个按键。在 Key-Up 事件里用按下的 Key-Down 一起匹配来实现热键。
        /// </remarks> 
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event information.</param>
        protected virtual void Hook_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // KeyData includes the modifiers, so pressing Q with Ctrl held records Control|Q.
            LastKeyDown = e.KeyData;
        }

        /// <summary>
        /// Event handler for catching Key-Up events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event information.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected virtual void Hook_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // A hotkey fires only when the released key matches the last key pressed. If Q is
            // released while Ctrl is still held, KeyData is Control|Q and the hotkey fires. If
            // Ctrl is released first, KeyData differs and nothing happens.
            if (e.KeyData == LastKeyDown)
            {
                if (e.KeyData == (Forms.Keys.Control | Forms.Keys.Q))
                {
                    // Ctrl+Q is ignored while a pick is already in progress, and Handled stays
                    // false, so the key passes on.
                    if (!PickingTracker.IsPicking)
                    {
                        // If no command is bound, nothing runs, but the key is still marked
                        // handled.
                        btnPickObjects.Command?.Execute(null);
                        e.Handled = true;
                    }
                }
                else if (e.KeyData == (Forms.Keys.Control | Forms.Keys.R))
                {
                    // Ctrl+R runs detection whatever the picking state is.
                    btnDetect.Command?.Execute(null);
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
