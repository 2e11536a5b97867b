/*
 * Finds and drives the Revit main window and its Win32 child windows, using NativeWindow wrappers
 * and PInvoke calls. The main window handle is read once from Workspace.UiApp and cached. The
 * NativeWindow built from that handle is cached as well, and the tree searches start from it. The
 * finish and cancel buttons are found by a fixed three-level descent through untitled containers,
 * while the ribbon host and view frames are matched by title or class name. The remaining helpers
 * pass straight to Win32 for focus, key input, placement, show state and hit testing; one reads a
 * private WPF field to tell whether a Window is shown modally.
 */
namespace RevitCommon
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Interop;

    using Autodesk.Revit.DB;

    using Common;

    public static class WindowUtils
    {
        #region Revit Window Handle

        /// <summary>
        /// Lazily filled cache for the main window handle; Getter.HasValue decides whether it still
        /// has to be read.
        /// </summary>
        private static Getter<IntPtr> _revitHandle;

        /// <summary>
        /// Gets the revit window handle.
        /// </summary>
        public static IntPtr RevitWindowHandle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only the first read asks Workspace.UiApp for the handle; every later read
                // returns the stored value without asking again.
                if (!Getter.HasValue(_revitHandle))
                {
                    var ptr = IntPtr.Zero;

                    ptr = Workspace.UiApp.MainWindowHandle;

                    Getter.SetValue(ref _revitHandle, ptr);
                }

                return _revitHandle.Value;
            }
        }

        #endregion

        #region Revit Window

        /// <summary>
        /// Cached wrapper around the main window; building it reads RevitWindowHandle, so the first
        /// use also fills the handle cache.
        /// </summary>
        private static Getter<NativeWindow> _revitWindow;

        /// <summary>Gets the revit window.</summary>
        public static NativeWindow RevitWindow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!Getter.HasValue(_revitWindow))
                {
                    var window = new NativeWindow(RevitWindowHandle);

                    Getter.SetValue(ref _revitWindow, window);
                }

                return _revitWindow.Value;
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOwnerToRevit(Window window)
        {
            // Setting the Win32 owner of the WPF window to the Revit main window keeps the window
            // above Revit and minimizes it together with Revit.
            var intOpPtr = new WindowInteropHelper(window);
            intOpPtr.Owner = RevitWindowHandle;
        }

        /// <summary>
        /// Gets the revit finish button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow GetRevitFinishButton() { return FindChildWindow(NativeWindowExt.IsRevitFinishButton); }

        /// <summary>
        /// Searches exactly three levels below the main window and returns the first hit, or null
        /// if there is none. Levels one and two descend only into windows with a null or empty
        /// title, so a titled container hides its whole subtree. Only the third level applies the
        /// predicate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NativeWindow FindChildWindow(Predicate<NativeWindow> predicate)
        {
            var underRevit = RevitWindow.GetChildWindows(true, null);
            foreach (var cntLoc in underRevit)
            {
                if (string.IsNullOrEmpty(cntLoc.Title))
                {
                    var under = cntLoc.GetChildWindows(true, null);

                    foreach (var sublevel in under)
                    {
                        if (string.IsNullOrEmpty(sublevel.Title))
                        {
                            var btn = sublevel.GetChildWindows(true, predicate);
                            // The first match in the order GetChildWindows yields wins, and the
                            // search stops there.
                            var b = btn.FirstOrDefault();
                            if (b != null) return b;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the revit cancel button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow GetRevitCancelButton() { return FindChildWindow(NativeWindowExt.IsRevitCancelButton); }

        /// <summary>
        /// Finishes the select relative objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FinishMultiSelect()
        {
            var btn = GetRevitFinishButton();

            // If no finish button is found, the method does nothing and raises no error.
            if (btn == null)
                return;
            btn.SendClick();
        }

        /// <summary>
        /// Gets the ribbon warp from.
        /// </summary>
        /// <returns>Ribbon warp.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NativeWindow GetRevit2016RibbonWrap()
        {
            // Two-level search. First it picks untitled (blank or whitespace) children whose class
            // name contains both "Afx" and "ControlBar". Then, under those, it returns the first
            // child titled "RibbonHostWindow".
            var underRevit = RevitWindow.GetChildWindows(true, null);
            foreach (var item in underRevit)
            {
                if (string.IsNullOrWhiteSpace(item.Title) && item.ClassName.Contains("Afx")
                    && item.ClassName.Contains("ControlBar"))
                {
                    var under = item.GetChildWindows(true, null);

                    foreach (var next in under)
                    {
                        if (next.Title.OrdinalEquals("RibbonHostWindow", false))
                        {
                            return next;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the ribbon warp recursive.
        /// </summary>
        /// <param name="nativeWindow">The native window.</param>
        /// <returns>Ribbon warp recursive.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NativeWindow GetRevitRibbonWrapRecursive(NativeWindow nativeWindow)
        {
            var under = nativeWindow.GetChildWindows(true, null);
            foreach (var child in under)
            {
                // Blank-titled children are skipped together with their subtrees, so the ribbon
                // host is found only through a chain of titled windows below nativeWindow.
                if (string.IsNullOrWhiteSpace(child.Title)) continue;
                if (child.Title.OrdinalEquals("RibbonHostWindow", false)) return child;
                // Depth first: a child's whole subtree is searched before the next sibling is
                // looked at.
                var container = GetRevitRibbonWrapRecursive(child);
                if (container != null) return container;
            }

            return null;
        }

        /// <summary>
        /// Cancels the multi select.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static void CancelMultiSelect()
        {
            var btn = GetRevitCancelButton();

            // As in FinishMultiSelect, a missing button leaves the method without sending
            // anything.
            if (btn == null)
                return;

            btn.SendClick();
        }

        /// <summary>
        /// Sends the revit esc.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void SendRevitEsc()
        {
            // Revit is brought to the foreground first, because keybd_event delivers the key to
            // whichever window has input focus; a flags value of 0 makes this a key-down event for
            // Escape.
            PInvoke.SetForegroundWindow(RevitWindowHandle);
            PInvoke.keybd_event((byte)VirtualKeyShort.ESCAPE, 0, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Sets the win32 position for specifc <paramref name="intPtr" />.
        /// </summary>
        /// <param name="intPtr">The window pointer.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="cx">The cx.</param>
        /// <param name="cy">The cy.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetWindowPos(IntPtr intPtr, int x, int y, int cx, int cy)
        {
            // IgnoreZOrder makes Win32 ignore the IntPtr.Zero insert-after argument, so only
            // position and size change. x and y are the new position, and cx and cy are the width
            // and height in pixels.
            PInvoke.SetWindowPos(intPtr, IntPtr.Zero, x, y, cx, cy, SetWindowPosFlags.IgnoreZOrder);
        }

        /// <summary>
        /// Maximize the window
        /// </summary>
        /// <param name="wndPtr">Pointer to the target window</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Maximize(IntPtr wndPtr) { PInvoke.ShowWindow(wndPtr, WindowShowStyle.ShowMaximized); }

        /// <summary>
        /// Minimize the window
        /// </summary>
        /// <param name="wndPtr">Pointer to the target window</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Minimize(IntPtr wndPtr) { PInvoke.ShowWindow(wndPtr, WindowShowStyle.ShowMinimized); }

        /// <summary>
        /// Restore the window
        /// </summary>
        /// <param name="wndPtr">Pointer to the target window</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Restore(IntPtr wndPtr) { PInvoke.ShowWindow(wndPtr, WindowShowStyle.ShowNormal); }

        /// <summary>
        /// Sets the revit foreground.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetRevitForeground() { PInvoke.SetForegroundWindow(RevitWindowHandle); }

        /// <summary>
        /// Sets the active view foreground.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static void SetActiveViewForeground()
        {
            var view = Workspace.UiApp.ActiveUIDocument.ActiveGraphicalView;

            // ActiveGraphicalView is null when no graphical view is active, and the method then
            // returns without doing anything.
            if (view == null) return;
            // Looks for a frame whose parent's title contains both the view name and the document
            // title; for example, view "Level 1" in "Project1" matches a parent titled "Project1 -
            // Floor Plan: Level 1".
            var window = GetChildWindow(RevitWindow, view.Name, view.Document.Title);

            if (window != null)
            {
                PInvoke.SetFocus(window.Handle);
                PInvoke.SetForegroundWindow(window.Handle);
            }
        }

        /// <summary>
        /// Gets the child window.
        /// </summary>
        /// <param name="rootWnd">The root window.</param>
        /// <param name="strs">The string.</param>
        /// <returns>Child window.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NativeWindow GetChildWindow(NativeWindow rootWnd, params string[] strs)
        {
            strs.AssertNotNull(nameof(strs), true);
            strs.AssertNotNullOrEmpty(nameof(strs));

            NativeWindow target = null;

            // Pre-order depth-first search: each child is tested, and if it doesn't match, its own
            // subtree is searched before the next sibling; the first match ends the loop.
            foreach (var child in rootWnd.GetChildWindows(true, null))
            {
                // Win32 GetParent is used here rather than rootWnd, so the title test applies to
                // the direct parent (or owner) of each child, whatever its depth.
                var parent = new NativeWindow(GetParent(child.Handle));

                // string.Contains is ordinal and case-sensitive, and every string in strs must
                // appear in the parent title; All over an empty array is true, which would make
                // any AfxFrameOrView child match.
                if (child.ClassName.Contains("AfxFrameOrView") && strs.All((s) => parent.Title.Contains(s)))
                {
                    target = child;
                    break;
                }

                target = GetChildWindow(child, strs);
                if (target != null) break;
            }

            return target;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetParent(IntPtr hWnd);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsModal(this Window window)
        {
            // ShowDialog records modal display in WPF's private _showingAsDialog field, which is
            // read here by reflection; if the field is not found, the method returns false instead
            // of throwing.
            FieldInfo fi = typeof(Window).GetField(
                "_showingAsDialog",
                BindingFlags.NonPublic | BindingFlags.Instance);

            return fi != null && (bool)fi.GetValue(window);
        }

        /// <summary>
        /// Determines whether inside window.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns><c>true</c> if inside window; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInsideWindow(IntPtr window, int x, int y)
        {
            // GetWindowRect fills rect in screen coordinates, so x and y must be screen
            // coordinates too.
            PInvoke.GetWindowRect(window, out RECT rect);
            // Bounds are inclusive on all four sides; for a rect of 0,0,100,50 the point (100,50)
            // counts as inside, and (101,50) does not.
            return x >= rect.Left && x <= rect.Right && y >= rect.Top && y <= rect.Bottom;
        }

        /// <summary>
        /// Similar with <see cref="AdWindows.ComponentManager.IsInsideRevitWindow" />
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns><c>true</c> if inside revit window; otherwise, <c>false</c>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsInsideRevitWindow(int x, int y)
        {
            // Hit-tests against the cached main window handle, using the same screen-coordinate
            // rules as IsInsideWindow.
            return IsInsideWindow(RevitWindowHandle, x, y);
        }
    }
}
