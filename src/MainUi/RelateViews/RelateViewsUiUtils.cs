/*
 * Arranges Revit view windows so several views can be seen at once. TileViews reads the Revit
 * version number: from 2019 on it posts Revit's own tile-windows command through TileViewsCommand,
 * and for older versions it calls TileViewsLegacy, which works on the Win32 MDI client area
 * directly. The legacy path collects the client's child windows and matches their titles against
 * each view's name and document file name. It cascades every child at a small size, then splits
 * the client area into bands with SetRowWindow and SetColumnWindow. TileViews sends any exception
 * to DiagnosticUtils instead of passing it on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace MainUi.RelateViews
{
    internal class RelateViewsUiUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TileViews(IEnumerable<View> views)
        {
            try
            {
                // If the version string does not parse as a number, nothing is tiled and nothing
                // is logged.
                if (double.TryParse(Workspace.App.VersionNumber, out var version))
                {
                    if (version >= 2019) //Revit2019开始可以使用内部命令关联视图
                    {
                        // The views argument is not used on this path; the posted command tiles
                        // whatever windows Revit has open.
                        TileViewsCommand(Workspace.UiApp);
                    }
                    else
                    {
                        TileViewsLegacy(views);
                    }
                }
            }
            catch (Exception exc)
            {
                // This also catches the exception TileViewsLegacy throws when the client rectangle
                // cannot be read, and any exception rethrown by TileViewsCommand.
                DiagnosticUtils.Diagnostic(exc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TileViewsCommand(UIApplication uiApp)
        {
            try
            {
                RevitCommandId internalCmdId = null;
                internalCmdId = RevitCommandId.LookupPostableCommandId(PostableCommand.TileWindows);
                // When the command cannot be posted, the method returns silently.
                if (uiApp.CanPostCommand(internalCmdId))
                {
                    uiApp.PostCommand(internalCmdId);
                }
            }
            //结构 MEP打开同一文档时 CanPostCommand返回True 但是PostCommand会出现异常
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex) when (ex.Message.Contains("not support more than one command"))
            {
                // Only this specific message is logged here; every other exception is rethrown by
                // the bare catch to the caller.
                DiagnosticUtils.Diagnostic(ex);
            }
            catch { throw; }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TileViewsLegacy(IEnumerable<View> views)
        {
            // One invalid view cancels the whole operation rather than being skipped.
            if (views == null || !views.Any() || views.Any(x => !x.IsValidObject)) { return; }
            // The MDIClient child of the main Revit window holds the view windows, and its
            // rectangle sets the area to divide.
            IntPtr clientArea = PInvoke.FindWindowEx(Workspace.RevitWindowHandle, IntPtr.Zero, "MDIClient", string.Empty);
            var flag = PInvoke.GetWindowRect(clientArea, out RECT clientRect);
            int width = -1;
            int height = -1;
            if (flag)
            {
                // For example, a rectangle from (100,50) to (1300,850) gives width 1200 and height
                // 800.
                width = clientRect.Right - clientRect.Left;
                height = clientRect.Bottom - clientRect.Top;
            }
            else
            {
                throw new System.InvalidOperationException("WIN32获取Revit客户区窗体失败");
            }
            // Maps each child handle to its title; every child is recorded, whether or not it
            // matches a view.
            Dictionary<IntPtr, string> childInfo = new Dictionary<IntPtr, string>();
            if (flag)
            {
                IntPtr childWindowHandle = PInvoke.FindWindowEx(clientArea, IntPtr.Zero, null, null);
                // Passing the previous child as the second argument continues the enumeration, and
                // a zero handle ends it.
                while (childWindowHandle != IntPtr.Zero)
                {
                    StringBuilder title = new StringBuilder(256);
                    PInvoke.GetWindowText(childWindowHandle, title, title.Capacity);
                    string titleString = title.ToString();
                    StringBuilder className = new StringBuilder(256);
                    PInvoke.GetClassName(childWindowHandle, className, className.Capacity);
                    string classNameString = className.ToString();
                    PInvoke.GetWindowRect(childWindowHandle, out RECT rect);
                    childInfo.Add(childWindowHandle, titleString);
                    childWindowHandle = PInvoke.FindWindowEx(clientArea, childWindowHandle, null, null);// 查找下一个子窗口
                }
            }
            List<IntPtr> tileHandles = new List<IntPtr>();
            List<View> todoViews = views.ToList();
            // A window matches when its title contains "ViewName - File.rvt". Removing the matched
            // view and breaking out lets each view and each window pair at most once. Views
            // without a matching title are not tiled.
            foreach (var item in childInfo)
            {
                for (int i = todoViews.Count - 1; i >= 0; i--)
                {
                    var docName = Path.GetFileName(todoViews[i].Document.PathName);
                    if (item.Value.Contains(todoViews[i].Name + " - " + docName))
                    {
                        tileHandles.Add(item.Key);
                        todoViews.RemoveAt(i);
                        break;
                    }
                }
            }
            // Layout order follows the numeric handle values, not the order in which the views
            // were passed in.
            tileHandles.Sort((a, b) => ((int)a).CompareTo((int)b));
            int left = 20;
            int top = 20;
            // Every child, matched or not, is restored and cascaded at 200×180, starting at
            // (20,20) and stepping 5 pixels. The tiled windows are then moved on top of this
            // cascade.
            foreach (var item in childInfo.Keys)
            {
                var window = new NativeWindow(item);
                new NativeWindow(item).Restore();
                window.SetWindowPos(left, top, 200, 180);
                left = left + 5;
                top = top + 5;
            }
            int x = clientRect.Left;
            int y = clientRect.Top;
            // Offsets are relative to the client area. For two or three windows, a landscape area
            // places them side by side, and a portrait area stacks them.
            if (tileHandles.Count == 2 || tileHandles.Count == 3)
            {
                if (width >= height)
                {
                    SetColumnWindow(tileHandles, 0, 0, width, height);
                }
                else
                {
                    SetRowWindow(tileHandles, 0, 0, width, height);
                }
            }
            else if (tileHandles.Count == 4)
            {
                //1 2;1 2
                var list1 = tileHandles.GetRange(0, 2);
                // Four windows form a 2×2 grid: two side by side in the top half and two in the
                // bottom half.
                var list2 = tileHandles.GetRange(2, 2);
                SetColumnWindow(list1, 0, 0, width, height / 2);
                SetColumnWindow(list2, 0, height / 2, width, height / 2);
            }
            else if (tileHandles.Count == 5 || tileHandles.Count == 6)
            {
                var list1 = tileHandles.GetRange(0, 3);
                // For five windows the groups are 3 and 2. At 1200×800, the left half stacks three
                // 600×266 windows and the right half stacks two 600×400 windows.
                var list2 = tileHandles.GetRange(3, tileHandles.Count - 3);
                if (width >= height)
                {
                    SetRowWindow(list1, 0, 0, width / 2, height);
                    SetRowWindow(list2, width / 2, 0, width / 2, height);
                }
                else
                {
                    SetColumnWindow(list1, 0, 0, width, height / 2);
                    SetColumnWindow(list2, 0, height / 2, width, height / 2);
                }
            }
            else if (tileHandles.Count == 7)
            {
                var list1 = tileHandles.GetRange(0, 2);
                var list2 = tileHandles.GetRange(2, 2);
                // Seven windows are split into bands of 2, 2 and 3, each band covering a third of
                // the area.
                var list3 = tileHandles.GetRange(4, 3);
                if (width >= height)
                {
                    SetRowWindow(list1, 0, 0, width / 3, height);
                    SetRowWindow(list2, width / 3, 0, width / 3, height);
                    SetRowWindow(list3, width * 2 / 3, 0, width / 3, height);
                }
                else
                {
                    SetColumnWindow(list1, 0, 0, width, height / 3);
                    SetColumnWindow(list2, 0, height / 3, width, height / 3);
                    SetColumnWindow(list3, 0, height * 2 / 3, width, height / 3);
                }
            }
            else if (tileHandles.Count == 8 || tileHandles.Count == 9)
            {
                var list1 = tileHandles.GetRange(0, 3);
                var list2 = tileHandles.GetRange(3, 3);
                // Eight windows give bands of 3, 3 and 2; nine give three bands of 3.
                var list3 = tileHandles.GetRange(6, tileHandles.Count - 6);
                if (width >= height)
                {
                    SetRowWindow(list1, 0, 0, width / 3, height);
                    SetRowWindow(list2, width / 3, 0, width / 3, height);
                    SetRowWindow(list3, width * 2 / 3, 0, width / 3, height);
                }
                else
                {
                    SetColumnWindow(list1, 0, 0, width, height / 3);
                    SetColumnWindow(list2, 0, height / 3, width, height / 3);
                    SetColumnWindow(list3, 0, height * 2 / 3, width, height / 3);
                }
            }
            else if (tileHandles.Count == 1)
            {
                // A single matched window fills the whole client area.
                SetColumnWindow(tileHandles, 0, 0, width, height);
            }
            else if (tileHandles.Count > 9)
            {
                // Counts above 9 reach this branch; any handles beyond the ninth are left
                // cascaded.
                var list1 = tileHandles.GetRange(0, 3);
                var list2 = tileHandles.GetRange(3, 3);
                var list3 = tileHandles.GetRange(6, 3);
                if (width >= height)
                {
                    SetRowWindow(list1, 0, 0, width / 3, height);
                    SetRowWindow(list2, width / 3, 0, width / 3, height);
                    SetRowWindow(list3, width * 2 / 3, 0, width / 3, height);
                }
                else
                {
                    SetColumnWindow(list1, 0, 0, width, height / 3);
                    SetColumnWindow(list2, 0, height / 3, width, height / 3);
                    SetColumnWindow(list3, 0, height * 2 / 3, width, height / 3);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetRowWindow(IEnumerable<IntPtr> windows, int x, int y, int width, int height)
        {
            //调整每一个子窗口的位置和大小
            var windowsList = windows.ToList();
            int count = windowsList.Count;
            for (int i = 0; i < count; i++)
            {
                var window = new NativeWindow(windowsList[i]);
                // Stacks the windows vertically inside the band. Multiplying before dividing keeps
                // offsets close to exact: with height 800 and three windows, the tops are 0, 266
                // and 533, each 266 high. An empty list moves nothing.
                window.SetWindowPos(x, y + (height * i) / count, width, height / count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetColumnWindow(IEnumerable<IntPtr> windows, int x, int y, int width, int height)
        {
            //调整每一个子窗口的位置和大小
            var windowsList = windows.ToList();
            int count = windowsList.Count;
            for (int i = 0; i < count; i++)
            {
                var window = new NativeWindow(windowsList[i]);
                // Places the windows side by side across the band. With width 1200 and two
                // windows, they start at x 0 and 600, each 600 wide and the full band height.
                window.SetWindowPos(x + (width * i) / count, y, width / count, height);
            }
        }
    }
}
