/*
 * Wraps an NLog logger behind per-level methods and a global switch. Instances come only from
 * GetLogger, and each call is forwarded only when its level is enabled.
 */
using System;
using NLog;

namespace Bratador.Common
{
    public class Logger
    {
        /// <summary>
        /// Reads and sets NLog's global logging state, and the setter repeats Enable or Disable
        /// until IsLoggingEnabled reports the requested value, so one call is not assumed to be
        /// enough.
        /// </summary>
        public static bool Enabled
        {
            get { return LogManager.IsLoggingEnabled(); }
            set
            {
                if (value)
                    while (!Enabled)
                        LogManager.EnableLogging();
                else
                    while (Enabled)
                        LogManager.DisableLogging();
            }
        }
        
        public void Trace(string message, Exception exception = null)
        {
            Log(LogLevel.Trace, message, exception);
        }

        public void Debug(string message, Exception exception = null)
        {
            Log(LogLevel.Debug, message, exception);
        }

        public void Info(string message, Exception exception = null)
        {
            Log(LogLevel.Info, message, exception);
        }

        public void Warn(string message, Exception exception = null)
        {
            Log(LogLevel.Warn, message, exception);
        }

        public void Error(string message, Exception exception = null)
        {
            Log(LogLevel.Error, message, exception);
        }

        /// <summary>
        /// Unlike the other levels, the exception argument has no default here.
        /// </summary>
        public void Fatal(string message, Exception exception)
        {
            Log(LogLevel.Fatal, message, exception);
        }

        private readonly NLog.Logger _impl;

        private Logger(NLog.Logger impl)
        {
            _impl = impl;
        }

        public static Logger GetLogger(string name)
        {
            return new Logger(LogManager.GetLogger(name));
        }

        private void Log(LogLevel level, string message, Exception exception)
        {
            // Checking the level first avoids building an event for disabled levels, and the event
            // carries the wrapped logger's name.
            if (_impl.IsEnabled(level))
                _impl.Log(new LogEventInfo(level, _impl.Name, message) {Exception = exception});
        }
    }
}
