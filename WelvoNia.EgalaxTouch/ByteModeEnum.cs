/*
 * Data contract for one selectable mode that pairs a byte value with its name, returned in lists
 * by the touch service.
 */
using System.Runtime.Serialization;

namespace WelvoNia.EgalaxTouch
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EGalaxTouchService")]
    public class ByteModeEnum : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public byte Value;

        [DataMember]
        public string Name;
    }
}
