using System;

namespace Amazon.Util.Internal.PlatformServices
{
    /// <summary>
    /// Provides application information to AWSConfigs.
    /// </summary>
    public interface IApplicationInfo
    {
        /// <summary>
        /// The title of the application as reported in the OS.
        /// Referred to by the SDK for logging.
        /// May not have valid characters for User-Agent purposes.
        /// </summary>
        string AppTitle { get; }
        /// <summary>
        /// The string representation of the version of the current application.
        /// Referred to by the SDK for logging and User-Agent string.
        /// It is expected to be a three part dot delimited string i.e a.b.c
        /// </summary>
        /// <remarks>If the version cannot be resolved then will return '0.0.0'.</remarks>
        string AppVersionName { get; }
        /// <summary>
        /// The version numeric of the current application.
        /// </summary>
        string AppVersionCode { get; }
        /// <summary>
        /// Package name of the application.
        /// </summary>
        string PackageName { get; }
    }

    /// <summary>
    /// Provides the network reachibility to AWSSDKUtils.
    /// </summary>
    public interface INetworkReachability
    {
        /// <summary>
        /// Subscribers are told about changes through this event, while NetworkStatus gives the
        /// current state on demand.
        /// </summary>
        event EventHandler<NetworkStatusEventArgs> NetworkReachabilityChanged;

        NetworkStatus NetworkStatus { get; }
    }

    /// <summary>
    /// An enumeration type describing how the application's settings are
    /// supposed to persist across the application's updates.
    /// </summary>
    public enum ApplicationSettingsMode
    {
        /// <summary>
        /// None is the zero value, so an unset field of this type reads as None. Local is 1 and
        /// Roaming is 2.
        /// </summary>
        None = 0,
        Local,
        Roaming
    }

    /// <summary>
    /// Indicates the network availability.
    /// </summary>
	public enum NetworkStatus
	{
        /// <summary>
        /// NotReachable comes first and is therefore the default of an unset value. The two
        /// reachable members separate carrier data from Wi-Fi.
        /// </summary>
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork,
	}
}
