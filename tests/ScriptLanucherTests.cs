/*
 * Runs the built ScriptLanucher.exe under mono, with the wake-on-LAN script copied into a
 * temporary working folder and PATH starting with the stubs/powershell folder. Adapter names and a
 * state-file path are passed through environment variables, and the test waits for one line per
 * adapter to appear in that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ClientTests
{
    public class ScriptLanucherTests
    {
        /// <summary>
        /// Climbs from the test binaries' folder to the first ancestor that contains a stubs
        /// folder. TrimEnd makes GetDirectoryName step up one level instead of only dropping a
        /// trailing separator.
        /// </summary>
        internal static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        [Fact]
        public void RunsTheWakeOnLanScriptForEveryAdapter()
        {
            string root = RepoRoot();
            string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(work);
            File.Copy(Path.Combine(root, "003_ScriptLanucher", "src", "wake_on_lan_settings.ps1"), Path.Combine(work, "wake_on_lan_settings.ps1"));
            string state = Path.Combine(work, "state.txt");

            // The launcher runs with work as its working directory, which is where the script copy
            // was placed.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScriptLanucher.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = work
            };
            // The ':' separator is the Unix PATH separator, so the stub folder is searched before
            // the system's own PATH on such a host.
            psi.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs", "powershell") + ":" + Environment.GetEnvironmentVariable("PATH");
            psi.EnvironmentVariables["NETADAPTER_NAMES"] = "Ethernet,Wi-Fi";
            psi.EnvironmentVariables["NETADAPTER_STATE"] = state;
            using (Process p = Process.Start(psi))
                p.WaitForExit();

            // The launcher does not wait for PowerShell, so the state file comes later.
            string[] lines = new string[0];
            // Polls every 100 ms for up to 600 tries, about 60 seconds, and stops once two lines
            // have been read.
            for (int i = 0; i < 600 && lines.Length < 2; i++)
            {
                Thread.Sleep(100);
                if (File.Exists(state))
                    lines = File.ReadAllLines(state);
            }
            // The expected lines follow the order of NETADAPTER_NAMES: Ethernet first, then Wi-Fi.
            Assert.Equal(new[] { "Ethernet WakeOnMagicPacket Enabled", "Wi-Fi WakeOnMagicPacket Enabled" }, lines);
        }
    }
}
