/*
 * WCF contract for driving the service controller through a serial port, with a duplex callback
 * channel for events. Most operations report success as a bool and pass results back through out
 * parameters. Open and SendRAWCommand also declare string faults.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace SyleRa
{
    /// <summary>
    /// Binds IServiceControllerCallback as the duplex callback contract, so a client must connect
    /// with a callback instance to receive button and raw-data events.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IServiceControllerCallback))]
    public interface IServiceControllerService
    {
        #region Remote Code Signature

        [OperationContract]
        string[] GetPorts();

        #endregion

        [OperationContract]
        string GetComPortOfServiceController();

        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        bool IsAlive();

        /// <summary>
        /// Declares a string fault, so a failure to open can reach the client as
        /// FaultException&lt;string&gt; and not only as a false result.
        /// </summary>
        [FaultContract(typeof(string))]
        [OperationContract]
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
        /// The mask travels as an int, while the Features flags are uint-based, so callers cast
        /// between the two.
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
        
        /// <summary>
        /// Has no return value, so a failure can surface only as the declared string fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(string))]
        void SendRAWCommand(string command);
    }
}
