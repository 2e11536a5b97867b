/*
 * Runs command lines through the system cmd.exe and hands back what it printed. The static
 * constructor resolves the cmd.exe path once. Run trims the command, strips trailing '&' and
 * appends '&exit' (' dir&& ' becomes 'dir&exit'), so cmd quits after the command. That lets
 * reading standard output to its end finish.
 */
using System;
using System.IO;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Common {
    /// <summary>
    /// cmd命令快捷方法。
    /// </summary>
    public static class Cmd {
        /// <summary>
        /// 获取cmd程序的绝对路径。
        /// </summary>
        public static string CmdPath => CmdPathCore;

        /// <summary>
        /// cmd.exe路径静态字段表。
        /// </summary>
        private static readonly string CmdPathCore = string.Empty;

        /// <summary>
        /// 处理静态字段初始化的问题。
        /// </summary>
        static Cmd() {
            // Static field initializers run before this body, so CmdPathCore starts as the empty
            // string and is replaced here with cmd.exe in the system folder before any member can
            // read it.
            String system = Environment.GetFolderPath(Environment.SpecialFolder.System);
            CmdPathCore = Path.Combine(system, "cmd.exe");
        }

        /// <summary>  
        /// 执行cmd命令  
        /// 多命令请使用 com1&com2&com3 
        /// </summary>  
        /// <param name="command">命令</param>  
        /// <param name="ignoreHeader">是否忽略响应头</param> 
        /// <param name="output">输出</param> 
        /// <returns>输出</returns>  
        public static void Run([NotNull] string command, [NotNull] out string output, bool ignoreHeader = false) {
            //实例一个Process类，启动一个独立进程  
            using (Process p = new Process()) {
                //处理命令的字符串  
                command = command.Trim().TrimEnd('&') + "&exit";

                //设定程序名  
                p.StartInfo.FileName = CmdPath;
                //设置不显示窗口  
                p.StartInfo.CreateNoWindow = true;
                //重定向错误输出。这样处理一下就可以返回错误信息  
                p.StartInfo.RedirectStandardError = true;
                //重定向标准输入  
                p.StartInfo.RedirectStandardInput = true;
                //重定向标准输出  
                p.StartInfo.RedirectStandardOutput = true;
                //设置是否使用操作系统shell启动  
                p.StartInfo.UseShellExecute = false;
                //启动cmd窗口  
                p.Start();
                // Starts asynchronous reading of standard error so it is drained separately from
                // standard output, which is read synchronously below.
                p.BeginErrorReadLine();
                //开始写入  
                p.StandardInput.WriteLine(command);
                //强制刷新  
                p.StandardInput.AutoFlush = true;
                //从输出流取得命令执行结果  
                output = p.StandardOutput.ReadToEnd();
                //是否忽略响应头  
                if (ignoreHeader) {
                    // Skips past the echoed command and the two characters after it (a CR LF line
                    // break on Windows). Here command already ends in '&exit'. Example: 'dir&exit'
                    // (8 characters) echoed at index 40 gives index 50, and output is cut from
                    // there.
                    int index = output.IndexOf(command) + command.Length + 2;
                    output = output.Substring(index);
                }
                //等待程序执行完退出进程  
                p.WaitForExit();
                p.Close();
            }
        }
    }
}
