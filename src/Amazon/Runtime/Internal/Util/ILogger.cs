using System;

namespace Amazon.Runtime.Internal.Util
{
    /// <summary>
    /// Interface of a log management object.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Implementors of this interface act a wrapper around a logging
    /// mechanism like <see cref="System.Diagnostics.Debug.WriteLine(string)"/> or 
    /// log4net.
    /// </para>
    /// </remarks>
    /// 
    /// This interface doesn't have a Log function as all logging should be done using
    /// the extension methods in <see cref="LoggingExtensions"/> otherwise the stack trace
    /// of the line generating the logging call won't be available.
    /// <threadsafety static="true" instance="true" />
    public interface ILogger
    {

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="messageFormat">The format string for the message.</param>
        /// <param name="args">Optional; aditional objects to be formated within the message</param>
        void InfoFormat(string messageFormat, params object[] args);
        

        /// <summary>
        /// Logs a debug message
        /// </summary>
        /// <param name="exception">Exception to be logged with the message</param>
        /// <param name="messageFormat">The format string for the message.</param>
        /// <param name="args">Optional; aditional objects to be formated within the message</param>
        void Debug(Exception exception, string messageFormat, params object[] args);

        /// <summary>
        /// Logs a debug message
        /// </summary>
        /// <param name="messageFormat">The message.</param>
        /// <param name="args">An optional array of objects</param>
        void DebugFormat(string messageFormat, params object[] args);
        

        /// <summary>
        /// Logs a message and exception that occurred in code at an Error level
        /// </summary>
        /// <param name="exception">Exception that occurred</param>
        /// <param name="messageFormat">The format string for the message.</param>
        /// <param name="args">Optional; aditional objects to be formated within the message</param>
        void Error(Exception exception, string messageFormat, params object[] args);
                

        /// <summary>
        /// Flushes any data that might still be in the logger's queue.
        /// </summary>
        void Flush();
    }    
}
