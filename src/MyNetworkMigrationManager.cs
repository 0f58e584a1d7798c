// Host migration manager that reports a lost host as app events.
using UnityEngine.Networking;

public class MyNetworkMigrationManager : NetworkMigrationManager
{
	protected override void OnClientDisconnectedFromHost(NetworkConnection conn, out SceneChangeOption sceneChange)
	{
		base.OnClientDisconnectedFromHost(conn, out sceneChange);
		Common.EmitEvent("client_disconnect_host", conn);
	}

	protected override void OnServerHostShutdown()
	{
		base.OnServerHostShutdown();
		Common.EmitEvent("server_shutdown");
	}
}
