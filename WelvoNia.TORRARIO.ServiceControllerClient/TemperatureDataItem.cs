/*
 * Describes one temperature band with its lower and upper bound and a duration;
 * ReadTemperatureData returns two lists of these, cpu_off and cpu_on.
 */
using System.Runtime.Serialization;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/SyleRa")]
    public class TemperatureDataItem : IExtensibleDataObject
    {
        [DataMember]
        public double Temperature_Range_Low;
        [DataMember]
        public double Temperature_Range_Up;
        [DataMember]
        public int Duration;

        public ExtensionDataObject ExtensionData { get; set; }
    }
}
