/*
 * Runs a networked game session on MyNetworkManager and handles its loss. Start and stop requests
 * arrive directly or as Common events, such as those emitted by the discovery window. Disconnect
 * and shutdown events open dialogs that offer quitting, reconnecting or host migration through
 * MyNetworkMigrationManager. userCancelled marks stops the user asked for, so those do not trigger
 * the migration dialog. isServer records which side Stop must shut down.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class UIUnetGame : UIWindow
{
    public string serverAddress;
    public MyNetworkManager networkMgr;
    public MyNetworkMigrationManager migrationMgr;
    public string offlineScene;

    /// <summary>
    /// Set by StopServer and Stop, and cleared by either start, so only unexpected losses reach
    /// ShowMigration.
    /// </summary>
    protected bool userCancelled;
    protected bool isServer = false;

    public void StartServer()
    {
        userCancelled = false;
        isServer = true;
        networkMgr.StartHost();
    }
    public void StopServer()
    {
        userCancelled = true;
        networkMgr.StopHost();
    }
    public void StartClient()
    {
        userCancelled = false;
        isServer = false;
        // StartClient always connects to serverAddress, so callers set it first.
        networkMgr.networkAddress = serverAddress;
        networkMgr.StartClient();
    }

    public void Stop()
    {
        userCancelled = true;
        // Stops the side this window started; isServer is set by StartServer, StartClient and
        // BecomeHost.
        if (networkMgr.isNetworkActive)
        {
            if (isServer)
                networkMgr.StopHost();
            else
                networkMgr.StopClient();
        }
    }

    public virtual void QuitGame()
    {
        Stop();
        // An empty offlineScene quits the application instead of changing scene.
        if (offlineScene.Length > 0)
        {
            App.ChangeScene(offlineScene, true);
        }
        else
        {
            Application.Quit();
        }
    }

    protected virtual void BecomeHost()
    {
        // Tries to host on the same port. On failure, a dialog offers quit or retry, and retry
        // calls BecomeHost again.
        if (migrationMgr.BecomeNewHost(networkMgr.networkPort))
        {
            isServer = true;
        }
        else
        {
            UIDialog.ShowDialog2(1030, 1029,
                1026, QuitGame,
                1031, BecomeHost);
        }
    }

    protected virtual void PickHost()
    {
        bool becomeNewHost;
        PeerInfoMessage newHost;
        // FindNewHost reports whether a host was found and whether this peer should become it.
        if (migrationMgr.FindNewHost(out newHost, out becomeNewHost))
        {
            if (becomeNewHost)
            {
                BecomeHost();
            }
            else
            {
                // connect to alternate host
                migrationMgr.Reset(migrationMgr.oldServerConnectionId);
                // The migration manager is told the new address before StartClient. serverAddress
                // is updated because StartClient reads it.
                migrationMgr.newHostAddress = newHost.address;
                migrationMgr.waitingReconnectToNewHost = true;
                this.serverAddress = newHost.address;
                StartClient();
            }
        }
        else
        {
            // When no host is found, the dialog offers quit or another PickHost attempt.
            UIDialog.ShowDialog2(1032, 1029,
                1026, QuitGame,
                1031, PickHost);
        }
    }

    protected virtual void Reconnect()
    {
        // Reconnects to the last serverAddress.
        StartClient();
    }
    protected override void Init()
    {
        base.Init();
        if (!networkMgr)
        {
            // Without an inspector reference, the managers are found as children by name.
            networkMgr = transform.FindChild("MyNetworkManager").GetComponent<MyNetworkManager>();
        }
        if (!migrationMgr)
        {
            migrationMgr = transform.FindChild("MyNetworkMigrationManager").GetComponent<MyNetworkMigrationManager>();
        }

        // The migration manager is attached before any host or client is started.
        networkMgr.SetupMigrationManager(migrationMgr);

        // These subscriptions are mirrored one for one in Remove.
        Common.OnEvent("client_disconnect", OnClientDisconnect);
        Common.OnEvent("client_disconnect_host", OnClientDisconnectFromHost);
        Common.OnEvent("server_shutdown", OnServerShutdown);
        Common.OnEvent("server_disconnect", OnServerDisconnect);
        Common.OnEvent("server_start", OnServerStart);
        Common.OnEvent("server_stop", OnServerStop);
        Common.OnEvent("client_start", OnClientStart);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("client_disconnect", OnClientDisconnect);
        Common.OffEvent("client_disconnect_host", OnClientDisconnectFromHost);
        Common.OffEvent("server_shutdown", OnServerShutdown);
        Common.OffEvent("server_disconnect", OnServerDisconnect);
        Common.OffEvent("server_start", OnServerStart);
        Common.OffEvent("server_stop", OnServerStop);
        Common.OffEvent("client_start", OnClientStart);
    }

    protected virtual void OnServerStart(object p)
    {
        StartServer();
    }
    protected virtual void OnServerStop(object p)
    {
        StopServer();
    }
    protected virtual void OnClientStart(object p)
    {
        // The payload must be the address string, such as the one emitted by the discovery
        // window's Connect.
        serverAddress = (string)p;
        StartClient();
    }

    protected virtual void OnClientDisconnect(object p)
    {
        // Offers quit or Reconnect to the same serverAddress.
        UIDialog.ShowDialog2(1035, 1034,
            1026, QuitGame,
            1028, Reconnect);
    }

    private void ShowMigration()
    {
        UIDialog.ShowDialog2(1025, 1024,
            1026, QuitGame,
            1028, PickHost);
    }

    protected virtual void OnClientDisconnectFromHost(object p)
    {
        // Stops the user requested do not trigger migration.
        if (!userCancelled)
        {
            ShowMigration();
        }
    }
    protected virtual void OnServerShutdown(object p)
    {
        if (!userCancelled)
        {
            ShowMigration();
        }
    }

    protected virtual void OnServerDisconnect(object p)
    {
        // The payload must be a NetworkConnection; its connection id is formatted into text 1033
        // and shown as a tip.
        var conn = (NetworkConnection)p;
        var str = Common.String(1033);
        str = string.Format(str, conn.connectionId);
        UITip.ShowTip(str, UIShowLevel.Framework);
    }
}
