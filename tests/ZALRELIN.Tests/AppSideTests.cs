/*
 * Exercises the application-side helpers on a Mono host: program paths and identity, the idle loop
 * and thread-exception event, operating-system facts, system actions, opening a URL, the client id
 * kept in the registry, and file times set through an open stream. Several tests change
 * process-wide state (environment variables, static events, a registry key) and restore it in
 * finally blocks, so later tests find it as before. Expected values such as an unknown OS version,
 * a 32-bit OS and admin meaning root are what these helpers are expected to return on this host.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class AppSideTests
    {
        [Fact]
        public void ApplicationIdentityAndPaths()
        {
            // The test host has no entry assembly, so the running program is the host mono runs.
            string program = MyApp.ExecutablePath;
            Assert.True(File.Exists(program), program);
            Assert.EndsWith(".exe", program);
            Assert.Equal(Path.GetDirectoryName(program), MyApp.StartupPath);
            Assert.False(string.IsNullOrEmpty(MyApp.ProductName));
            Assert.False(string.IsNullOrEmpty(MyApp.CompanyName));
            Assert.False(string.IsNullOrEmpty(MyApp.ProductVersion));

            // A program started by a relative path, as the README starts the example, that
            // changes its current folder before it asks for its own.
            using (var dir = new TempDir())
            {
                // The probe needs the library and its side files beside it, so they are copied
                // from the test output folder, where they must exist.
                foreach (string name in new[] { "ZALRELIN.dll", "ZALRELIN.dll.config", "libwin32.so" })
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), dir.File(name));
                // The probe changes its current folder to / before asking, so passing the
                // assertion shows that StartupPath comes from where probe.exe lies, not from the
                // current folder.
                File.WriteAllText(dir.File("probe.cs"), "class P { static void Main() { System.IO.Directory.SetCurrentDirectory(\"/\"); System.Console.Write(ZALRELIN.Common.MyApp.StartupPath); } }");
                // The probe is compiled in the temp folder, and exit code 0 is required before the
                // result is run.
                Assert.Equal(0, Run(dir.Path, "mcs", "-r:ZALRELIN.dll probe.cs").ExitCode);
                var probe = Run(dir.Path, "mono", "probe.exe");
                // The whole standard output is compared, so StartupPath must equal the temp folder
                // exactly, with no trailing separator or newline.
                Assert.Equal(dir.Path, probe.StandardOutput.ReadToEnd());
            }
        }

        /// <summary>
        /// Starts a program in the given folder with standard output redirected, and fails the test
        /// if it has not exited within 30 seconds. The caller reads the exit code and the output
        /// from the returned process.
        /// </summary>
        private static System.Diagnostics.Process Run(string folder, string program, string arguments)
        {
            var info = new System.Diagnostics.ProcessStartInfo(program, arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
            var process = System.Diagnostics.Process.Start(info);
            Assert.True(process.WaitForExit(30000));
            return process;
        }

        [Fact]
        public void MessageLoopRunsUntilExit()
        {
            int idles = 0;
            // The handler ends the loop the first time it runs, so Run returns and idles should be
            // exactly one.
            EventHandler idle = (s, e) =>
            {
                idles++;
                MyApp.Exit();
            };
            Exception seen = null;
            ThreadExceptionEventHandler failed = (s, e) => seen = e.Exception;
            MyApp.Idle += idle;
            MyApp.ThreadException += failed;
            try
            {
                // The loop runs on its own thread, so a loop that never ends fails the ten-second
                // Join instead of hanging the test run.
                var loop = new Thread(() =>
                {
                    MyApp.Run();
                    // This is raised after Run has returned, to check that OnThreadException still
                    // reaches subscribers once the loop is over.
                    MyApp.OnThreadException(new InvalidOperationException("after run"));
                });
                loop.Start();
                Assert.True(loop.Join(10000));
            }
            finally
            {
                // Idle and ThreadException are static events. The handlers are removed even on
                // failure so that other tests do not receive them.
                MyApp.Idle -= idle;
                MyApp.ThreadException -= failed;
            }
            Assert.Equal(1, idles);
            Assert.Equal("after run", seen.Message);
        }

        [Fact]
        public void OperatingSystemFacts()
        {
            Assert.Equal(FriendlyOSVersion.Unknown, OSUtils.OSVersion);
            Assert.Equal(OSBits.OS32Bits, OSUtils.OSBits);
            Assert.False(OSUtils.IsWoW64);
            Assert.Equal(IntPtr.Size == 8 && !System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().StartsWith("Arm"), OSUtils.IsPlatformX64());
            Assert.Equal(System.Runtime.InteropServices.Marshal.SystemDefaultCharSize > 1, OSUtils.PlatformIsUnicode);
            Assert.Equal(Environment.UserName == "root", OSUtils.IsAdminUser);
        }

        [Fact]
        public void SystemActionsAndFacts()
        {
            // The test only checks that these calls report true; nothing here checks any effect on
            // the machine.
            Assert.True(Utils.ExitWindows(Utils.ExitWindowsFlags.Reboot));
            Assert.True(Utils.ExitWindows(Utils.ExitWindowsFlags.ShutDown, Utils.ShutdownReason.MajorOther));
            Assert.Equal(Utils.ChassisTypes.Unknown, Utils.GetCurrentChassisType());

            // Saving the same device twice still leaves IsDeviceFirstConnect true. Only
            // RemoveFirstConnectRecord turns it false, and a null id must not throw.
            Utils.SaveDeviceHistory("dev1");
            Utils.SaveDeviceHistory("dev1");
            Assert.True(Utils.IsDeviceFirstConnect("dev1"));
            Utils.RemoveFirstConnectRecord("dev1");
            Assert.False(Utils.IsDeviceFirstConnect("dev1"));
            Utils.RemoveFirstConnectRecord(null);
        }

        /// <summary>
        /// Mono's shell execute here does not hand URLs on, so OpenUrl falls back to iexplore.exe:
        /// the stand-in in stubs/iexplore passes the URL to xdg-open, which starts $BROWSER.
        /// </summary>
        [Fact]
        public void OpenUrlHandsThePageToTheBrowser()
        {
            using (var dir = new TempDir())
            {
                // The fake browser appends its first argument to opened.txt, so the file's text is
                // exactly the URL the browser received.
                string browser = dir.File("browser.sh");
                File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> '" + dir.File("opened.txt") + "'\n");
                Run(dir.Path, "chmod", "+x browser.sh");
                string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/iexplore"));
                string previousPath = Environment.GetEnvironmentVariable("PATH");
                string previous = Environment.GetEnvironmentVariable("BROWSER");
                // The stub folder goes first in PATH so its program is found before any other.
                // Both variables are restored in finally.
                Environment.SetEnvironmentVariable("PATH", stub + ":" + previousPath);
                Environment.SetEnvironmentVariable("BROWSER", browser);
                try
                {
                    Assert.True(Utils.OpenUrl("http://example.invalid/page?x=1", true));
                    // The browser runs in another process, so this polls up to 50 times at 100 ms.
                    // The extra sleep lets the write finish before the file is read.
                    for (int i = 0; i < 50 && !File.Exists(dir.File("opened.txt")); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(100);
                    // An exact match, query string included, shows that the URL arrived unchanged
                    // and exactly once.
                    Assert.Equal("http://example.invalid/page?x=1\n", File.ReadAllText(dir.File("opened.txt")));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", previousPath);
                    Environment.SetEnvironmentVariable("BROWSER", previous);
                }
            }
        }

        [Fact]
        public void ClientIdFromTheRegistry()
        {
            const string keyPath = @"Software\Syromex\Syromex Helper Compact";
            // The test starts from no key, which GetClientID reports with a fixed text. The key is
            // removed again in finally.
            Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            Assert.Equal("Client_ID_not_found", Utils.GetClientID());
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
                key.SetValue("ClientSign", "ABC-123");
            try
            {
                // The value is stored in upper case and read back in lower case.
                Assert.Equal("abc-123", Utils.GetClientID());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            }
        }

        [Fact]
        public void SetsFileTimesThroughAnOpenStream()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("t.txt");
                // One time is local and one is UTC, to check that each setter keeps its own time
                // kind.
                var written = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Local);
                var accessed = new DateTime(2002, 3, 4, 5, 6, 7, DateTimeKind.Utc);
                using (var stream = File.Create(file))
                {
                    stream.SetLastWriteTime(written);
                    stream.SetLastAccessTimeUtc(accessed);
                    // Linux keeps no creation time: the call is accepted and changes nothing.
                    stream.SetCreationTime(new DateTime(1999, 1, 1));
                }
                // The times are read after the stream is closed, so closing must not overwrite the
                // times set through it.
                Assert.Equal(written, File.GetLastWriteTime(file));
                Assert.Equal(accessed, File.GetLastAccessTimeUtc(file));
            }
        }
    }
}
