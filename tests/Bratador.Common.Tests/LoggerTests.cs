/*
 * Routes NLog output for the LoggerTests name into an in-memory target. It checks that Logger
 * forwards only Info and above, passes exception types through, and drops messages while the
 * static Logger.Enabled is false.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Bratador.Common.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LoggerWritesFromMinimumLevelWhileEnabled()
        {
            var target = new MemoryTarget { Layout = "${level}|${message}|${exception:format=type}" };
            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Info, LogLevel.Fatal, target, "LoggerTests");
            LogManager.Configuration = config;
            var log = Logger.GetLogger("LoggerTests");

            log.Debug("below");
            log.Info("info");
            log.Error("error", new InvalidOperationException());
            Logger.Enabled = false;
            log.Warn("disabled");
            Logger.Enabled = true;
            // A null exception leaves the last field empty, so the line ends with a bare
            // separator.
            log.Fatal("fatal", null);

            Assert.Equal(new[] { "Info|info|", "Error|error|System.InvalidOperationException", "Fatal|fatal|" }, target.Logs);
        }
    }
}
