using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Win32 POINT：屏幕或客户区坐标（像素），布局须与 Win32 一致
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;

        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
