/*
 * Carries integer counters and temperature readings as a data contract that ReadDiagnosticData
 * hands back through an out parameter.
 */
using System.Runtime.Serialization;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/SyleRa")]
    public class DiagnosticData : IExtensibleDataObject
    {
        [DataMember]
        public int TCU_OnTime;
        [DataMember]
        public int TCU_PoweredTime;
        [DataMember]
        public double TCU_Temp_Current;
        [DataMember]
        public double TCU_Temp_CPU_On_Min;
        [DataMember]
        public double TCU_Temp_CPU_On_Max;
        [DataMember]
        public double DPU_Temp_Current;
        [DataMember]
        public double DPU_Temp_CPU_On_Min;
        [DataMember]
        public double DPU_Temp_CPU_On_Max;

        /// <summary>
        /// Keeps members the serializer receives but this class does not declare, so they survive a
        /// round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }
    }
}
