using System;
using System.Diagnostics;

namespace Shared.InterProcess
{
    public class Tools
    {
        /// <summary>
        /// Runs the program hidden and returns what it wrote to standard output. A program that
        /// fails, or is still running after the timeout (it is then killed), throws with its output
        /// in the message. A quoted file name (a path with spaces) is taken as it is meant.
        /// </summary>
        public static string runApplication(string fileName, string arguments, TimeSpan timeout)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName.Trim('"'), arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            Process process = Process.Start(startInfo);
            // Read on other threads so a full pipe can't stall the program.
            System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
            System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit((int)timeout.TotalMilliseconds))
            {
                process.Kill();
                throw new Exception(fileName + arguments + " did not end in " + timeout + ".");
            }
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception(fileName + arguments + " failed with exit code " + process.ExitCode + ": " + output.Result + error.Result);
            return output.Result;
        }
    }
}
