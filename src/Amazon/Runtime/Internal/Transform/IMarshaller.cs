using System;

namespace Amazon.Runtime.Internal.Transform
{
    /// <summary>
    /// Generic interface defining a marshalling operation.
    /// </summary>
    /// <typeparam name="T">Type produced by the marshall operation</typeparam>
    /// <typeparam name="R">Type of the input to be marshalled</typeparam>
    public interface IMarshaller<T,R>
    {
        /// <summary>
        /// Marshalls the input to an instance of type T.
        /// </summary>
        /// <param name="input">The object to be marshalled</param>
        /// <returns>The marshalled result</returns>
        T Marshall(R input);
    }
    /// <summary>
    /// Interface defining the top level method to invoke to marshall a request object
    /// </summary>
    /// <typeparam name="R">Top level type being marshalled.</typeparam>
    /// <typeparam name="T">Type of MarshallerContext used to wrap and pass state through the Marshaller</typeparam>
    public interface IRequestMarshaller<R, T> where T:MarshallerContext
    {
        /// <summary>
        /// Marshall an object to an <see cref="Amazon.Runtime.Internal.IRequest"/>
        /// </summary>
        /// <param name="requestObject">The object to be marshalled</param>
        /// <param name="context">The MarshallerContext containing the bulk of the marshalling state</param>
        void Marshall(R requestObject, T context);
    }
}
