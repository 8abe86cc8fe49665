using System;

namespace WelvoNia.TORRARIO.ServiceControllerClient
{
    /// <summary>
    /// The Service Controller client library is designed to be used in different scopes by different client applications.
    /// The ServiceControllerClient implements this interface to do its logging for all key points in its operations.
    /// Between its implementation and usage the integrators can define how these key points should be logged or, if preferred,
    /// have no logging at all by using <see cref="NullLogger"/>.
    /// </summary>
    public interface IServiceControllerClientLog
    {
        /// <summary>
        /// This function should log any messages in the Debug level.
        /// </summary>
        /// <param name="o"> 
        /// The caller class instance reference. This parameter must not be null. It is recommended 
        /// to use the keyword this as the value of this parameter
        /// </param>
        /// <param name="text">The text message</param>
        /// <param name="ex">An optional exception argument that need to be logged</param>
        void Debug(object o, string text, Exception ex = null);

        /// <summary>
        /// This function should log any messages in the Info level.
        /// </summary>
        /// <param name="o"> 
        /// The caller class instance reference. This parameter must not be null. It is recommended 
        /// to use the keyword this as the value of this parameter
        /// </param>
        /// <param name="text">The text message</param>
        /// <param name="ex">An optional exception argument that need to be logged</param>
        void Info(object o, string text, Exception ex = null);

        /// <summary>
        /// This function should log any messages in the Warn level.
        /// </summary>
        /// <param name="o"> 
        /// The caller class instance reference. This parameter must not be null. It is recommended 
        /// to use the keyword this as the value of this parameter
        /// </param>
        /// <param name="text">The text message</param>
        /// <param name="ex">An optional exception argument that need to be logged</param>
        void Warn(object o, string text, Exception ex = null);

        /// <summary>
        /// This function should log any messages in the Error level.
        /// </summary>
        /// <param name="o"> 
        /// The caller class instance reference. This parameter must not be null. It is recommended 
        /// to use the keyword this as the value of this parameter
        /// </param>
        /// <param name="text">The text message</param>
        /// <param name="ex">An optional exception argument that need to be logged</param>
        void Error(object o, string text, Exception ex = null);
    }
}
