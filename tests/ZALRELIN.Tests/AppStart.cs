using System;
using System.IO;
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Tests
{
    /// <summary>
    /// Does what the application does at its start, once per test run: the program stands in
    /// the test's output folder (the test host has no entry assembly), the user's folders lie in
    /// a folder of the run's own, and the app-data folder exists before the settings are made.
    /// </summary>
    public static class AppStart
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "zt-home-" + Guid.NewGuid().ToString("N"));

        static AppStart()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, ".config"));
            Environment.SetEnvironmentVariable("HOME", Home);
            AsProgram(() => Directory.CreateDirectory(ZalrelinConfig.MyAppDataPath));
        }

        /// <summary>
        /// Runs the action with the test assembly in the output folder standing where the
        /// application's program stands (MyApp.ExecutablePath), as the build lays it out.
        /// </summary>
        public static void AsProgram(Action action)
        {
            FieldInfo executablePath = typeof(MyApp).GetField("executablePath", BindingFlags.NonPublic | BindingFlags.Static);
            executablePath.SetValue(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZALRELIN.Tests.dll"));
            try
            {
                action();
            }
            finally
            {
                executablePath.SetValue(null, null);
            }
        }

        /// <summary>
        /// A settings document in its plainest form, loaded as the application's settings.
        /// </summary>
        public static ZalrelinConfig NewConfig(string file)
        {
            if (!File.Exists(file))
                File.WriteAllText(file, "<IniConfig/>");
            ZalrelinConfig.AppConfig = new ZalrelinConfig(file);
            return ZalrelinConfig.AppConfig;
        }
    }
}
