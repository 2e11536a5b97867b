/*
 * Fetches the shell icon for a file path through SHGetFileInfo and returns it as a Bitmap, or null
 * when no icon handle comes back or any step throws. The native icon handle is copied into a
 * managed bitmap before it is destroyed. Pixels that are fully transparent black are then
 * rewritten as Color.Transparent.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Common
{
    public static class FileIconUtils
    {
        private struct ShFileInfo
        {
            public IntPtr hIcon;

            public IntPtr iIcon;

            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref ShFileInfo psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool DestroyIcon(IntPtr handle);

        public static Bitmap GetIcon(string fileName)
        {
            try
            {
                // The shell fills this struct in place, using the byte size passed with it, and
                // sets hIcon on success.
                ShFileInfo p = default(ShFileInfo);
                IntPtr dwFileAttributes = SHGetFileInfo(fileName, 0u, ref p, (uint)Marshal.SizeOf(p), 257u);
                if (p.hIcon == IntPtr.Zero)
                {
                    return null;
                }
                Bitmap bitmap = Icon.FromHandle(p.hIcon).ToBitmap();
                // ToBitmap has already copied the pixels, so the handle can be released here.
                // Icon.FromHandle does not take ownership of it, and skipping this would leak one
                // icon handle per call.
                DestroyIcon(p.hIcon);
                Color makeTransparentColor = Color.FromArgb(0, 0, 0, 0);
                for (int i = 0; i < bitmap.PhysicalDimension.Width; i++)
                {
                    for (int j = 0; j < bitmap.PhysicalDimension.Height; j++)
                    {
                        // Only an exact ARGB of 0,0,0,0 matches, so a pixel with any nonzero
                        // channel is left unchanged.
                        if (bitmap.GetPixel(i, j) == makeTransparentColor)
                        {
                            bitmap.SetPixel(i, j, Color.Transparent);
                        }
                    }
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }
    }
}
