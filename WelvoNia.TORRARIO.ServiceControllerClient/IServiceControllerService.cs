/*
 * Defines the operations a client calls on the service over a duplex channel whose callbacks go to
 * IServiceControllerCallback. Most calls report success as a bool and hand their results back
 * through out parameters. Start on the client calls GetComPortOfServiceController, then Open with
 * that port.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    [ServiceContract(CallbackContract = typeof(IServiceControllerCallback))]
    public interface IServiceControllerService
    {
        [OperationContract]
        string[] GetPorts();

        [OperationContract]
        string GetComPortOfServiceController();

        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        bool IsAlive();

        /// <summary>
        /// Besides returning false, Open can fail with a fault carrying a string, which the client
        /// sees as a FaultException&lt;string&gt;.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(string))]
        bool Open(string port);

        [OperationContract]
        bool Close();

        [OperationContract]
        bool ReadFirmwareVersion(out FirmwareVersion firmwareVersion);

        [OperationContract]
        bool RestartController();

        [OperationContract]
        bool EnterBootloader();

        [OperationContract]
        bool ReadProductionData(EEPROM eeprom, out ProductionData productionData);

        [OperationContract]
        bool WriteProductionData(EEPROM eeprom, ProductionData data);

        /// <summary>
        /// The mask travels as int while Features is uint; every bit the enum names lies at or
        /// below 0x8000, so a cast between them keeps those bits.
        /// </summary>
        [OperationContract]
        bool ReadFeatureMask(out int features);

        [OperationContract]
        bool WriteFeatureMask(int mask);

        [OperationContract]
        bool ReadKeypadSensitivity(out int sensitivity);

        [OperationContract]
        bool ReadDiagnosticData(out DiagnosticData data);

        [OperationContract]
        bool ReadTemperatureData(EEPROM eeprom, out List<TemperatureDataItem> cpu_off, out List<TemperatureDataItem> cpu_on);

        [OperationContract]
        bool WriteKeypadSensitivity(int val);

        /// <summary>
        /// The int carries the bits named by FiberOpticStatus.
        /// </summary>
        [OperationContract]
        bool ReadFiberOpticStatus(out int status);

        [OperationContract]
        bool ReadKeypadLocked(out bool locked);

        [OperationContract]
        bool WriteKeypadLocked(bool locked);

        [OperationContract]
        bool ReadKeypadAutoLockTime(out ushort autoLockTime);

        [OperationContract]
        bool WriteKeypadAutoLockTime(ushort autoLockTime);

        [OperationContract]
        [FaultContract(typeof(string))]
        void SendRAWCommand(string command);
    }
}
