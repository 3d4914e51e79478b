/*
 * Adapts the project's Logger abstraction to NLog. The static constructor runs once before the
 * type is first used; when NLog has no configuration yet, it loads an XML configuration file named
 * in the registry. Each instance wraps the NLog logger of the same name. The level methods check
 * whether their level is enabled and then go through the private Log, which formats the message,
 * tags it with the AppDomain's friendly name and sends it as one LogEventInfo. Log(Level, …) and
 * IsLevelEnabled map the project's levels onto these methods.
 */
using NLog;
using System;
using System.Linq;
using System.Diagnostics;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Utilities.Logging
{
    internal class NLogLogger : Logger
    {
        private NLog.Logger m_logger;

        static NLogLogger()
        {
            // A configuration that is already in place takes precedence; the registry is consulted
            // only when there is none.
            if (LogManager.Configuration == null)
            {
                // we don't know what the application should be; so we will check a registry key and see if this app was set up to use an NLog file.
                String key = FenmeRoRegistry.ProductKey() + "\\NLogConfig";

                // The key under HKLM is opened read-only; if it does not exist, NLog is left
                // unconfigured.
                Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, false);
                if (root != null)
                {
                    try
                    {
                        String exeName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                        // Value names are process names compared without regard to case; the
                        // process name carries no .exe extension.
                        if (!root.GetValueNames().Contains(exeName, StringComparer.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // Registers this process with an empty value so it shows up under
                                // the key. This needs write access to HKLM; if opening for write
                                // throws, the error is swallowed and the read-only handle is kept.
                                root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, true);
                                root.SetValue(exeName, "", Microsoft.Win32.RegistryValueKind.String);
                            }
                            catch { }
                        }

                        // Lookup order: the value named after this process first, then the key's
                        // default value. An empty name or a missing file falls through, so a newly
                        // registered process with an empty value uses the default value's file.
                        String fileName = root.GetValue(exeName) as String;
                        if (!String.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
                        {
                            LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(fileName);
                        }
                        else
                        {
                            fileName = root.GetValue(null) as String;
                            if (!String.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
                            {
                                LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(fileName);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        public NLogLogger(String name)
            : base(name)
        {
            // Each instance uses NLog's logger of the same name, so its enabled levels follow the
            // NLog rules for that name.
            m_logger = LogManager.GetLogger(name);
        }

        public override void Trace(String message, params object[] arguments)
        {
            if (IsTraceEnabled())
            {
                // The enabled check comes before formatting, so a disabled level costs no string
                // formatting.
                Log(NLog.LogLevel.Trace, message, arguments);
            }
        }

        public override void Debug(String message, params object[] arguments)
        {
            if (IsDebugEnabled())
            {
                Log(NLog.LogLevel.Debug, message, arguments);
            }
        }

        public override void Info(String message, params object[] arguments)
        {
            if (IsInfoEnabled())
            {
                Log(NLog.LogLevel.Info, message, arguments);
            }
        }

        public override void Warn(String message, params object[] arguments)
        {
            if (IsWarningEnabled())
            {
                Log(NLog.LogLevel.Warn, message, arguments);
            }
        }

        public override void Error(String message, params object[] arguments)
        {
            if (IsErrorEnabled())
            {
                Log(NLog.LogLevel.Error, message, arguments);
            }
        }


        /// <summary>
        /// Passes the exception itself to NLog at Fatal and, separately, the message (or the
        /// exception's message when it is null) at Error. With both levels enabled, two entries are
        /// written. Neither entry carries the AppDomain property that the private Log adds.
        /// </summary>
        public override void Error(Exception exception, string message = null)
        {
            if (IsFatalEnabled())
            {
                m_logger.Fatal(exception);
            }
            if (IsErrorEnabled())
            {
                m_logger.Error(message ?? exception.Message);
            }
        }

        public override void Fatal(String message, params object[] arguments)
        {
            if (IsFatalEnabled())
            {
                Log(NLog.LogLevel.Fatal, message, arguments);
            }
        }

        public override void Log(Level level, String message, params object[] arguments)
        {
            // Levels other than the six listed fall through the switch and are not logged.
            switch (level)
            {
                case Logger.Level.Trace:
                {
                    Trace(message, arguments);
                }
                break;
                case Logger.Level.Debug:
                {
                    Debug(message, arguments);
                }
                break;
                case Logger.Level.Info:
                {
                    Info(message, arguments);
                }
                break;
                case Logger.Level.Warning:
                {
                    Warn(message, arguments);
                }
                break;
                case Logger.Level.Error:
                {
                    Error(message, arguments);
                }
                break;
                case Logger.Level.Fatal:
                {
                    Fatal(message, arguments);
                }
                break;
            }
        }

        public override bool IsTraceEnabled()
        {
            return m_logger.IsTraceEnabled;
        }

        public override bool IsDebugEnabled()
        {
            return m_logger.IsDebugEnabled;
        }

        public override bool IsInfoEnabled()
        {
            return m_logger.IsInfoEnabled;
        }

        public override bool IsWarningEnabled()
        {
            return m_logger.IsWarnEnabled;
        }

        public override bool IsErrorEnabled()
        {
            return m_logger.IsErrorEnabled;
        }

        public override bool IsFatalEnabled()
        {
            return m_logger.IsFatalEnabled;
        }

        public override bool IsLevelEnabled(Level level)
        {
            bool retVal = false;
            // A level not listed reports false.
            switch (level)
            {
                case Level.Trace:
                retVal = IsTraceEnabled();
                break;
                case Level.Debug:
                retVal = IsDebugEnabled();
                break;
                case Level.Info:
                retVal = IsInfoEnabled();
                break;
                case Level.Warning:
                retVal = IsWarningEnabled();
                break;
                case Level.Error:
                retVal = IsErrorEnabled();
                break;
                case Level.Fatal:
                retVal = IsFatalEnabled();
                break;
            }
            return retVal;
        }

        private void Log(NLog.LogLevel level, String message, params Object[] arguments)
        {
            String msg = message;
            // The message is formatted only when arguments are given, so braces in a message
            // without arguments are logged as is; with arguments, string.Format throws on
            // malformed braces.
            if (arguments != null && arguments.Length > 0)
            {
                msg = string.Format(message, arguments);
            }
            NLog.LogEventInfo logEvent = new NLog.LogEventInfo(level, m_logger.Name, msg);
            // Each event carries the AppDomain's friendly name as an "AppDomain" event property,
            // which NLog layouts can read through the event properties.
            logEvent.Properties["AppDomain"] = AppDomain.CurrentDomain.FriendlyName;

            m_logger.Log(logEvent);
        }
    }
}
