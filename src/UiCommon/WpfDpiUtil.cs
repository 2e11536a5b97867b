/*
 * Reads screen size and DPI from the device context of the whole screen through GetDeviceCaps.
 * Every property gets its own screen DC with GetDC(IntPtr.Zero), reads one or two capabilities and
 * releases the DC before returning, so nothing is cached and each read reflects the current
 * settings. ScaleX and ScaleY divide the DESKTOP size by the WorkingArea size to get a scaling
 * factor.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using Common;
using Size = System.Windows.Size;
#pragma warning disable 1591
namespace UiCommon
{
    public class WpfDpiUtil
    {
        /// <summary>
        /// Gets the DPI-disregarded working Size of Screen
        /// Modified from https://stackoverflow.com/questions/3176351/how-to-get-the-real-screen-resolution-size-instead-of-scale-size-using-c-sharp
        /// Original: Screen.PrimaryScreen.Bounds.Height
        /// </summary>
        public static Size WorkingArea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Width and Height come from HORZRES and VERTRES rather than from the
                // DESKTOPHORZRES and DESKTOPVERTRES values that DESKTOP reports; ScaleX and ScaleY
                // measure the ratio between the two.
                IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);

                var size = new Size
                {
                    Width  = PInvoke.GetDeviceCaps(hdc, PInvoke.HORZRES),
                    Height = PInvoke.GetDeviceCaps(hdc, PInvoke.VERTRES)
                };

                PInvoke.ReleaseDC(IntPtr.Zero, hdc);
                return size;
            }
        }

        public static int DpiX {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);
                // LOGPIXELSX gives logical pixels per inch, where 96 is the 100% baseline;
                // SetRawPosition divides this value by 96 to get its scale factor.
                var dpiX = PInvoke.GetDeviceCaps(hdc, PInvoke.LOGPIXELSX);
                PInvoke.ReleaseDC(IntPtr.Zero, hdc);
                return dpiX;
            }
        }

        public static int DpiY {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                 IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);
                 var dpiY = PInvoke.GetDeviceCaps(hdc, PInvoke.LOGPIXELSY);
                 PInvoke.ReleaseDC(IntPtr.Zero, hdc);
                 return dpiY;
            }
        }

        public static Size DESKTOP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);
                var size = new Size
                {
                    Width = PInvoke.GetDeviceCaps(hdc, PInvoke.DESKTOPHORZRES),
                    Height = PInvoke.GetDeviceCaps(hdc, PInvoke.DESKTOPVERTRES)
                };
                PInvoke.ReleaseDC(IntPtr.Zero, hdc);
                return size;
            }
        }

        public static float ScaleX {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);
                var logicalScreenHeight = PInvoke.GetDeviceCaps(hdc, PInvoke.DESKTOPHORZRES);
                var physicalScreenHeight = PInvoke.GetDeviceCaps(hdc, PInvoke.HORZRES);
                PInvoke.ReleaseDC(IntPtr.Zero, hdc);

                // For example, a DESKTOPHORZRES of 2880 and a HORZRES of 1920 give 2880 / 1920 =
                // 1.5; without the float casts, integer division would give 1.
                return (float)logicalScreenHeight / (float)physicalScreenHeight;
            }
        }

        public static float ScaleY {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IntPtr hdc = PInvoke.GetDC(IntPtr.Zero);
                // Casting only the first operand is enough to make the whole division floating
                // point, as in ScaleX.
                var physicalScreenHeight = (float) PInvoke.GetDeviceCaps(hdc, PInvoke.DESKTOPVERTRES)/
                                           PInvoke.GetDeviceCaps(hdc, PInvoke.VERTRES);
                PInvoke.ReleaseDC(IntPtr.Zero, hdc);
                return physicalScreenHeight;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WpfDpiUtil() { }
    }
}
