/*
 * Runs a PowerShell script through powershell.exe without the user profile and with the execution
 * policy lifted for that run; a second helper starts any program, blocks until it exits and
 * swallows start errors.
 */
using System.Diagnostics;

namespace ScriptLanucher
{
    class Program
    {
        private static void RunPS(string psFilePath)
        {
            Process.Start(new ProcessStartInfo()
            {
                FileName = "powershell.exe",
                Arguments =
                    "-NoProfile -ExecutionPolicy unrestricted -file \"" +
                    psFilePath + "\"",
                UseShellExecute = false
            });
        }
        private static void LaunchCommandLineApp(string appName, string args, bool isRunAs)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.CreateNoWindow = false;
            psi.UseShellExecute = false;
            psi.FileName = appName;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.Arguments = args;
            if (isRunAs)
            {
                psi.Verb = "runas";
            }
            try
            {
                // Disposing releases the process handle only after WaitForExit returns.
                using (Process process = Process.Start(psi))
                {
                    process.WaitForExit();
                }
            }
            catch
            {
            }
        }
        static void Main(string[] args)
        {
            // The relative script name resolves against the current working directory.
            RunPS("wake_on_lan_settings.ps1");
        }
    }
}
