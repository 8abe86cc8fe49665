using System;
using System.ServiceModel;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    /// <summary>
    /// The start status values.
    /// </summary>
    public enum StartResultEnum
    {
        Success,
        ServiceNotFound,
        SerialPortNotFound,
        SerialPortNotOpened
    }

    /// <summary>
    /// The client implementation to communicate with the Service Controller Service. This implementation
    /// uses the same duplex channel implementation to send commands to the service (the service proxy) and register itself 
    /// as a call back to receive async events from the service.
    /// </summary>
    public class ServiceControllerServiceClient : IServiceControllerCallback
    {
        /// <summary>
        /// Event that is raised when RAW data is received from the service
        /// </summary>
        public event EventHandler<string> OnRawDataReceived;
        /// <summary>
        /// Event that is raised when Button press event is received from the service
        /// </summary>
        public event EventHandler<ButtonPressEventArg> OnButtonPressReceived;
        /// <summary>
        /// Event that is raised when I2C warning event is received from the service
        /// </summary>
        public event EventHandler<I2CWarningDetector.I2CWarning> OnI2CWarningReceived;
        /// <summary>
        /// Event that is raised when Service Proxy is faulted.
        /// </summary>
        public event EventHandler OnServiceProxyFaulted;
        /// <summary>
        /// Event that is raised when Service Proxy is opened.
        /// </summary>
        public event EventHandler OnServiceProxyOpened;
        /// <summary>
        /// Event that is raised when Duplex Channel Factory is Opened
        /// </summary>
        public event EventHandler OnDuplexChannelFactoryOpened;
        /// <summary>
        /// Event that is raised when Duplex Channel Factory is Closed
        /// </summary>
        public event EventHandler OnDuplexChannelFactoryClosed;
        /// <summary>
        /// Event that is raised when Duplex Channel Factory is Faulted
        /// </summary>
        public event EventHandler OnDuplexChannelFactoryFaulted;

        private IServiceControllerClientLog Log { get; }
        private readonly I2CWarningDetector warningDetector;
        private readonly object syncObject = new object();

        /// <summary>
        /// The constructor
        /// </summary>
        public ServiceControllerServiceClient(IServiceControllerClientLog log)
        {
            // With a null log, a NullLogger is used so later Log calls need no null checks.
            Log = log ?? new NullLogger();
            warningDetector = new I2CWarningDetector(Log);
            // Set here so the property is never null before the first level report.
            I2CWarning = warningDetector.GetI2CWarning();
        }

        /// <summary>
        /// This function should be called to start the Service Controller Client.
        /// </summary>
        /// <returns>
        /// Success if everything is fine. Otherwise, returns SerialPortNotFound, SerialPortNotOpenend or ServiceNotFound
        /// </returns>
        public StartResultEnum Start()
        {
            // A second Start first tears down the previous factory and proxy so their event
            // handlers are not kept alongside the new ones.
            if (factory != null)
            {
                //stop to clean up the factory and the proxy
                Stop();
            }

            //start duplex channel factory
            factory = new DuplexChannelFactory<IServiceControllerService>(this, new NetNamedPipeBinding(),
                new EndpointAddress("net.pipe://localhost/Dordevel+Quadalio/SyleRa/ServiceControllerService"));

            // Handlers are attached before the first call, which opens the channel, so its Opened
            // event is not missed.
            factory.Opened += Factory_Opened;
            factory.Closed += Factory_Closed;
            factory.Faulted += Factory_Faulted;

            //get proxy
            ServiceProxy = factory.CreateChannel();

            ((IClientChannel)ServiceProxy).Faulted += Client_Faulted;
            ((IClientChannel)ServiceProxy).Opened += Client_Opened;

            Log.Debug(this, $"ChannelFactory State: {factory.State}");

            // Only EndpointNotFoundException is caught; other communication errors, including a
            // string fault from Open, pass to the caller.
            try
            {
                // now establish the communiction with the service
                var port = ServiceProxy.GetComPortOfServiceController();

                //if port is null or empty, service could not find the connected service controller serial port
                if (string.IsNullOrEmpty(port))
                {
                    Log.Error(this, $"Couldn't find a TORRARIO Service Controller.");
                    return StartResultEnum.SerialPortNotFound;
                }

                //the service is asked to open the serial port. if it returns false, service could not open the port for any reason
                if (!ServiceProxy.Open(port))
                {
                    Log.Error(this, $"Cannot open the Service Controller on port {port}");
                    return StartResultEnum.SerialPortNotOpened;
                }

                return StartResultEnum.Success;
            }
            catch (EndpointNotFoundException ex)
            {
                //service is not functional.
                Log.Error(this, $"Service is not running", ex);
                return StartResultEnum.ServiceNotFound;
            }
        }

        /// <summary>
        /// This function should be called to stop the Service Controller Client.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Asks the service to close the serial port first; failures are only logged so
                // teardown carries on.
                ServiceProxy.Close();
            }
            catch (Exception ex)
            {
                Log.Info(this, $"Exception in force closing ServiceProxy", ex);
            }

            ((IClientChannel)ServiceProxy).Faulted -= Client_Faulted;
            ((IClientChannel)ServiceProxy).Opened -= Client_Opened;
            try
            {
                ((IClientChannel)ServiceProxy).Close();
            }
            catch (Exception ex)
            {
                Log.Info(this, $"Exception in force closing IClientChannel", ex);
                // A faulted channel cannot close; aborting it lets Dispose and the factory's close go ahead.
                ((IClientChannel)ServiceProxy).Abort();
            }
            ((IClientChannel)ServiceProxy).Dispose();

            // Handlers are removed before the factory closes so its Closed event is not forwarded
            // while stopping.
            factory.Opened -= Factory_Opened;
            factory.Closed -= Factory_Closed;
            factory.Faulted -= Factory_Faulted;

            factory.Close();
            // Cleared so the next Start does not stop this factory again; ServiceProxy keeps the
            // disposed channel.
            factory = null;
        }

        /// <summary>
        /// This proxy could be used to communicate with the Service Controller Service.
        /// </summary>
        public IServiceControllerService ServiceProxy { get; private set; }
        private DuplexChannelFactory<IServiceControllerService> factory;

        /// <summary>
        /// Gets the current I2C level information. 
        /// </summary>
        public I2CWarningDetector.I2CWarning I2CWarning { get; private set; }

        private void Client_Opened(object sender, EventArgs e)
        {
            Log.Info(this, $"ServiceControllerServiceClient Opened");
            OnServiceProxyOpened?.Invoke(this, EventArgs.Empty);
        }

        private void Factory_Opened(object sender, EventArgs e)
        {
            Log.Info(this, $"ChannelFactory Opened");
            OnDuplexChannelFactoryOpened?.Invoke(sender, e);
        }

        private void Client_Faulted(object sender, EventArgs e)
        {
            Log.Info(this, $"Client_Faulted");
            OnServiceProxyFaulted?.Invoke(this, EventArgs.Empty);
        }

        private void Factory_Closed(object sender, EventArgs e)
        {
            Log.Info(this, $"Factory_Closed");
            OnDuplexChannelFactoryClosed?.Invoke(sender, e);
        }

        private void Factory_Faulted(object sender, EventArgs e)
        {
            Log.Info(this, $"Factory_Faulted");
            OnDuplexChannelFactoryFaulted?.Invoke(sender, e);
        }

        void IServiceControllerCallback.OnRAWDataReceived(string data)
        {
            Log.Debug(this, $"OnRAWDataReceived: {data}");
            OnRawDataReceived?.Invoke(this, data);
        }

        void IServiceControllerCallback.OnButtonPressChanged(SCButton button, bool pressed)
        {
            Log.Debug(this, $"OnButtonPressChanged: {button} {pressed}");
            OnButtonPressReceived?.Invoke(this, new ButtonPressEventArg(button, pressed));
        }

        void IServiceControllerCallback.OnI2CWatchDogWarning(int level)
        {
            Log.Debug(this, $"OnI2CWatchDogWarning({level})");
            // Callbacks can arrive on different threads; the lock keeps counting and the snapshot
            // update together.
            lock(syncObject)
            {
                warningDetector.AddI2CEvent(level);
                I2CWarning = warningDetector.GetI2CWarning();
            }
            // Raised outside the lock so a slow handler does not block other level reports; the
            // argument is a copy that later events do not change.
            OnI2CWarningReceived?.Invoke(this, I2CWarning);
        }
    }
}
