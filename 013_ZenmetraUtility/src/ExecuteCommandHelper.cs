using System;
using System.Diagnostics;

namespace Zenmetra.Utility
{
    /// <summary>
    /// 通过 cmd.exe 执行命令行，等待结束并取回输出。
    /// </summary>
    public static class ExecuteCommandHelper
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(ExecuteCommandHelper));

        /// <summary>
        /// 同步执行命令，返回输出；throwOnError 为 true 时命令失败（退出码非 0）抛出异常。
        /// </summary>
        public static string ExecCmdSync(string command, bool throwOnError = false)
        {
            string output;
            int exitCode = RunCmd(null, command, out output);
            if (exitCode != 0)
            {
                Logger.WarnFormat("命令 {0} 退出码 {1}：{2}", command, exitCode, output);
                if (throwOnError)
                {
                    throw new Exception(output);
                }
            }
            return output;
        }

        /// <summary>
        /// 在 workDir 目录（所在盘符 drive）下执行命令，output 为命令的输出，返回是否成功。
        /// </summary>
        public static bool StartCmd(string workDir, string command, string drive, out string output)
        {
            return RunCmd(workDir, command, out output) == 0;
        }

        private static int RunCmd(string workDir, string command, out string output)
        {
            // cmd.exe takes a backslash as it is; Mono on Unix splits the arguments like a POSIX
            // shell, where a backslash escapes, so there it is doubled, and a working folder written
            // with backslashes gets the Unix separator.
            bool unix = System.IO.Path.DirectorySeparatorChar == '/';
            string arguments = "/c " + (unix ? command.Replace("\\", "\\\\") : command);
            var info = new ProcessStartInfo("cmd.exe", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (!string.IsNullOrEmpty(workDir))
            {
                info.WorkingDirectory = unix ? workDir.Replace('\\', '/') : workDir;
            }
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
