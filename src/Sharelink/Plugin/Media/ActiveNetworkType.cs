namespace Sharelink.Plugin.Media
{
    /// <summary>
    /// The kind of the active network as ConnectivityHelper reads it: None when there is no active
    /// network, Other for any transport that is neither mobile nor Wi-Fi.
    /// </summary>
    public enum ActiveNetworkType
    {
        None,
        Mobile,
        WiFi,
        Other
    }
}
