/*
 * Data contract for the device's mouse mode, glove mode and touch-disable flag; the service
 * returns it on read and takes it back on write.
 */
using System.Runtime.Serialization;

namespace WelvoNia.EgalaxTouch
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EGalaxTouchService")]
    public class DeviceSettings : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public byte MouseMode;

        [DataMember]
        public byte GloveMode;

        [DataMember]
        public bool TouchDisable;
    }
}
