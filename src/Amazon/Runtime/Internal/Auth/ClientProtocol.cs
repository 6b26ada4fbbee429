namespace Amazon.Runtime.Internal.Auth
{
    /// <summary>
    /// An enumeration of the different client request protocols (Query, REST
    /// or Unknown)
    /// </summary>
    public enum ClientProtocol 
    {
        /// <summary>
        /// QueryStringProtocol indicates that the underlying request is an
        /// AWS Query request consisting of URL encoded parameters
        /// </summary>
        QueryStringProtocol,

        /// <summary>
        /// RESTProtocol indicates that the underlying request is an
        /// REST request consisting of a service URL and parameters in various
        /// places within the request 
        /// </summary>
        RestProtocol,

        /// <summary>
        /// UnknownProtocol indicates that the underlying request is
        /// of an unknown protocol
        /// </summary>
        Unknown
    }
}
