/*
 * Data contract holding serial, part and production numbers, type code and production date as
 * strings; ExtensionData keeps undeclared members on round trips.
 */
using System.Runtime.Serialization;

namespace SyleRa {
  [DataContract]
  public class ProductionData : IExtensibleDataObject {
    [DataMember]
    public string SerialNumber;

    [DataMember]
    public string PartNumber;
    
    [DataMember]
    public string ProductionNumber;

    [DataMember]
    public string Typecode;

    [DataMember]
    public string ProductionDate;

    public ExtensionDataObject ExtensionData { get; set; }
  }
}
