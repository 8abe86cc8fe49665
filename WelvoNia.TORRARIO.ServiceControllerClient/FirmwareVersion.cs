/*
 * Holds four firmware strings filled by ReadFirmwareVersion; all stay strings, so no date or
 * version parsing happens here.
 */
using System.Runtime.Serialization;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/SyleRa")]
    public class FirmwareVersion : IExtensibleDataObject
    {
        [DataMember]
        public string Revision;
        [DataMember]
        public string RevisionDate;
        [DataMember]
        public string BuildDate;
        [DataMember]
        public string Version;

        /// <summary>
        /// Keeps unknown serialized members through round trips.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
