/*
 * Runs an external command in a given working directory. It can either show a window through the
 * shell or run hidden. It optionally blocks until the command exits and turns a nonzero exit code
 * into an exception.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace THERB.Utils
{
    public static class ProcessUtil
    {
        public static void CreateProcess(string workPath, string cmd, string args,
            bool waitFlag = true, bool showWindow = false)
        {
            var process = new Process();

            var startInfo = new ProcessStartInfo(cmd)
            {
                Arguments = args,
                WorkingDirectory = workPath
            };
            // With UseShellExecute set to true, the command is launched through the operating
            // system shell, which is required for a visible window style. The hidden path starts
            // the executable directly.
            if (showWindow)
            {
                startInfo.UseShellExecute = true;
                startInfo.CreateNoWindow = false;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
            }
            else
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
            }

            process.StartInfo = startInfo;

            process.Start();
            if (waitFlag)
            {
                process.WaitForExit();
                // ExitCode has to be read before Close, because Close releases the process
                // resources and ExitCode can no longer be read afterward.
                var exitCode = process.ExitCode;
                process.Close();
                if (exitCode != 0)
                {
                    throw new Win32Exception($"Failed to start or encountered an error during execution. (ExitCode : {exitCode})");
                }
            }
            else
            {
                process.Close();
            }
        }
    }
}
