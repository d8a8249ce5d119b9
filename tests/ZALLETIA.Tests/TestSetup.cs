using System.IO;
using Microsoft.Win32;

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
            // The user's local profile exists, so no first-run question stops a test on a new machine.
            Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ZALLETIA", (string)ZALLETIA.CrimeAnalyst.Core.CAResourceManager.Instance.GetResource("CrimeAnalyst", "Name")));
        }

        public static void Init() { }
    }
}
