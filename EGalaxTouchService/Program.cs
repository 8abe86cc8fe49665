/*
 * Starts the touch service process, either under the Windows service control manager or, when
 * launched interactively with a debugger attached, as a console program. Logging is set up first
 * so that the startup message reaches the Windows event log. In console mode, each service's
 * protected OnStart and OnStop are invoked through reflection, with a key press in between.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using PFlog4net;
using log4net.Core;

#pragma warning disable S112 // General exceptions should never be thrown
namespace EGalaxTouchService
{
    static class Program
    {
        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Must run before any Log call, so that the message below already has an appender.
            InitLogger();
            Log.Info( typeof( Program ), "Initializing Service" );

            var servicesToRun = new ServiceBase[]
            {
                new EGalaxTouchService()
            };

            // Only a debugging session started from a desktop takes the console path; every other
            // launch hands the services to ServiceBase.Run.
            if(Environment.UserInteractive && System.Diagnostics.Debugger.IsAttached)
            {
                RunInteractiveServices( servicesToRun );
            }
            else
            {
                ServiceBase.Run( servicesToRun );
            }
        }
        private static void InitLogger()
        {
            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %message%newline"
            };
            // log4net applies these settings only after ActivateOptions, so it follows the
            // property assignments.
            layout.ActivateOptions();

            // With an Info threshold, Debug messages stay out of the event log, while Info and
            // above are written with event id 1000.
            var appender = new EventLogAppender()
            {
                EventId         = 1000,
                ApplicationName = "EGalaxTouchService",
                Threshold       = Level.Info,
                Layout          = layout       // set the layout for the appender
            };
            appender.ActivateOptions();

            Log.CreateInstance( new IAppender[] { appender } );
        }
        private static void RunInteractiveServices( ServiceBase[] servicesToRun )
        {
            Console.WriteLine();
            Console.WriteLine( "Start the services in interactive mode." );
            Console.WriteLine();

            // OnStart and OnStop are protected, so they are found with NonPublic instance binding.
            MethodInfo onStartMethod = typeof( ServiceBase ).GetMethod(
                "OnStart",
                BindingFlags.Instance | BindingFlags.NonPublic );
            foreach(ServiceBase service in servicesToRun)
            {
                Console.Write( "Starting {0} ... ", service.ServiceName );
                // OnStart expects the start arguments as a string array, and an empty one means
                // none.
                onStartMethod.Invoke( service, new object[] { new string[] { } } );
                Console.WriteLine( "Started" );
            }

            Console.WriteLine();
            Console.WriteLine( "Press a key to stop services et finish process..." );
            // Blocks here until a key is pressed, and the services run in the meantime.
            Console.ReadKey();
            Console.WriteLine();

            MethodInfo onStopMethod = typeof( ServiceBase ).GetMethod(
                "OnStop",
                BindingFlags.Instance | BindingFlags.NonPublic );
            foreach(ServiceBase service in servicesToRun)
            {
                Console.Write( "Stopping {0} ... ", service.ServiceName );
                // OnStop takes no parameters, so null is passed as its argument list.
                onStopMethod.Invoke( service, null );
                Console.WriteLine( "Stopped" );
            }

            Console.WriteLine();
            Console.WriteLine( "All services are stopped." );
        }
    }
}
