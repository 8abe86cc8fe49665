using System.ServiceProcess;

namespace SyleRa
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new SyleRa() 
            };
            // Blocks until the service stops. The process only works when the service control
            // manager starts it, not when it is run from a console.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
