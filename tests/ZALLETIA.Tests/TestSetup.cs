using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.Tests
{
    /// <summary>
    /// Points HKLM\SOFTWARE\ZALLETIA\Tools\AnalystSuite\InstallDir at the output folder (Mono keeps
    /// the registry in files), so CAResourceManager finds bin/Resources. Call Init before the
    /// first use of CAResourceManager; it also creates the user's local profile folder.
    /// </summary>
    internal static class TestSetup
    {
        static TestSetup()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZALLETIA\Tools\AnalystSuite"))
            {
                key.SetValue("InstallDir", Path.GetDirectoryName(typeof(TestSetup).Assembly.Location));
            }
            // Mono's registry is not safe across threads, so the resource loader's thread reads the
            // install folder (and loads every set) before any lookup here reads it too.
            FieldInfo loaded = typeof(CAResourceManager).GetField("_loadedResources", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 100 && loaded.GetValue(CAResourceManager.Instance) == null; i++) Thread.Sleep(50);
            // The user's local profile exists, so no first-run question stops a test on a new machine.
            CreateLocalProfile();
        }

        public static void Init() { }

        /// <summary>Points the user profile folders into dir (their old values kept in saved, for the
        /// test to put back), with the local profile present.</summary>
        public static void UseTempProfile(string dir, Dictionary<string, string> saved)
        {
            foreach (string v in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME" })
            {
                saved[v] = Environment.GetEnvironmentVariable(v);
                Environment.SetEnvironmentVariable(v, Path.Combine(dir, v));
            }
            CreateLocalProfile();
        }

        private static void CreateLocalProfile()
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZALLETIA", (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name")));
        }
    }
}
