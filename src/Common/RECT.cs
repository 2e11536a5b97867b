using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Win32 RECT：左上角与右下角坐标（像素），布局须与 Win32 一致；Right 与 Bottom 为边界外的第一个像素
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;

        public int Top;

        public int Right;

        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
