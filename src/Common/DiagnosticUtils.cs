/*
 * Sends diagnostic text to Logger.Trace. Plain strings go out only when they are not blank, while
 * exceptions are first turned by GetExceptionMessage into a multi-line block. That block uses
 * TypeName to give the angle-bracketed class name of the exception and of its inner exception.
 * FilterWriteLine and PickerWriteLine take text but do nothing with it.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Common
{
    /// <summary>
    /// 调试工具
    /// </summary>
    public static class DiagnosticUtils
    {
        /// <summary>
        /// 日志
        /// </summary>
        /// <param name="str">日志文本</param>
        public static void Diagnostic(string str)
        {
            // Null, empty or whitespace-only text is dropped without logging.
            if (!string.IsNullOrWhiteSpace(str))
            {
                Logger.Trace(str);
            }
        }

        /// <summary>
        /// 日志，异常
        /// </summary>
        /// <param name="ex">异常</param>
        /// <param name="tip">提示文本</param>
        public static void Diagnostic(this Exception ex, string tip = null)
        {
            // Because this is an extension method, ex can be null here; the message then holds a
            // placeholder line instead of throwing.
            var str = GetExceptionMessage(ex, tip);
            Logger.Trace(str);
        }

        /// <summary>
        /// 输出过滤器日志
        /// </summary>
        /// <param name="str"></param>
        [DebuggerHidden]
        public static void FilterWriteLine(string str)
        { }
        [DebuggerHidden]
        public static void PickerWriteLine(string str)
        { }


        /// <summary>
        /// 获取异常信息文本
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="tip"></param>
        /// <returns></returns>
        public static string GetExceptionMessage(Exception ex, string tip = null)
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(tip))
            {
                // The tip heading comes before the exception block so the context reads first.
                sb.AppendLine(tip + " => ");
            }

            if (ex != null)
            {
                sb.AppendLine("{ Exception => ");
                sb.AppendLine(ex.TypeName());
                sb.AppendLine("\"" + ex.Message + "\"");
                sb.AppendLine(ex.StackTrace);
                sb.AppendLine("}");

                // Only the direct inner exception is written; deeper inner exceptions are not
                // walked.
                if (ex.InnerException != null)
                {
                    sb.AppendLine("{ InnerException => ");
                    sb.AppendLine(ex.InnerException.TypeName());
                    sb.AppendLine("\"" + ex.InnerException.Message + "\"");
                    sb.AppendLine(ex.InnerException.StackTrace);
                    sb.AppendLine("}");
                }
            }

            else
            {
                sb.AppendLine("{Exception == null}");
            }


            return sb.ToString();
        }
        public static string TypeName(this Object obj)
        {
            // A Type argument reports its own name rather than "RuntimeType", so typeof(int) and 5
            // both give "<Int32>".
            return obj != null ? "<" + (obj is Type ? obj as Type : obj.GetType()).Name + ">" :
                "<对象为空，不能获取CLR类名称>";
        }
        public static string TypeFullName(this Object obj)
        {
            // Same as TypeName but uses the namespace-qualified name, e.g. "<System.Int32>".
            return obj != null ? "<" + (obj is Type ? obj as Type : obj.GetType()).FullName + ">" :
                "<对象为空，不能获取CLR类名称>";
        }

    }
}
