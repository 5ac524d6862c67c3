/*
 * Checks the logging library. createLogger writes Log.txt in the assembly folder and drops entries
 * below its threshold. A CompositeLogger hands each entry to every child, and each child applies
 * its own threshold. A FileLogger creates its missing folder on first write, and each Log call
 * returns whether the write succeeded.
 */
using System;
using System.IO;
using Shared.Logging;
using Xunit;

namespace Tests.Shared
{
    public class LoggingTests
    {
        [Fact]
        public void CreateLoggerWritesLogTxtBesideTheAssemblyFromItsSeverityUp()
        {
            string logFile = Path.Combine(global::Shared.Reflection.getCurrentAssemblyPath(), "Log.txt");
            // Deleting the file first means the text asserted below was written by this test
            // alone.
            File.Delete(logFile);
            // With an Info threshold, the Debug line below is dropped while the Info and Error
            // lines are kept.
            Logger logger = LogUtils.createLogger("LoggingTests", null, null, LogSeverity.Info);

            logger.LogDebug("not this debug line");
            logger.LogInfo("an info line");
            logger.LogError(new InvalidOperationException("a failure"));

            string text = File.ReadAllText(logFile);
            // Each entry carries the logger's name, then "--", then the severity name and a dash
            // before the message.
            Assert.Contains("LoggingTests--Info-", text);
            Assert.Contains("an info line", text);
            // An exception is logged as its type name followed by its message.
            Assert.Contains("System.InvalidOperationException: a failure", text);
            Assert.DoesNotContain("not this debug line", text);
        }

        [Fact]
        public void CompositeLoggerLetsEachChildApplyItsOwnThreshold()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Neither file's folder exists yet.
            FileLogger all = new FileLogger(Path.Combine(folder, "all.txt"));
            FileLogger errors = new FileLogger(Path.Combine(folder, "errors.txt"));
            // This child keeps only entries at Error severity and above; the other child keeps
            // everything.
            errors.SeverityThreshold = LogSeverity.Error;
            CompositeLogger logger = new CompositeLogger();
            logger.AddLogger("all", all);
            logger.AddLogger("errors", errors);

            logger.LogStatus("status");
            logger.Log(LogSeverity.Critical, "critical");

            // The missing folder is created by the first write.
            Assert.Equal(new[] { "status", "critical" }, Array.ConvertAll(File.ReadAllLines(Path.Combine(folder, "all.txt")), l => l.Substring(l.LastIndexOf('-') + 1)));
            // Only one of the two entries clears the Error threshold, so errors.txt gets a single
            // line.
            Assert.Single(File.ReadAllLines(Path.Combine(folder, "errors.txt")));
        }

        [Fact]
        public void AFileThatCannotBeWrittenReportsFalse()
        {
            // The path is a directory, so the write fails and LogError returns false instead of
            // throwing. A NullLogger discards the entry and still returns true.
            FileLogger logger = new FileLogger(Path.GetTempPath());
            Assert.False(logger.LogError("into a folder"));
            Assert.True(new NullLogger().LogError("discarded"));
        }
    }
}
