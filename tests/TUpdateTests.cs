/*
 * Drives the example end to end against a local stub server and checks its output and any
 * update.log it writes. Run deletes the log, starts the stub, and launches Example.exe under mono
 * with http_proxy aimed at the stub. It can answer a message box through xdotool, then requires
 * exit code 0 and returns standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MailSend.Update.Tests
{
    // Runs the example in a comma-decimal culture against stubs/ver.py; needs xvfb-run and xdotool.
    public class TUpdateTests
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory, Log = Path.Combine(Dir, "update.log");

        static Process Start(string file, string args, string proxy = null)
        {
            var i = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            // Only the example process is given a proxy, so only it runs with LC_ALL set; the stub
            // and xdotool keep the inherited environment.
            if (proxy != null) { i.EnvironmentVariables["http_proxy"] = proxy; i.EnvironmentVariables["LC_ALL"] = "de_DE"; }
            return Process.Start(i);
        }

        // ver: what the server says (null: no server); caption: of the box to answer (null: none).
        static string Run(string ver, string caption = null)
        {
            File.Delete(Log);
            // The stub's first output line is read below as the port to proxy through.
            var server = ver == null ? null : Start("python3", Path.Combine(Dir, "../../../../stubs/ver.py") + " 0 emailqunfa=" + ver);
            var p = Start("mono", Path.Combine(Dir, "Example.exe"), "http://127.0.0.1:" + (server == null ? "1" : server.StandardOutput.ReadLine()));
            try
            {
                if (caption != null)
                {
                    // Waits up to 30 seconds for a visible window titled exactly OK, checks the
                    // caption among all window names, then presses Return to close the box.
                    Assert.True(Start("xdotool", "search --sync --onlyvisible --name ^OK$").WaitForExit(30000));
                    var c = Start("xdotool", "search --name . getwindowname %@");
                    Assert.True(c.WaitForExit(9000));
                    Assert.Contains(caption, c.StandardOutput.ReadToEnd());
                    Start("xdotool", "key Return").WaitForExit(9000);
                }
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
                return p.StandardOutput.ReadToEnd();
            }
            finally
            {
                // Killing both processes here keeps a failed assertion from leaving them running.
                server?.Kill();
                if (!p.HasExited) p.Kill();
            }
        }

        [Fact]
        public void UpToDate()
        {
            Assert.Contains("Version 6,1 is current.", Run("6.1"));
            Assert.False(File.Exists(Log));
        }

        [Fact]
        public void Newer()
        {
            // An empty caption is contained in any text, so this only waits for a box and
            // dismisses it.
            Run("6.2", "");
            // Polls up to 50 times at 100 ms, about five seconds, for the log to appear.
            for (int i = 0; i < 50 && !File.Exists(Log); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal("http://download.downloads.example/yjqf_update.rar|Example.exe", File.ReadAllText(Log));
        }

        [Fact]
        public void NoServer()
        {
            Run(null, "错误");
            Run("6.x", "错误");
            Assert.False(File.Exists(Log));
        }
    }
}
