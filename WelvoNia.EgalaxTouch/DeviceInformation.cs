/*
 * Data contract carrying the touch device's name and version; its namespace must match the
 * service's so the serializer binds the members.
 */
using System.Runtime.Serialization;

namespace WelvoNia.EgalaxTouch
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EGalaxTouchService")]
    public class DeviceInformation : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string TouchName;

        [DataMember]
        public string TouchVersion;
    }
}
