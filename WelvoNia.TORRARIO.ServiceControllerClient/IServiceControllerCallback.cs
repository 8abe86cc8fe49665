/*
 * Declares the one-way messages the service pushes to a connected client without waiting for a
 * reply; ServiceControllerServiceClient raises an event for each.
 */
using System.ServiceModel;

namespace WelvoNia.TORRARIO.ServiceControllerClient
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
