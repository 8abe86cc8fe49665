/*
 * Sets display brightness through the WMI root\WMI namespace by calling WmiSetBrightness on the
 * first WmiMonitorBrightnessMethods instance found.
 */
using System.Management;

namespace SyleRa {
  public class Brightness {
    /**
     * Set the brightness of the first monitor found.
     */
    public static void SetBrightness(byte targetBrightness) {
      ManagementScope scope = new ManagementScope(@"root\WMI");
      SelectQuery query = new SelectQuery("WmiMonitorBrightnessMethods");

      using(var mos = new ManagementObjectSearcher(scope, query)) {
        using(var moc = mos.Get()) {
          foreach(ManagementObject item in moc) {
            // The break leaves any further monitors unchanged; if no instance is found the method
            // returns silently.
            item.InvokeMethod("WmiSetBrightness", new object[] { uint.MaxValue, targetBrightness });
            break;
          }
        }
      }
    }
  }
}
