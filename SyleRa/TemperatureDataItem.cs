/*
 * Data contract for one temperature band, bounded by low and upper limits, with an integer
 * duration attached.
 */
using System.Runtime.Serialization;

namespace SyleRa {
  [DataContract]
  public class TemperatureDataItem : IExtensibleDataObject {
    [DataMember]
    public double Temperature_Range_Low;

    [DataMember]
    public double Temperature_Range_Up;

    [DataMember]
    public int Duration;

    public ExtensionDataObject ExtensionData { get; set; }
  }
}
