/*
 * ShowExceptionMessage has an empty body, so calling it does nothing; GetExceptionMessage turns an
 * exception into readable text.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;

namespace RevitCommon;

/// <summary>
/// 老生常谈的错误提示工具。
/// </summary>
public static class ErrorUtil
{
    /// <summary>
    /// 异常信息提示，当前不做任何处理。
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="tip"></param>
    [DebuggerStepThrough()]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ShowExceptionMessage(this Exception ex, string tip = null)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetExceptionMessage(Exception ex, string tip = null)
    {
        // The text holds the optional tip, the type name, the tab-indented message and the stack
        // trace, then the inner exception's full type name and message; deeper inner exceptions
        // are left out.
        StringBuilder sb = new();
        if (!string.IsNullOrWhiteSpace(tip))
        {
            sb.AppendLine(tip);
        }

        sb.AppendLine($"{ex.GetType().Name}:");
        sb.AppendLine($"\t{ex.Message}");
        sb.Append(ex.StackTrace);
        if (ex.InnerException != null)
        {
            sb.AppendLine($"InnerException: {ex.InnerException.GetType().FullName}");
            sb.AppendLine($"\t{ex.InnerException.Message}");
        }

        return sb.ToString();
    }
}
