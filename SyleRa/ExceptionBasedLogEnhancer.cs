/*
 * A log4net filter that never drops events: before returning Neutral, so later filters and
 * appenders still decide, it stamps each event's EventID property from its level.
 */
using log4net.Core;
using log4net.Filter;
using log4net.Util;

namespace SyleRa {
  public partial class Log {
    public class ExceptionBasedLogEnhancer : FilterSkeleton {
      private const string EventLogKeyEventId = "EventID";

      private const string EventLogKeyCategory = "Category";

      public override FilterDecision Decide(LoggingEvent loggingEvent) {
        Level level = loggingEvent.Level;

        if(level != null)
          EnhanceWithLevel(loggingEvent.Properties, level);

        return FilterDecision.Neutral;
      }

      private static void EnhanceWithLevel(PropertiesDictionary properties, Level level) {
        properties[EventLogKeyEventId] = GetEventId(level);
      }

      private static int GetEventId(Level level) {
        // The log4net level value is offset by 1000, so Info (40000) yields event ID 41000.
        return 1000 + level.Value;
      }
    }
  }
}
