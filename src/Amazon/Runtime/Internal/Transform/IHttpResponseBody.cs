using System;
using System.IO;

namespace Amazon.Runtime.Internal.Transform
{
    /// <summary>
    /// Http response body interface.
    /// </summary>
    public interface IHttpResponseBody : IDisposable
    {
        /// <summary>
        /// Opens the response.
        /// </summary>
        /// <returns>Response stream.</returns>
        Stream OpenResponse();
    }
}
