/*
 * Data contract for TCU and DPU readings: two time counters plus current, minimum and maximum
 * temperatures.
 */
using System.Runtime.Serialization;

namespace SyleRa {
  [DataContract]
  public class DiagnosticData : IExtensibleDataObject {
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
    /// Holds members unknown to this contract so they survive a deserialize-serialize round trip.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
  }
}
