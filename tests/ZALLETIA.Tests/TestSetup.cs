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
            Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ZALLETIA", (string)CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name")));
        }

        public static void Init() { }
    }
}
