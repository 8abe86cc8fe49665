/*
 * WCF contract for the local touch service: it reads device information, reads settings and writes
 * them back, and lists the byte values and names for mouse and glove modes.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace WelvoNia.EgalaxTouch
{
    [ServiceContract]
    public interface IEGalaxTouchService
    {
        [OperationContract]
        string GetVersion();

        [OperationContract]
        Task<DeviceInformation> ReadDeviceInfoAsync();

        [OperationContract]
        Task<DeviceSettings> ReadDeviceSettingsAsync();

        [OperationContract]
        Task<bool> WriteDeviceSettingsAsync(DeviceSettings deviceSettings);

        [OperationContract]
        List<ByteModeEnum> GetAvailableMouseModes();

        [OperationContract]
        List<ByteModeEnum> GetAvailableGloveModes();
    }
}
