/*
 * One-way callbacks that the service pushes to a connected client: raw data, button press changes
 * and I2C watchdog warnings.
 */
using System.ServiceModel;

namespace SyleRa
{
    [ServiceContract]
    public interface IServiceControllerCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnRAWDataReceived(string data);

        [OperationContract(IsOneWay = true)]
        void OnButtonPressChanged(SCButton button, bool pressed);

        [OperationContract(IsOneWay = true)]
        void OnI2CWatchDogWarning(int level);
    }
}
