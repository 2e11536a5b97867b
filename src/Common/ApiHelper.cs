using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Common
{
    /// <summary>
    /// Some helper classes for translating and checking the results of API calls.
    /// </summary>
    public static class ApiHelper
    {
        /// <summary>
        /// Translates a Win32 HIWORD.
        /// </summary>
        /// <param name="dword">The word to be translated.</param>
        /// <returns></returns>
        public static int HiWord(IntPtr dword)
        {
            // Only the low 32 bits of the pointer value are used, also on a 64-bit process.
            // Example: 0x00030002 gives 3. The mask keeps the result non-negative.
            return (unchecked((int)dword.ToInt64()) >> 16) & 0xffff;
        }

        /// <summary>
        /// Translates a Win32 LOWORD.
        /// </summary>
        /// <param name="dword">The word to be translated.</param>
        /// <returns></returns>
        public static int LoWord(IntPtr dword)
        {
            // Example: 0x00030002 gives 2.
            return unchecked((int)dword.ToInt64()) & 0xffff;
        }

        /// <summary>
        /// Converts the parameter of the WndProc to a struct.
        /// </summary>
        /// <typeparam name="T">The type of the struct.</typeparam>
        /// <param name="lParam">The lParam parameter of the WndProc.</param>
        /// <returns>The converted struct.</returns>
        public static T ToStruct<T>(this IntPtr lParam)
            where T : struct
        {
            // lParam must point to memory laid out as T. A zero pointer or a wrong T gives an
            // exception or garbage.
            return (T)Marshal.PtrToStructure(lParam, typeof(T));
        }

        /// <summary>
        /// These overloads return the value unchanged, so a native call can be wrapped inline.
        /// GetLastWin32Error is only meaningful if the imported function was declared with
        /// SetLastError = true and nothing else ran in between.
        /// </summary>
        public static bool ExceptionIfZero(bool returnValue)
        {
            if (returnValue == false)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return returnValue;
        }

        public static int ExceptionIfZero(int returnValue)
        {
            if (returnValue == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return returnValue;
        }

        [CLSCompliant(false)]
        public static uint ExceptionIfZero(uint returnValue)
        {
            if (returnValue == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return returnValue;
        }

        public static IntPtr ExceptionIfZero(IntPtr returnValue)
        {
            if (returnValue == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return returnValue;
        }

        [CLSCompliant(false)]
        public static UIntPtr ExceptionIfZero(UIntPtr returnValue)
        {
            if (returnValue == UIntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return returnValue;
        }
    }
}
