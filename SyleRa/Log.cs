/*
 * Static logging facade over log4net: each public method first calls CreateInstance, which
 * configures the repository once per process, then logs through a logger named after the caller's
 * runtime type. Configuration comes from an XML file beside the executable if present, otherwise
 * from code sending Info and above to the Windows event log.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using log4net.Util;
using System;
using System.IO;

namespace SyleRa { 
  public partial class Log {
    private static bool configured = false;
    private static readonly object syncObject = new object();

    private static void CreateInstance() {
      // The flag is read and set under the lock so concurrent first calls cannot both add an
      // event-log appender.
      lock(syncObject)
      if(!configured) {
        // A file of this name beside the service, where only administrators write, replaces the
        // event-log defaults and is watched for changes.
        FileInfo log4net_config = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net_config.xml"));
        if(log4net_config.Exists) {
          XmlConfigurator.ConfigureAndWatch(log4net_config);
        } else {
          Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();

          PatternLayout layout = new PatternLayout();
          layout.ConversionPattern = "%date [%thread] %-5level %logger - %message%newline";
          // log4net applies a layout's or appender's settings only after ActivateOptions, so the
          // pattern must be set first.
          layout.ActivateOptions();

          var appender = new EventLogAppender { EventId = 1000, ApplicationName = "Dordevel+Quadalio TORRARIO Service", Threshold = Level.Debug };
          appender.Layout = layout;

          appender.ActivateOptions();

          hierarchy.Root.AddAppender(appender);
          // Root level Info overrides the appender's Debug threshold, so Debug calls are dropped
          // under these defaults.
          hierarchy.Root.Level = Level.Info;

          hierarchy.Configured = true;
        }

        configured = true;
      }
    }

    #region Logging methods
    public static void Debug(object o, String message) {
      CreateInstance();

      // o must not be null, as GetType on it throws.
      ILog log = LogManager.GetLogger(o.GetType());

      if(log.IsDebugEnabled)
        log.Debug(message);
    }

    public static void Info(object o, String message) {
      CreateInstance();

      ILog log = LogManager.GetLogger(o.GetType());

      if(log.IsInfoEnabled)
        log.Info(message);
    }

    public static void Error(object o, String message) {
      CreateInstance();

      ILog log = LogManager.GetLogger(o.GetType());

      if(log.IsErrorEnabled)
        log.Error(message);        
    }

    public static void Fatal(object o, String message) {
      CreateInstance();

      ILog log = LogManager.GetLogger(o.GetType());

      if(log.IsFatalEnabled) 
        log.Fatal(message);
    }

    public static void Warn(object o, String message) {
      CreateInstance();

      ILog log = LogManager.GetLogger(o.GetType());

      if(log.IsWarnEnabled)
        log.Warn(message);
    }
    #endregion
  }
}
