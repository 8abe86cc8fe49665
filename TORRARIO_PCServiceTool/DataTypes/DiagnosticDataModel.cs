/*
 * Wraps one device diagnostic record in get-only values and groups each unit's three temperature
 * readings into a TemperatureDataModel.
 */
using WelvoNia.TORRARIO.ServiceControllerClient;

namespace TORRARIO_PCServiceTool.DataTypes
{
    /// <summary>
    /// Copies the diagnostic data read from the device; a null input leaves every property empty.
    /// </summary>
    public class DiagnosticDataModel
    {
        public int OnTime { get; }

        public int PoweredTime { get; }

        public TemperatureDataModel TcuTemperature { get; }

        public TemperatureDataModel DpuTemperature { get; }

        public DiagnosticDataModel(DiagnosticData data)
        {
            // On null, both ints stay 0 and both temperature models stay null, so callers must
            // check them.
            if (data == null)
                return;

            OnTime = data.TCU_OnTime;
            PoweredTime = data.TCU_PoweredTime;
            // The readings are passed as current, min, max, the same order for both units.
            TcuTemperature = new TemperatureDataModel(data.TCU_Temp_Current, data.TCU_Temp_CPU_On_Min, data.TCU_Temp_CPU_On_Max);
            DpuTemperature = new TemperatureDataModel(data.DPU_Temp_Current, data.DPU_Temp_CPU_On_Min, data.DPU_Temp_CPU_On_Max);
        }
    }
}
