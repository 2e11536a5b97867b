/*
 * Wraps the Revit main window as a NativeWindow and drives Revit's own UI from code. The main
 * window handle is read once from Workspace.UiApp and cached in a static Getter. The one
 * RevitNativeWindow instance is then built lazily from that handle, and the other members work
 * from it. Finish and Cancel are found by walking the Win32 child-window tree and clicked, and Esc
 * is posted as a key message. Undo and Redo are found through UI Automation by automation id and
 * invoked after a fixed delay.
 */
using Autodesk.Revit.UI;
using Common;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;

namespace RevitCommon
{
    /// <summary>RevitWindow</summary>
    public sealed class RevitNativeWindow : NativeWindow
    {
        /// <summary>获取Revit Handle，获取一次之后缓存起来</summary>
        internal static IntPtr RevitWindowHandle
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // The first access fetches the handle from Workspace.UiApp, and later calls return
                // the cached value.
                if (Getter.HasValue(revitHandle) == false)
                {
                    IntPtr handle = IntPtr.Zero;
                    handle = Workspace.UiApp.MainWindowHandle;
                    Getter.SetValue(ref revitHandle, handle);
                }

                return revitHandle.Value;
            }
        }
        private static Getter<IntPtr> revitHandle;

        /// <summary>Revit window</summary>
        internal static RevitNativeWindow RevitWindow
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Built from RevitWindowHandle on first access, so that cache fills first and both
                // share one handle.
                if (Getter.HasValue(revitWindow) == false)
                {
                    RevitNativeWindow rw = new RevitNativeWindow(RevitWindowHandle);
                    Getter.SetValue(ref revitWindow, rw);
                }
                return revitWindow.Value;
            }
        }
        private static Getter<RevitNativeWindow> revitWindow;
        /// <summary>
        /// Private, so instances come only through RevitWindow.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private RevitNativeWindow(IntPtr HWnd)
            : base(HWnd)
        {
        }
        /// <summary>Set the given WPF Window as child window of Revit main window</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetWpfOwner(Window window)
        {
            // Setting Owner to the Revit handle makes the WPF window owned by Revit, so it stays
            // above Revit and minimizes with it.
            WindowInteropHelper wih = new WindowInteropHelper(window);
            wih.Owner = RevitWindowHandle;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private NativeWindow GetRevitButton(Predicate<NativeWindow> filterCondition)
        {
            // The search goes through untitled second-level children, then their untitled
            // children, then a filtered lookup under each of those. The first match in that order
            // is returned, or null if none matches.
            NativeWindow[] secondLevelWindow = RevitWindow.ChildWindows;

            foreach (var item1 in secondLevelWindow)
            {
                if (string.IsNullOrEmpty(item1.Title))
                {
                    NativeWindow[] thirdLevelWindow = item1.ChildWindows;

                    foreach (var item2 in thirdLevelWindow)
                    {
                        if (string.IsNullOrEmpty(item2.Title))
                        {
                            NativeWindow[] window4 = item2.GetChildWindows(true, filterCondition);
                            var result = window4.FirstOrDefault();

                            if (result != null)
                            {
                                return result;
                            }
                        }
                    }
                }
            }

            return null;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal NativeWindow GetRevitFinishButton()
        {
            return GetRevitButton(IsRevitFinishButton);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal NativeWindow GetRevitCancelButton()
        {
            return GetRevitButton(IsRevitCancelButton);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsRevitFinishButton(NativeWindow window)
        {
            // Accepts both the Chinese and the English caption, so the button is found in either
            // UI language.
            return window.ClassName.OrdinalEquals("Button", true)
                && (window.Title.OrdinalEquals("完成", true) || window.Title.OrdinalEquals("Finish", true));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsRevitCancelButton(NativeWindow window)
        {
            return window.ClassName.OrdinalEquals("Button", true)
                && (window.Title.OrdinalEquals("取消", true) || window.Title.OrdinalEquals("Cancel", true));
        }
        /// <summary>发送 Finish message</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DateTime FinishMultiSelect()
        {
            // If no Finish button is found, the null-conditional skips the click, but a time is
            // still returned. It marks the UTC moment of the attempt, not a confirmed click.
            GetRevitFinishButton()?.SendClick();
            return DateTime.UtcNow;
        }

        /// <summary>发送 Cancel message</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DateTime CancelMultiSelect()
        {
            // Like FinishMultiSelect, this returns the UTC time even when no Cancel button was
            // clicked.
            GetRevitCancelButton()?.SendClick();
            return DateTime.UtcNow;
        }

        /// <summary>发送 Esc message</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal DateTime SendEsc()
        {
            // PostMessage queues the key and returns without waiting, so the time marks when it
            // was queued, not when Revit handled it.
            this.PostMessageEsc();
            return DateTime.UtcNow;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>向窗口投递 Esc 按键。</summary>
        private void PostMessageEsc()
        {
            // 0x1B is the virtual-key code for Esc; the message goes to this window's Handle,
            // which for RevitWindow is the Revit main window.
            PostMessage(Handle, WindowMessage.WM_KEYDOWN, new IntPtr(0x1B), IntPtr.Zero);
        }


        public static short MAX_REDO_UNDO_WAIT
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return 1000;
            }
        }
        /// <summary>
        /// Milliseconds that UndoSingleAsync and RedoSingleAsync wait before invoking the button.
        /// </summary>
        public static short SINGLE_WAIT
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return 600;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async Task UndoSingleAsync()
        {
            try
            {
                AutomationElement button = null;

                // If the undo button is not in the automation tree, nothing is waited for or
                // invoked.
                button = FindUndoButton();

                if (button != null)
                {
                    await Task.Delay(SINGLE_WAIT);
                    InvokeUndoButton(button);
                }

                button = null;
            }
            catch (Exception e)
            {
                // Exceptions from the search or the delay are logged through DiagnosticUtils and
                // swallowed, so the returned Task still completes normally.
                DiagnosticUtils.Diagnostic(e);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void InvokeUndoButton(AutomationElement button = null)
        {
            try
            {
                // Callers may pass a button they already found; null triggers a fresh search.
                if (button == null)
                {
                    button = FindUndoButton();
                }
                if (button != null)
                {
                    // InvokePattern presses the control through UI Automation rather than through
                    // synthesized mouse input.
                    InvokePattern pattern = button.GetCurrentPattern(InvokePattern.Pattern) as InvokePattern;
                    pattern.Invoke();
                }
            }
            catch (Exception e)
            {
                DiagnosticUtils.Diagnostic(e);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public async Task RedoSingleAsync()
        {
            try
            {
                // Same flow as UndoSingleAsync with the redo button: find it, wait SINGLE_WAIT,
                // invoke it and log any exception.
                AutomationElement button = null;
                button = FindRedoButton();
                if (button != null)
                {
                    await Task.Delay(SINGLE_WAIT);
                    InvokeRedoButton(button);
                }
                button = null;
            }
            catch (Exception e)
            {
                DiagnosticUtils.Diagnostic(e);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void InvokeRedoButton(AutomationElement button = null)
        {
            try
            {
                // As in InvokeUndoButton, a null argument means search again.
                if (button == null)
                {
                    button = FindRedoButton();
                }
                if (button != null)
                {
                    InvokePattern pattern = button.GetCurrentPattern(InvokePattern.Pattern) as InvokePattern;
                    pattern.Invoke();
                }
            }
            catch (Exception e)
            {
                DiagnosticUtils.Diagnostic(e);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private AutomationElement FindUndoButton()
        {
            // Searches every descendant of the Revit main window for the first element with this
            // automation id. FindFirst returns null when none matches.
            var rvtHandle = AutomationElement.FromHandle(RevitWindowHandle);
            PropertyCondition pc = new PropertyCondition(AutomationElement.AutomationIdProperty, "ID_Undo_HistoryButtonExecute");
            var button = rvtHandle.FindFirst(TreeScope.Descendants, pc);
            return button;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private AutomationElement FindRedoButton()
        {
            // Same search as FindUndoButton, using the redo automation id.
            var rvtHandle = AutomationElement.FromHandle(RevitWindowHandle);
            PropertyCondition pc = new PropertyCondition(AutomationElement.AutomationIdProperty, "ID_Redo_HistoryButtonExecute");
            var button = rvtHandle.FindFirst(TreeScope.Descendants, pc);
            return button;
        }
    }
}
