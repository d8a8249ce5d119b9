using System.IO;
using Microsoft.Win32;

namespace ZALLETIA.Tests
{
    /// <summary>
    /// Points HKLM\SOFTWARE\ZALLETIA\Tools\AnalystSuite\InstallDir at the output folder (Mono keeps
    /// the registry in files), so CAResourceManager finds bin/Resources. Call Init before the
    /// first use of CAResourceManager.
    /// </summary>
    internal static class TestSetup
    {
        static TestSetup()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZALLETIA\Tools\AnalystSuite"))
            {
                key.SetValue("InstallDir", Path.GetDirectoryName(typeof(TestSetup).Assembly.Location));
            }
        }

        public static void Init() { }
    }
}
