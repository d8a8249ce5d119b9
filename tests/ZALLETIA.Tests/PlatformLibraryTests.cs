/*
 * Exercises the platform library's non-visual calls in the test process: loggers built from an XML
 * file or from settings objects, an info log read back with LogReader, console argument parsing
 * and progress output, an XML config manager, two encryption round trips, product settings and
 * licence loading, and reading gzipped OS MasterMap GML members. Files go into a temp folder made
 * for each test instance and deleted by Dispose; xUnit creates one instance per test, so no test
 * sees another's files. Console output is captured by swapping Console.Out for a StringWriter and
 * restoring it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Configuration;
using ZALLETIA.Products.Platform.Encryption;
using ZALLETIA.Products.Platform.Forms;
using ZALLETIA.Products.Platform.Logging;
using ZALLETIA.Products.Platform.OsMasterMap.Osgml;

namespace ZALLETIA.Tests
{
    /// <summary>The platform library's public calls, used as a library caller would use them.</summary>
    public class PlatformLibraryTests : IDisposable
    {
        private readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ZalletiaTests" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A GUID suffix gives each test logger and appender names that differ from any already
        /// used in the process, since shared loggers are fetched by name.
        /// </summary>
        private static string Unique(string name)
        {
            return name + Guid.NewGuid().ToString("N");
        }

        private static string CaptureConsole(Action action)
        {
            // Console.Out is put back in finally even if the action throws, so later output is not
            // swallowed by this writer.
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }

        [Fact]
        public void LoggersFromAConfigFileAndAConfigurationWriteAtTheirLevel()
        {
            string console = Unique("Console"), file = Unique("File"), memory = Unique("Memory"), logFile = Path.Combine(m_Folder, "out.log");
            string configFile = Path.Combine(m_Folder, "logging.config");
            // The console appender's pattern writes level, logger name and message; the file
            // appender's writes the level in brackets and the message; the FromFile logger is set
            // to WARN and writes to both.
            File.WriteAllText(configFile, "<configuration>" +
                "<dorvaraLog name=\"" + console + "\" type=\"log4net.Appender.ConsoleAppender\"><layout><conversionPattern value=\"%p %c %m%n\" /></layout></dorvaraLog>" +
                "<dorvaraLog name=\"" + file + "\" type=\"log4net.Appender.FileAppender\"><param name=\"File\" value=\"" + logFile + "\" />" +
                "<param name=\"ConversionPattern\" value=\"[%p] %m%n\" /></dorvaraLog>" +
                "<logger name=\"FromFile\"><level value=\"WARN\" /><dorvaraLog ref=\"" + console + "\" /><dorvaraLog ref=\"" + file + "\" /></logger></configuration>");
            dorvaraLogManager fromFile = dorvaraLogManager.GetSharedLogger("FromFile", configFile);
            // The second logger is built from settings objects at Error level with a console
            // appender.
            dorvaraLogManager fromConfiguration = dorvaraLogManager.GetSharedLogger(memory,
                new LoggingConfiguration(new LoggerSettings(memory, LogLevel.Error, memory), new LogSettings(memory, LogType.ConsoleAppender)));
            try
            {
                string output = CaptureConsole(() =>
                {
                    // Progress is below WARN, so this line reaches neither appender, as the
                    // DoesNotContain check shows.
                    fromFile.LogProgress("info message", "OFF");
                    fromFile.LogWarn("warn message", "OFF");
                    fromFile.LogError("error message", "OFF");
                    fromConfiguration.LogWarn("memory warn", "OFF");
                    fromConfiguration.LogError("memory error", "OFF");
                });
                // The file holds only the warning and the error, in the bracketed pattern.
                Assert.Equal("[Warn] warn message\r\n[Error] error message\r\n", File.ReadAllText(logFile));
                Assert.Contains("Warn FromFile warn message\r\nError FromFile error message\r\n", output);
                // The second logger's console line carries text before the level, so only the
                // middle of the line is matched; its warning is filtered out by the Error level.
                Assert.Contains(" Error " + memory + " memory error", output);
                Assert.DoesNotContain("info message", output);
                Assert.DoesNotContain("memory warn", output);
            }
            finally
            {
                // Shutdown runs even when an assertion fails, so each logger's appenders are
                // closed before the next test.
                fromFile.Shutdown();
                fromConfiguration.Shutdown();
            }
        }

        [Fact]
        public void InfoLoggerLogIsReadBackAndReleased()
        {
            InfoLogger logger = new InfoLogger(m_Folder) { ApplicationName = "Test" };
            // The log file is created in the test folder and closed before it is read back.
            logger.CreateLog();
            logger.LogInfo("started");
            logger.LogError("failed");
            logger.CloseLog();

            LogReader reader = new LogReader(logger.FullFileName);
            reader.Open();
            List<logItem> items = new List<logItem>();
            for (logItem item = reader.Read(); item != null; item = reader.Read())
            {
                items.Add(item);
            }
            reader.Close();

            // Three items are read: the first has type Unknown and comes ahead of the two logged
            // entries, which is why "started" is at index 1.
            Assert.Equal("Unknown Info Error", String.Join(" ", items.ConvertAll(i => i.LogType.ToString())));
            Assert.EndsWith(" started", items[1].LogMessage);
            Assert.EndsWith(" failed", items[2].LogMessage);
            // Opening with FileShare.None succeeds only if neither the logger nor the reader still
            // holds the file.
            using (new FileStream(logger.FullFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        /// <summary>
        /// Each property is filled from the value after its switch, as named by ConsoleParameter.
        /// </summary>
        [ConsoleArgs("Test tool", '-')]
        private class TestArgs : ConsoleArgs
        {
            public TestArgs(string[] args) : base(args) { }

            [ConsoleParameter("-n")] public string Name { get; set; }
            [ConsoleParameter("-c")] public int Count { get; set; }
            [ConsoleParameter("-v")] public bool Verbose { get; set; }
            [ConsoleParameter("-d")] public DateTime Date { get; set; }
            [ConsoleParameter("-r")] public double Rate { get; set; }
        }

        [Fact]
        public void ConsoleArgsFillTheSettingsAndReportBadOrMissingValues()
        {
            // Trace: -n takes "My" and "Product" up to the next switch and joins them with a
            // space; -v alone sets true; "x" is not an int, "2020" is not a DateTime, and -r has
            // nothing after it.
            TestArgs args = new TestArgs(new[] { "-n", "My", "Product", "-v", "-c", "x", "-d", "2020", "-r" });
            Assert.Equal("My Product", args.Name);
            Assert.True(args.Verbose);
            // The error texts are compared exactly as the parser builds them, leading space
            // included.
            Assert.Equal(new[] { " Unable to convert -c to a int", " Unable to convert -d to a System.DateTime", " -r should be followed by a string" }, args.ArguementErrors);
            // A well-formed value converts to the property's type.
            Assert.Equal(7, new TestArgs(new[] { "-c", "7" }).Count);
        }

        [Fact]
        public void ConsoleProgressBarWritesTheMessageAndPercent()
        {
            string output = CaptureConsole(() => ConsoleProgressBar.WriteProgress("Copying", 50));
            // The leading carriage return lets the next call overwrite the line; "Copying" (7
            // letters) plus 33 spaces makes a 40-column message, then a 20-column percent field:
            // nine spaces, "50%", eight spaces.
            Assert.Equal("\rCopying" + new string(' ', 33) + "         50%        ", output);
            Assert.True(ConsoleProgressBar.IsProgressing);
        }

        [Fact]
        public void ConfigManagerWritesAndReadsBackItsXml()
        {
            string file = Path.Combine(m_Folder, "settings");
            // The writer creates the file with ".xml" appended, under a Settings root; S1 is the
            // key later used to find the element.
            cConfigManager writer = new cConfigManager(file, "Settings");
            Assert.True(writer.AddSingleElement("Station", "ID", "station 001", "S1"));
            Assert.True(writer.UpdateNodeText("Station", "ID", "station 002", "S1"));

            // The one-argument constructor opens the existing file by its full name, extension
            // included.
            cConfigManager reader = new cConfigManager(file + ".xml");
            Assert.Equal("station 002", reader.GetXMLString("Station", "ID", "S1"));
            Assert.True(reader.ElementExists("Station", "ID", "S1"));
            Assert.False(reader.ElementExists("Station", "ID", "S2"));
        }

        [Fact]
        public void EncryptionRoundTripsText()
        {
            byte[] plain = Encoding.UTF8.GetBytes("secret text");
            Encryptor encryptor = new Encryptor();
            // With a null key the encryptor supplies its own, read back from Key together with IV
            // for decryption.
            byte[] cipher = encryptor.Encrypt(plain, null);
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, new Decryptor { IV = encryptor.IV }.Decrypt(cipher, encryptor.Key));

            // Every argument passed to Encrypt must be passed unchanged to Decrypt to get the text
            // back.
            string encrypted = RijndaelSimple.Encrypt("secret text", "pass phrase", "salt value", "SHA1", 2, "@1B2c3D4e5F6g7H8", 256);
            Assert.NotEqual("secret text", encrypted);
            Assert.Equal("secret text", RijndaelSimple.Decrypt(encrypted, "pass phrase", "salt value", "SHA1", 2, "@1B2c3D4e5F6g7H8", 256));
        }

        private class TestSettings : ProductSettingsBase
        {
            /// <summary>
            /// Static, because the settings are created through the parameterless constructor; it
            /// must be set before the settings are first read.
            /// </summary>
            internal static string InstallFolder;

            /// <summary>
            /// The config folder is given relative to the install folder: Install plus ..\Config
            /// resolves to the test folder's Config, as checked below.
            /// </summary>
            public TestSettings() : base(InstallFolder, "bin", @"..\Config", null) { }
        }

        private class TestProduct : ProductBase<TestProduct, TestSettings, ProductLicence>
        {
            protected override TestSettings GetSettings() { return ProductSettingsBase.GetProductSettings<TestSettings>(); }
            protected override ProductLicence GetLicence() { return new ProductLicence(Path.Combine(Settings.ConfigFolder, "TestLicence.xml")); }
            protected override string GetName() { return "Test Product"; }
            protected override string GetDescription() { return null; }
            protected override string GetVersion() { return "1.0"; }
        }

        [Fact]
        public void ProductLoadsItsSettingsAndLicenceFromItsFolders()
        {
            TestSettings.InstallFolder = Path.Combine(m_Folder, "Install");
            Assert.Equal(Path.Combine(m_Folder, "Install", "bin"), TestProduct.Settings.BinFolder);
            Assert.Equal(Path.Combine(m_Folder, "Config"), TestProduct.Settings.ConfigFolder);
            // The settings are created once and the same instance is returned on later calls.
            Assert.Same(TestProduct.Settings, ProductSettingsBase.GetProductSettings<TestSettings>());
            Assert.Equal("Test Product 1.0", TestProduct.Name + " " + TestProduct.Version);
            // No licence file exists in the config folder, so the product is not licensed.
            Assert.False(TestProduct.Licence.IsLicenced);
        }

        [Fact]
        public void GzippedGmlMembersAreReadAndCountedByType()
        {
            string path = Path.Combine(m_Folder, "sample.gz");
            using (GZipStream zip = new GZipStream(File.Create(path), CompressionMode.Compress))
            {
                // Four members: two topographic, one road and one cartographic, after a boundedBy
                // element that is not a member.
                byte[] gml = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>\n<osgb:FeatureCollection xmlns:osgb=\"http://www.ordnancesurvey.co.uk/xml/namespaces/osgb\" xmlns:gml=\"http://www.opengis.net/gml\">\n" +
                    "  <gml:boundedBy><gml:null>unknown</gml:null></gml:boundedBy>\n" +
                    "  <osgb:topographicMember><osgb:TopographicArea fid=\"a1\" /></osgb:topographicMember>\n" +
                    "  <osgb:roadMember><osgb:Road fid=\"r1\" /></osgb:roadMember>\n" +
                    "  <osgb:topographicMember><osgb:TopographicLine fid=\"l1\" /></osgb:topographicMember>\n" +
                    "  <osgb:cartographicMember><osgb:CartographicText fid=\"t1\" /></osgb:cartographicMember>\n</osgb:FeatureCollection>");
                zip.Write(gml, 0, gml.Length);
            }

            // Only topographic and cartographic members are asked for, so the road member is
            // counted as Unknown and skipped.
            OsgmlMemberFactory factory = new OsgmlMemberFactory(OsgmlMemberType.Topographic, OsgmlMemberType.Cartographic);
            OsgmlSourceGzip source = new OsgmlSourceGzip(path, factory);
            source.Open();
            List<string> members = new List<string>();
            for (OsgmlMember member = source.ReadNextMember(); member != null; member = source.ReadNextMember())
            {
                members.Add(member.MemberType + ":" + member.XmlNode.FirstChild.Attributes["fid"].Value);
            }
            source.Close();

            // Members come back in file order, the road left out.
            Assert.Equal(new[] { "Topographic:a1", "Topographic:l1", "Cartographic:t1" }, members);
            Assert.Equal(2, factory.GetMemberCount(OsgmlMemberType.Topographic));
            Assert.Equal(1, factory.GetMemberCount(OsgmlMemberType.Unknown));
            Assert.Equal(1, factory.SkippedCount);
            // The total counts only the three returned members, not the skipped road.
            Assert.Equal(3, factory.TotalMemberCount);
        }

        [Fact]
        public void ConfigManagerAddsGroupsUnderANewRootAndDeletesByChildValue()
        {
            string file = Path.Combine(m_Folder, "groups");
            cConfigManager writer = new cConfigManager(file, "Settings");
            // Child names and values are comma lists paired in order: ID=001 and Name=North under
            // a Station keyed S1.
            Assert.True(writer.AddXmlElementGroup("Station", "S1", "ID,Name", "001,North"));
            Assert.True(writer.AddXmlElementGroup("Station", "S2", "ID,Name", "002,South"));
            // Removes the Station whose ID child has the value 001, that is S1.
            Assert.True(writer.DeleteNode("ID", "Station", "001"));

            cConfigManager reader = new cConfigManager(file + ".xml");
            // S1 is gone while S2 keeps its children.
            Assert.False(reader.ElementExists("Station", "Name", "S1"));
            Assert.Equal("South", reader.GetXMLString("Station", "Name", "S2"));
        }
    }
}
