/*
 * Network reachability: none, via carrier data, or via Wi-Fi.
 */
namespace NordeRex.Android
{
	public enum NetworkStatus
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaWiFiNetwork
	}
}
