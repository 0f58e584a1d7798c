// Network manager that reports connections as app events.
using UnityEngine.Networking;

/// <summary>
/// Each override runs the base handling first and then emits the matching event with the connection
/// as its argument, so listeners see the state after the default work.
/// </summary>
public class MyNetworkManager : NetworkManager
{
	public override void OnServerConnect(NetworkConnection conn)
	{
		base.OnServerConnect(conn);
		Common.EmitEvent("server_connect", conn);
	}

	public override void OnServerDisconnect(NetworkConnection conn)
	{
		base.OnServerDisconnect(conn);
		Common.EmitEvent("server_disconnect", conn);
	}

	public override void OnClientConnect(NetworkConnection conn)
	{
		base.OnClientConnect(conn);
		Common.EmitEvent("client_connect", conn);
	}

	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect(conn);
		Common.EmitEvent("client_disconnect", conn);
	}
}
