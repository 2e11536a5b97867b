using System;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Common
{
    /// <summary>
    /// 日志控制台：显示时打开一个控制台窗口，并把 Logger 的全部日志（Trace 及以上）写到控制台；隐藏时关闭。
    /// Windows 以外没有控制台窗口可开，日志写到进程本身的标准输出。
    /// </summary>
    public static class ConsoleManager
    {
        private const string TARGET_NAME = "ConsoleManager";

        private static bool visible;

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// 控制台是否正在显示。
        /// </summary>
        public static bool HasConsole => visible;

        /// <summary>
        /// 显示控制台；已显示时不做什么。
        /// </summary>
        public static void Show()
        {
            if (visible) return;

            if (IsWindows)
            {
                AllocConsole();
                // Console.Out was bound to no console before; it is reopened on the new one.
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
            }

            var config = LogManager.Configuration ?? new LoggingConfiguration();
            var target = new ConsoleTarget(TARGET_NAME)
            {
                Layout = "${longdate} ${level:uppercase=true} ${message} ${exception:format=tostring}"
            };
            config.AddTarget(target);
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, target);
            LogManager.Configuration = config;
            visible = true;
        }

        /// <summary>
        /// 隐藏控制台；未显示时不做什么。
        /// </summary>
        public static void Hide()
        {
            if (!visible) return;

            var config = LogManager.Configuration;
            if (config != null)
            {
                config.RemoveTarget(TARGET_NAME);
                LogManager.Configuration = config;
            }

            if (IsWindows)
            {
                Console.SetOut(TextWriter.Null);
                Console.SetError(TextWriter.Null);
                FreeConsole();
            }
            visible = false;
        }

        /// <summary>
        /// 显示时隐藏，隐藏时显示。
        /// </summary>
        public static void Toggle()
        {
            if (visible)
                Hide();
            else
                Show();
        }
    }
}
