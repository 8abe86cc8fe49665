/*
 * Holds five identification strings read from or written to the store chosen by EEPROM, through
 * ReadProductionData and WriteProductionData; dates stay unparsed strings.
 */
using System.Runtime.Serialization;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/SyleRa")]
    public class ProductionData : IExtensibleDataObject
    {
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
