/*
 * Reachability states: not reachable, carrier data, or WiFi.
 */
namespace Evvoto.Mobile.Core
{
    public enum NetworkStatus
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaWiFiNetwork
    }
}
