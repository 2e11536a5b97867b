/*
 * Places a WPF window at the top-left corner of a Revit view. The public overload reads the view's
 * window rectangle, and the private one converts its Left and Top from device pixels to WPF units
 * by dividing by DpiX/96 and DpiY/96, then moves the window 6 units up and left.
 */
using System.Runtime.CompilerServices;
using System.Windows;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RevitCommon;

namespace UiCommon
{
    public static class WindowDpiExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetStartLocation(this Window window,
            int left, int top)
        {
            if (window == null)
            {
                return;
            }
            // Without Manual, WPF positions the window itself and ignores Left and Top.
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            var xx = DpiUtil.DpiX;
            var yy = DpiUtil.DpiY;

            var w = xx / 96.0;
            var h = yy / 96.0;

            // Example: left 1920 at 144 DPI gives w = 1.5, so Left = 1920 / 1.5 - 6 = 1274.
            window.Left = left / w - 6;
            window.Top = top / h - 6;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetStartLocation(Window w,
             UIView uiv)
        {
            // A null window returns before the view is checked or read.
            if (w == null)
            {
                return;
            }

            uiv.AssertNotNullAndValid(nameof(uiv));
            var uiViewRectangle = uiv.GetWindowRectangle();
            w.SetStartLocation(uiViewRectangle.Left, uiViewRectangle.Top);
        }
    }







}
