/*
 * Data contract holding firmware revision, dates and version as plain strings; ExtensionData keeps
 * undeclared members across round trips.
 */
using System;
using System.Management;
using System.Runtime.Serialization;

namespace SyleRa {
  [DataContract]
  public class FirmwareVersion : IExtensibleDataObject {
    [DataMember]
    public String Revision;

		[DataMember]
		public String RevisionDate;

		[DataMember]
		public String BuildDate;

		[DataMember]
		public String Version;

    public ExtensionDataObject ExtensionData { get; set; }
  }
}
