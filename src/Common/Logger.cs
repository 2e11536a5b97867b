using System;
using NLog;

namespace Common
{
    /// <summary>
    /// 程序的日志，写入 NLog 的 "MainUi" 记录器；输出到哪里由 NLog 的配置决定，没有配置时不输出。
    /// 带 args 时 message 为格式串，如 Logger.Info("用时 {0} 秒。", seconds)；不带时原样写入。
    /// </summary>
    public static class Logger
    {
        private static readonly NLog.Logger logger = LogManager.GetLogger("MainUi");

        public static void Trace(string message, params object[] args)
        {
            write(LogLevel.Trace, null, message, args);
        }

        public static void Debug(string message, params object[] args)
        {
            write(LogLevel.Debug, null, message, args);
        }

        public static void Debug(Exception exception, string message)
        {
            write(LogLevel.Debug, exception, message, null);
        }

        public static void Info(string message, params object[] args)
        {
            write(LogLevel.Info, null, message, args);
        }

        /// <summary>
        /// 写入对象的 ToString()，如 CmdLogEntry。
        /// </summary>
        public static void Info(object value)
        {
            write(LogLevel.Info, null, StringUtil.Format(value), null);
        }

        public static void Warn(string message, params object[] args)
        {
            write(LogLevel.Warn, null, message, args);
        }

        public static void Error(string message, params object[] args)
        {
            write(LogLevel.Error, null, message, args);
        }

        public static void Error(Exception exception, string message)
        {
            write(LogLevel.Error, exception, message, null);
        }

        /// <summary>
        /// 写出缓冲的日志并关闭所有目标；在程序退出时调用。
        /// </summary>
        public static void Shutdown()
        {
            LogManager.Shutdown();
        }

        private static void write(LogLevel level, Exception exception, string message, object[] args)
        {
            if (!logger.IsEnabled(level))
            {
                return;
            }

            // Without args the text is kept as it is, so braces in it are not read as a format.
            LogEventInfo info = args == null || args.Length == 0
                ? new LogEventInfo(level, logger.Name, message)
                : new LogEventInfo(level, logger.Name, null, message, args);
            info.Exception = exception;
            // The wrapper type makes the call site the caller of Logger, not Logger itself.
            logger.Log(typeof(Logger), info);
        }
    }
}
