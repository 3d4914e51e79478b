using System;

namespace OBVATO.Utilities.Logging
{
    /// <summary>
    /// A named logger. Callers get one with GetLogger and write at a Level; the messages go
    /// through NLog (NLogLogger) to the targets of the loaded NLog configuration.
    /// </summary>
    public abstract class Logger
    {
        /// <summary>
        /// The levels, from the most detailed to the most severe. The upper-case and other names
        /// are the same levels under the names some callers use.
        /// </summary>
        public enum Level
        {
            Trace,
            Debug,
            Info,
            Warning,
            Error,
            Fatal,

            Verbose = Trace,
            Diagnostic = Debug,
            Normal = Info,
            LVL_WARN = Warning,
            ERROR = Error,
            Exception = Error,
            METHOD_ERROR = Error,
            FATAL = Fatal,
        }

        private readonly String m_name;

        protected Logger(String name)
        {
            this.m_name = name;
        }

        public String Name
        {
            get { return this.m_name; }
        }

        /// <summary>
        /// Returns the logger of the given name, usually the full name of the calling class.
        /// </summary>
        public static Logger GetLogger(String name)
        {
            return new NLogLogger(name);
        }

        public abstract void Trace(String message, params object[] arguments);

        public abstract void Debug(String message, params object[] arguments);

        public abstract void Info(String message, params object[] arguments);

        public abstract void Warn(String message, params object[] arguments);

        public abstract void Error(String message, params object[] arguments);

        public abstract void Error(Exception exception, String message = null);

        public abstract void Fatal(String message, params object[] arguments);

        public abstract void Log(Level level, String message, params object[] arguments);

        public abstract bool IsTraceEnabled();

        public abstract bool IsDebugEnabled();

        public abstract bool IsInfoEnabled();

        public abstract bool IsWarningEnabled();

        public abstract bool IsErrorEnabled();

        public abstract bool IsFatalEnabled();

        public abstract bool IsLevelEnabled(Level level);
    }
}
