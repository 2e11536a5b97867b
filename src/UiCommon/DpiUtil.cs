/*
 * Reads screen metrics through Win32 GDI. Each property gets the whole-screen device context with
 * GetDC(0), queries one or two GetDeviceCaps indices, and returns it with ReleaseDC before
 * returning. Nothing is cached, so every read makes fresh native calls. WindowDpiExt uses DpiX and
 * DpiY to turn device pixels into WPF units.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace UiCommon
{
    public class DpiUtil
    {
        /// <summary>
        /// A zero window handle gives the device context of the whole screen; every getter pairs
        /// this with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern nint GetDC(nint hWnd);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(nint hDC, int nIndex);

        [DllImport("user32.dll")]
        private static extern nint ReleaseDC(nint hWnd, nint hDC);

        /// <summary>
        /// Screen size in pixels from GDI indices 8 (HORZRES) and 10 (VERTRES).
        /// </summary>
        public static Size WorkingArea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                Size size = new()
                {
                    Width = GetDeviceCaps(hdc, 8),
                    Height = GetDeviceCaps(hdc, 10)
                };
                // Released before returning so the screen context is not held between reads.
                ReleaseDC(0, hdc);
                return size;
            }
        }

        /// <summary>
        /// Logical pixels per inch along X (index 88, LOGPIXELSX); 96 is the 100% baseline.
        /// </summary>
        public static int DpiX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                var dpix = GetDeviceCaps(hdc, 88);
                ReleaseDC(0, hdc);
                return dpix;
            }
        }

        /// <summary>
        /// Same as DpiX for the vertical axis (index 90, LOGPIXELSY).
        /// </summary>
        public static int DpiY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                var dpiy = GetDeviceCaps(hdc, 90);
                ReleaseDC(0, hdc);
                return dpiy;
            }
        }

        /// <summary>
        /// Desktop size from index 118 (DESKTOPHORZRES) for width and 117 (DESKTOPVERTRES) for
        /// height.
        /// </summary>
        public static Size DESKTOP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                Size size = new()
                {
                    Width = GetDeviceCaps(hdc, 118),
                    Height = GetDeviceCaps(hdc, 117)
                };
                ReleaseDC(0, hdc);
                return size;
            }
        }

        public static float ScaleX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                var w = GetDeviceCaps(hdc, 118);
                var w2 = GetDeviceCaps(hdc, 8);

                // Desktop width over HORZRES; the float cast keeps the fraction, so 2880 / 1920
                // gives 1.5 rather than 1.
                var scaleX = GetDeviceCaps(hdc, 118) / (float)GetDeviceCaps(hdc, 8);

                ReleaseDC(0, hdc);

                return scaleX;
            }
        }

        public static float ScaleY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var hdc = GetDC(0);
                // Same ratio for height: DESKTOPVERTRES over VERTRES.
                var scaleY = (float)GetDeviceCaps(hdc, 117) / (float)GetDeviceCaps(hdc, 10);
                ReleaseDC(0, hdc);
                return scaleY;
            }
        }




    }




}
