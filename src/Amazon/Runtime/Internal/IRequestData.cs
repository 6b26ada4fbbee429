using System.Security;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Auth;
using Amazon.Runtime.Internal.Transform;
using Amazon.Runtime.Internal.Util;

namespace Amazon.Runtime.Internal
{
    /// <summary>
    /// A builder to create immutable objects of type RequestData to represent the internal state of a 
    /// AmazonServiceRequest object. The request will contain all the information, including the payload, 
    /// necessary to send the request to AWS. The request will also contain the unmarshaller and marshaller 
    /// information necessary to deserialize the response from the server and to serialize the request into 
    /// a wireformat appropriate for the service. The request also contains information about
    /// how to sign the request.
    /// </summary>
    public interface IRequestData
	{
		/// <summary>
		/// Gets the response unmarshaller.
		/// </summary>
		/// <value>The response unmarshaller.</value>
		ResponseUnmarshaller Unmarshaller { get; }

		/// <summary>
		/// Gets the metrics for the request.
		/// </summary>
		/// <value>The metrics.</value>
		RequestMetrics Metrics { get; }

		/// <summary>
		/// Gets the request used by the signing process.
		/// </summary>
		/// <value>The request.</value>
		IRequest Request { get; }

		/// <summary>
		/// Gets the signer.
		/// </summary>
		/// <value>The signer.</value>
		AbstractAWSSigner Signer { get; }

		/// <summary>
		/// Gets the number of retries that have been attempted.
		/// </summary>
		/// <value>The retries attempted.</value>
		int RetriesAttempt { get; }
	}
}
