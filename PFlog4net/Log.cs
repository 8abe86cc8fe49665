using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace PFlog4net
{
    /// <summary>
    /// Logging on top of log4net. Loggers are named after the caller's type (the caller itself when it
    /// is a Type), and each message names the calling member.
    /// </summary>
    public static class Log
    {
        private static Hierarchy Hierarchy => (Hierarchy)LogManager.GetRepository();

        /// <summary>
        /// Logs at Info and above to a file named after the program in the temp folder.
        /// </summary>
        public static void CreateInstance()
        {
            CreateInstance(Level.Info);
        }

        /// <summary>
        /// Logs at the given level and above; the log file is set up on the first call only.
        /// </summary>
        public static void CreateInstance(Level level)
        {
            if (!Hierarchy.Configured)
            {
                var name = (Assembly.GetEntryAssembly() ?? typeof(Log).Assembly).GetName().Name;
                var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
                layout.ActivateOptions();
                var appender = new FileAppender { File = Path.Combine(Path.GetTempPath(), name + ".log"), Layout = layout };
                appender.ActivateOptions();
                CreateInstance(new IAppender[] { appender });
            }

            Hierarchy.Root.Level = level;
        }

        /// <summary>
        /// Logs to the given appenders; each appender's threshold decides what it takes.
        /// </summary>
        public static void CreateInstance(IAppender[] appenders)
        {
            foreach (var appender in appenders)
                Hierarchy.Root.AddAppender(appender);

            Hierarchy.Root.Level = Level.All;
            Hierarchy.Configured = true;
        }

        public static void Debug(object caller, string message, Exception ex = null, [CallerMemberName] string memberName = "")
        {
            Write(caller, Level.Debug, message, ex, memberName);
        }

        public static void Info(object caller, string message, Exception ex = null, [CallerMemberName] string memberName = "")
        {
            Write(caller, Level.Info, message, ex, memberName);
        }

        public static void Error(object caller, string message, Exception ex = null, [CallerMemberName] string memberName = "")
        {
            Write(caller, Level.Error, message, ex, memberName);
        }

        public static void DebugEnterFunction(object caller, [CallerMemberName] string memberName = "")
        {
            Write(caller, Level.Debug, "Enter", null, memberName);
        }

        public static void DebugExitFunction(object caller, [CallerMemberName] string memberName = "")
        {
            Write(caller, Level.Debug, "Exit", null, memberName);
        }

        private static void Write(object caller, Level level, string message, Exception ex, string memberName)
        {
            var type = caller as Type ?? caller.GetType();
            var logger = LogManager.GetLogger(type).Logger;
            if (logger.IsEnabledFor(level))
                logger.Log(type, level, $"{memberName}: {message}", ex);
        }
    }
}
