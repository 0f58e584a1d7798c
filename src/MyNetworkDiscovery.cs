// LAN discovery: broadcast as host or listen as client; results map to text ids 1010 + code.
using UnityEngine.Networking;

public enum MyNetworkDiscoveryResult { OK = 0, InitFailed = 1, StartFailed = 2 }

public class MyNetworkDiscovery : NetworkDiscovery
{
	public System.Action<string, string> onReceivedBroadcast;

	/// <summary>
	/// Stops any running discovery first so the component can be initialized again. An Initialize
	/// failure returns InitFailed before any start is tried.
	/// </summary>
	public MyNetworkDiscoveryResult Broadcast()
	{
		Stop();
		if (!Initialize()) return MyNetworkDiscoveryResult.InitFailed;
		return StartAsServer() ? MyNetworkDiscoveryResult.OK : MyNetworkDiscoveryResult.StartFailed;
	}

	public MyNetworkDiscoveryResult Discover()
	{
		Stop();
		if (!Initialize()) return MyNetworkDiscoveryResult.InitFailed;
		return StartAsClient() ? MyNetworkDiscoveryResult.OK : MyNetworkDiscoveryResult.StartFailed;
	}

	public MyNetworkDiscoveryResult Stop()
	{
		// Returns OK whether or not anything was running.
		if (running) StopBroadcast();
		return MyNetworkDiscoveryResult.OK;
	}

	public override void OnReceivedBroadcast(string fromAddress, string data)
	{
		// The base handler runs before the optional callback, which may be left null.
		base.OnReceivedBroadcast(fromAddress, data);
		if (onReceivedBroadcast != null) onReceivedBroadcast(fromAddress, data);
	}
}
