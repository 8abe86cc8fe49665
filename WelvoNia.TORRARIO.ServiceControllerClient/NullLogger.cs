using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    /// <summary>
    /// The NullLogger implements the IServiceControllerClientLog and does not log anything.
    /// </summary>
    public class NullLogger : IServiceControllerClientLog
    {
        /// <summary>
        /// <see cref="IServiceControllerClientLog.Debug(object,string,Exception)">IServiceControllerClientLog.Debug</see>
        /// </summary>
        public void Debug(object o, string text, Exception ex = null)
        {
        }

        /// <summary>
        /// <see cref="IServiceControllerClientLog.Info(object,string,Exception)">IServiceControllerClientLog.Info</see>
        /// </summary>
        public void Info(object o, string text, Exception ex = null)
        {
        }

        /// <summary>
        /// <see cref="IServiceControllerClientLog.Warn(object,string,Exception)">IServiceControllerClientLog.Warn</see>
        /// </summary>
        public void Warn(object o, string text, Exception ex = null)
        {
        }

        /// <summary>
        /// <see cref="IServiceControllerClientLog.Error(object,string,Exception)">IServiceControllerClientLog.Error</see>
        /// </summary>
        public void Error(object o, string text, Exception ex = null)
        {
        }
    }
}
