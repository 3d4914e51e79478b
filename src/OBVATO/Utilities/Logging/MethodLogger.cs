/*
 * Scopes logging to one method. The constructor logs an Enter trace for the method name and
 * Dispose logs the matching Leave, which fits a using block. Each level method prefixes the
 * message with the method name and passes it to the wrapped Logger only when that level is
 * enabled.
 */
using System;
using System.Diagnostics;

namespace OBVATO.Utilities.Logging
{
    public class MethodLogger : IDisposable
    {
        private Logger m_logger;
        private String m_methodName;

        public MethodLogger(Logger logger, String methodName)
        {
            this.m_logger = logger;
            this.m_methodName = methodName;
            // Enter is logged at construction, so an instance that is never disposed leaves no
            // Leave entry.
            this.m_logger.EnterMethod(methodName);
        }

        public void Trace(String message, params object[] arguments)
        {
            if (this.m_logger.IsTraceEnabled())
            {
                // The method name is joined before the arguments are applied by the wrapped
                // logger: Trace("x={0}", 5) from Load becomes "Load : x={0}" with 5 as its
                // argument.
                this.m_logger.Trace(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Debug(String message, params object[] arguments)
        {
            if (this.m_logger.IsDebugEnabled())
            {
                this.m_logger.Debug(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Info(String message, params object[] arguments)
        {
            if (this.m_logger.IsInfoEnabled())
            {
                this.m_logger.Info(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Warn(String message, params object[] arguments)
        {
            if (this.m_logger.IsWarningEnabled())
            {
                this.m_logger.Warn(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Error(String message, params object[] arguments)
        {
            if (this.m_logger.IsErrorEnabled())
            {
                this.m_logger.Error(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Fatal(String message, params object[] arguments)
        {
            if (this.m_logger.IsFatalEnabled())
            {
                this.m_logger.Fatal(String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Log(Logger.Level level, String message, params object[] arguments)
        {
            if (this.m_logger.IsLevelEnabled(level))
            {
                this.m_logger.Log(level, String.Format("{0} : {1}", this.m_methodName, message), arguments);
            }
        }

        public void Dispose()
        {
            // Calling Dispose twice logs Leave twice.
            this.m_logger.LeaveMethod(this.m_methodName);
            GC.SuppressFinalize(this);
        }
    }
}
