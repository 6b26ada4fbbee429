using System;
using Amazon.Util;
using Amazon.Runtime.Internal.Transform;

namespace Amazon.Runtime.Internal.Transform
{
    /// <summary>
    /// Defines a method to unmarshall an input of type R and produce an
    /// output of type T.
    /// </summary>
    /// <typeparam name="T">Type produced from the unmarshall operation</typeparam>
    /// <typeparam name="R">Type of the input to unmarshall.</typeparam>
    public interface IUnmarshaller<T, R>
    {
        /// <summary>
        /// Unmarshalls the input to produce an instance of type T.
        /// </summary>
        /// <param name="input">The input to unmarshall.</param>
        T Unmarshall(R input);
    }

    /// <summary>
    /// Interface defining the top level method to invoke to unmarshall an 
    /// an input stream. Provides the top level method signature to invoke to be
    /// handed any necessary parts of the response which could include one or more
    /// of a stream, headers or other response metadata
    /// </summary>
    public interface IResponseUnmarshaller<T, R> : IUnmarshaller<T, R>
    {
        /// <summary>
        /// Turns a failed response into an AmazonServiceException. The inner exception and the HTTP
        /// status code are passed in so that the result can carry both.
        /// </summary>
        AmazonServiceException UnmarshallException(R input, Exception innerException, System.Net.HttpStatusCode statusCode);
    }

    /// <summary>
    /// Interface defining a simplified unmarshaller that doesn't have unmarshallers plumbed through its chain.
    /// </summary>
    public interface ISimplifiedErrorUnmarshaller
    {
        /// <summary>
        /// Serves the same purpose without a chained unmarshaller. The error fields arrive already
        /// parsed in errorResponse, alongside the raw response data.
        /// </summary>
        AmazonServiceException UnmarshallException(IWebResponseData response, ErrorResponse errorResponse, Exception innerException);
    }
}
