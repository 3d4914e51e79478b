/*
 * Adds extension methods to the project's Logger that write messages in fixed formats: method
 * enter and leave traces, variable values, exceptions and elapsed times. It also creates
 * MethodLogger scopes and ProgressLogger instances. The public format constants hold the same
 * strings the methods use inline.
 */
using System;

namespace OBVATO.Utilities.Logging
{
    public static class LoggerHelper
    {
        public const String c_EnterMethod = "{0} : Enter";
        public const String c_LeaveMethod = "{0} : Leave";
        public const String c_Value = "Value : {0} = {1}";
        public const String c_Exception = "{0}\n\r\t{1}";
        public const String c_CreateObject = "Create Object : {0}";
        public const String c_Dispose = "{0} : Dispose";

        public static void EnterMethod(this Logger self, String method)
        {
            self.Trace("{0} : Enter", new object[]
            {
                    method
            });
        }

        public static void LeaveMethod(this Logger self, String method)
        {
            self.Trace("{0} : Leave", new object[]
            {
                    method
            });
        }

        /// <summary>
        /// CallerMemberName fills method with the caller's name when it is omitted, so using
        /// (log.CreateMethodLogger()) logs Enter now and Leave on Dispose.
        /// </summary>
        public static MethodLogger CreateMethodLogger(this Logger self, [System.Runtime.CompilerServices.CallerMemberName] String method = "")
        {
            return new MethodLogger(self, method);
        }

        public static void Exception(this Logger self, Exception e, Logger.Level level = Logger.Level.Warning)
        {
            // Only Error and Fatal add the stack trace; other levels log the exception's type name
            // and message only.
            if (level == Logger.Level.Error || level == Logger.Level.Fatal)
            {
                // Produces, for example, "InvalidOperationException", then newline, carriage
                // return and tab, then the message and stack trace.
                self.Log(level
                        , "{0}\n\r\t{1}"
                        , e.GetType().Name
                        , e.Message + Environment.NewLine + e.StackTrace);
            }
            else
            {
                self.Log(level
                        , "{0}\n\r\t{1}"
                        , e.GetType().Name, e.Message);
            }
        }

        public static void Value(this Logger self, String variable, String value)
        {
            self.Trace("Value : {0} = {1}", new object[]
                {
                    variable
                    , value
                });
        }

        /// <summary>
        /// Returns null when the level is disabled, so no timer runs; LogWatch and LogWatchSeconds
        /// accept that null and log nothing.
        /// </summary>
        public static System.Diagnostics.Stopwatch GetWatch(this Logger self, Logger.Level level = Logger.Level.Debug)
        {
            System.Diagnostics.Stopwatch s = null;
            if (self.IsLevelEnabled(level))
            {
                s = new System.Diagnostics.Stopwatch();
                s.Start();
            }
            return s;
        }

        public static void LogWatch(this Logger self, System.Diagnostics.Stopwatch watch, String msg, Logger.Level level = Logger.Level.Debug)
        {
            if (watch != null)
            {
                if (watch.IsRunning)
                {
                    watch.Stop();
                }
                // The watch is stopped first so the reported value is fixed; msg receives the
                // elapsed TimeSpan as its single argument.
                self.Log(level, msg, watch.Elapsed);
            }
        }

        public static void LogWatchSeconds(this Logger self, System.Diagnostics.Stopwatch watch, String msg, Logger.Level level = Logger.Level.Debug)
        {
            if (watch != null)
            {
                if (watch.IsRunning)
                {
                    watch.Stop();
                }
                // Seconds use the invariant culture, so 1.5 is written as "1.5" even where the
                // current culture uses a decimal comma.
                self.Log(level, msg, watch.Elapsed.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public static ProgressLogger GetProgress(this Logger self, long numberOfIterations, int numSteps = 0)
        {
            return new ProgressLogger(self, numberOfIterations, numSteps);
        }
    }
}
