/*
 * Checks the Logger wrapper over NLog by routing one logger name to an in-memory target with a
 * level|logger|message layout and comparing the captured lines. Messages are formatted only when
 * arguments are given, and levels below the rule's minimum are dropped. A method logger brackets
 * its scope with Enter and Leave lines prefixed with the calling method's name. An exception
 * logged at the default level has no stack trace; at Error it does.
 */
using System.Linq;
using NLog.Config;
using NLog.Targets;
using OBVATO.Utilities.Logging;
using LogManager = NLog.LogManager;
using Logger = OBVATO.Utilities.Logging.Logger;
using Xunit;

namespace OBVATO.Tests.Utilities
{
    public class LoggerTests
    {
        /// <summary>
        /// Assigning LogManager.Configuration replaces the rules of any earlier test. The rule
        /// covers minLevel through Fatal for this one logger name only.
        /// </summary>
        private static MemoryTarget Configure(string loggerName, NLog.LogLevel minLevel)
        {
            var target = new MemoryTarget { Layout = "${level}|${logger}|${message}" };
            var config = new LoggingConfiguration();
            config.AddRule(minLevel, NLog.LogLevel.Fatal, target, loggerName);
            LogManager.Configuration = config;
            return target;
        }

        [Fact]
        public void WritesTheFormattedMessageAtItsLevelAndDropsLowerLevels()
        {
            var target = Configure("Tests.Logger", NLog.LogLevel.Info);
            var log = Logger.GetLogger("Tests.Logger");

            log.Warn("{0} rows left", 3);
            log.Debug("not written");
            // Without arguments the text is not passed through string formatting, so the braces
            // survive.
            log.Log(Logger.Level.Error, "plain {braces} without arguments");

            Assert.Equal(new[] { "Warn|Tests.Logger|3 rows left", "Error|Tests.Logger|plain {braces} without arguments" }, target.Logs.ToArray());
            Assert.False(log.IsDebugEnabled());
            // Level.Warning is written as NLog's Warn, which the Info minimum allows.
            Assert.True(log.IsLevelEnabled(Logger.Level.Warning));
        }

        [Fact]
        public void MethodLoggerWritesEnterAndLeaveAroundTheMethod()
        {
            var target = Configure("Tests.Method", NLog.LogLevel.Trace);
            var log = Logger.GetLogger("Tests.Method");

            // Creating the method logger writes the Enter line at Trace, and disposing it writes
            // Leave. The calling method's name is picked up without being passed in.
            using (var ml = LoggerHelper.CreateMethodLogger(log))
            {
                ml.Info("{0} done", 2);
            }

            Assert.Equal(new[]
            {
                "Trace|Tests.Method|MethodLoggerWritesEnterAndLeaveAroundTheMethod : Enter",
                "Info|Tests.Method|MethodLoggerWritesEnterAndLeaveAroundTheMethod : 2 done",
                "Trace|Tests.Method|MethodLoggerWritesEnterAndLeaveAroundTheMethod : Leave",
            }, target.Logs.ToArray());
        }

        [Fact]
        public void ExceptionGetsItsStackTraceOnlyAtError()
        {
            var target = Configure("Tests.Exception", NLog.LogLevel.Trace);
            var log = Logger.GetLogger("Tests.Exception");
            System.Exception thrown;
            try { throw new System.InvalidOperationException("boom"); }
            catch (System.Exception e) { thrown = e; }

            log.Exception(thrown);
            log.Exception(thrown, Logger.Level.Error);

            // The default level is Warn. The text is the exception's type name, a \n\r\t separator
            // and the message, with nothing after it.
            Assert.Equal("Warn|Tests.Exception|InvalidOperationException\n\r\tboom", target.Logs[0]);
            Assert.StartsWith("Error|Tests.Exception|InvalidOperationException\n\r\tboom", target.Logs[1]);
            Assert.Contains(nameof(ExceptionGetsItsStackTraceOnlyAtError), target.Logs[1]);
        }
    }
}
