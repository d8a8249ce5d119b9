/*
 * Covers the file logger and command-line parsing. A Debug-level progress message must reach the
 * file along with the calling method and the source file name. A bare file name must resolve
 * against the current directory. CommandLineArguments must split switches on ':' or '=' whatever
 * their prefix.
 */
using System;
using System.IO;
using Xunit;
using ZALLETIA.Products.Platform;
using ZALLETIA.Products.Platform.Logging;

namespace ZALLETIA.Tests
{
    public class PlatformLoggingTests
    {
        [Fact]
        public void LogWrittenToAFileShowsTheCaller()
        {
            // The file name is unique per run, so an earlier run's log cannot satisfy the asserts.
            string logFile = Path.Combine(Path.GetTempPath(), "ZalletiaTests" + Guid.NewGuid().ToString("N") + ".log");
            // A fresh logger name per run keeps this test's logger apart from any other test's.
            dorvaraLogManager logger = dorvaraLogManager.GetSharedLogger("Test" + Guid.NewGuid().ToString("N"), logFile, LogLevel.Debug);
            try
            {
                logger.LogProgress("progress message");
                // The file is read straight after logging, so the message must already be written
                // out by the time LogProgress returns.
                string log = File.ReadAllText(logFile);
                Assert.Contains("progress message", log);
                // The caller's method name and source file name must appear in the log, not only
                // the message text.
                Assert.Contains("Method: " + nameof(LogWrittenToAFileShowsTheCaller), log);
                Assert.Contains("PlatformLoggingTests.cs", log);
            }
            finally
            {
                // Shutdown comes before the delete so the logger no longer holds the file.
                logger.Shutdown();
                File.Delete(logFile);
            }
        }

        [Fact]
        public void CommandLineArgumentsSplitKeyAndValue()
        {
            // The three switches cover a ':' separator with '-', an '=' separator with '/', and a
            // bare '--' switch with no value.
            CommandLineArguments arguments = new CommandLineArguments(new[] { "-key:value", "/switch=True", "--flag" });
            Assert.Equal("value", arguments.GetValue("key"));
            Assert.Equal("True", arguments.GetValue("switch"));
            Assert.True(arguments.ContainsKey("flag"));
            // A switch with no value is present as a key but gives null.
            Assert.Null(arguments.GetValue("flag"));
        }

        [Fact]
        public void LogWithABareFileNameIsWrittenInTheCurrentFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ZalletiaTests" + Guid.NewGuid().ToString("N"))).FullName;
            string previous = Environment.CurrentDirectory;
            // The logger gets a bare file name, which resolves against the current directory set
            // here.
            Environment.CurrentDirectory = folder;
            dorvaraLogManager logger = dorvaraLogManager.GetSharedLogger("Test" + Guid.NewGuid().ToString("N"), "bare.log", LogLevel.Debug);
            try
            {
                logger.LogProgress("bare message");
                Assert.Contains("bare message", File.ReadAllText(Path.Combine(folder, "bare.log")));
            }
            finally
            {
                logger.Shutdown();
                // The previous directory is restored so later tests are not run from a deleted
                // folder.
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
