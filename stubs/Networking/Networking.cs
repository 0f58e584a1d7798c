// Stand-in for the engine's multiplayer module (UnityEngine.Networking): hosts, clients and broadcasts of this process meet in memory, no sockets.
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking.NetworkSystem
{
    public class PeerInfoMessage
    {
        public string address;
        public int connectionId;
        public bool isYou;
    }
}

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId;
        internal NetworkManager client;
    }

    // Every host runs at this process's address, 127.0.0.1 (also reached as "localhost").
    // Connection ids: the host's own client 0, remote clients 1, 2...
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public bool isNetworkActive;

        static Dictionary<int, NetworkManager> hosts = new Dictionary<int, NetworkManager>();
        List<NetworkConnection> conns; // while hosting
        int nextId;
        NetworkManager server;
        NetworkConnection toServer;
        internal NetworkMigrationManager migration;

        void Awake() { singleton = this; }

        public void SetupMigrationManager(NetworkMigrationManager man)
        {
            migration = man;
            man.manager = this;
        }

        /// <summary>
        /// Returns nothing, where UNET's StartHost returns the local NetworkClient. A port that
        /// already has a host makes it fail silently.
        /// </summary>
        public void StartHost() { Host(); }

        internal bool Host()
        {
            NetworkManager h;
            if (isNetworkActive || (hosts.TryGetValue(networkPort, out h) && h)) return false;
            hosts[networkPort] = this;
            conns = new List<NetworkConnection>();
            nextId = 1;
            isNetworkActive = true;
            Join(this, 0);
            return true;
        }

        void Join(NetworkManager client, int id)
        {
            var c = new NetworkConnection { connectionId = id, client = client };
            conns.Add(c);
            client.server = this;
            client.toServer = c;
            if (client.migration)
            {
                client.migration.oldServerConnectionId = id;
                client.migration.waitingReconnectToNewHost = false;
            }
            OnServerConnect(c);
            client.OnClientConnect(c);
        }

        // A client to an address with no running host fails as a lost connection does.
        public void StartClient()
        {
            if (isNetworkActive) return;
            NetworkManager h;
            // Joins at once, so OnServerConnect and OnClientConnect run inside this call, where
            // UNET connects over the network and calls back later.
            if ((networkAddress == "127.0.0.1" || networkAddress == "localhost") && hosts.TryGetValue(networkPort, out h) && h && h.conns != null)
            {
                isNetworkActive = true;
                h.Join(this, h.nextId++);
            }
            else OnClientDisconnect(new NetworkConnection());
        }

        // On a host only its own client stops; the server goes on.
        public void StopClient()
        {
            var h = server;
            var c = toServer;
            if (ReferenceEquals(h, null)) return;
            Leave();
            h.conns.Remove(c);
            if (h) h.OnServerDisconnect(c);
        }

        void Leave()
        {
            server = null;
            toServer = null;
            isNetworkActive = false;
        }

        // Remote clients lose the host: a client with a migration manager hears OnClientDisconnectedFromHost
        // and, unless that keeps it in the online scene, OnClientDisconnect; then the host's manager hears
        // OnServerHostShutdown.
        public void StopHost()
        {
            if (conns == null) return;
            hosts.Remove(networkPort);
            var list = conns;
            conns = null;
            Leave();
            foreach (var c in list)
            {
                var m = c.client;
                if (m == this || !m) continue;
                m.Leave();
                var mm = m.migration;
                if (mm)
                {
                    var peers = new List<PeerInfoMessage>();
                    foreach (var p in list)
                        if (p.client != this) peers.Add(new PeerInfoMessage { address = "127.0.0.1", connectionId = p.connectionId, isYou = p == c });
                    mm.peers = peers;
                    if (mm.LostHostOnClient(c)) continue;
                }
                m.OnClientDisconnect(c);
            }
            if (migration) migration.LostHostOnHost();
        }

        // Destroyed quietly: its host or connection goes away without callbacks.
        void OnDestroy()
        {
            if (conns != null)
            {
                hosts.Remove(networkPort);
                foreach (var c in conns) if (c.client != this) c.client.Leave();
                conns = null;
            }
            else if (!ReferenceEquals(server, null) && server.conns != null) server.conns.Remove(toServer);
            Leave();
        }

        /// <summary>
        /// These hooks are empty here. UNET's default bodies do work of their own, such as
        /// OnServerDisconnect destroying the connection's player objects and OnClientDisconnect
        /// stopping the client.
        /// </summary>
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
    }

    /// <summary>
    /// Lacks UNET's SwitchToOfflineScene, so LostHostOnClient can only return true. StopHost then
    /// never calls OnClientDisconnect on a client that has a migration manager.
    /// </summary>
    public enum SceneChangeOption { StayInOnlineScene }

    public class NetworkMigrationManager : MonoBehaviour
    {
        internal NetworkManager manager;
        internal List<PeerInfoMessage> peers; // the old host's other clients, as it went away
        public int oldServerConnectionId { get; internal set; } = -1;
        public string newHostAddress { get; set; }
        public bool waitingReconnectToNewHost { get; set; }

        public bool BecomeNewHost(int port)
        {
            var m = manager ? manager : NetworkManager.singleton;
            if (!m) return false;
            m.networkPort = port;
            // Starts a fresh host on the port. Unlike UNET's BecomeNewHost, no objects or
            // connections of the old session carry over, and the other peers must call StartClient
            // again.
            if (!m.Host()) return false;
            Reset(-1);
            return true;
        }

        // The remaining peer with the lowest connection id becomes the new host.
        public virtual bool FindNewHost(out PeerInfoMessage newHostInfo, out bool youAreNewHost)
        {
            newHostInfo = null;
            youAreNewHost = false;
            if (peers == null) return false;
            foreach (var p in peers) if (newHostInfo == null || p.connectionId < newHostInfo.connectionId) newHostInfo = p;
            if (newHostInfo == null) return false;
            youAreNewHost = newHostInfo.isYou;
            return true;
        }

        public void Reset(int reconnectId)
        {
            oldServerConnectionId = reconnectId;
            waitingReconnectToNewHost = false;
        }

        internal bool LostHostOnClient(NetworkConnection conn)
        {
            SceneChangeOption o;
            OnClientDisconnectedFromHost(conn, out o);
            return o == SceneChangeOption.StayInOnlineScene;
        }

        protected virtual void OnClientDisconnectedFromHost(NetworkConnection conn, out SceneChangeOption sceneChange)
        {
            sceneChange = SceneChangeOption.StayInOnlineScene;
        }

        internal void LostHostOnHost() { OnServerHostShutdown(); }
        protected virtual void OnServerHostShutdown() { }
    }

    // A running client hears every running server broadcast of its port each frame, from 127.0.0.1.
    public class NetworkDiscovery : MonoBehaviour
    {
        public int broadcastPort = 47777;
        public string broadcastData = "HELLO";
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        string sent;
        static List<NetworkDiscovery> servers = new List<NetworkDiscovery>();

        public bool Initialize()
        {
            if (broadcastData == null || broadcastData.Length >= 1024) return false;
            sent = broadcastData;
            return true;
        }

        public bool StartAsServer()
        {
            if (sent == null || running) return false;
            running = isServer = true;
            servers.Add(this);
            return true;
        }

        public bool StartAsClient()
        {
            if (sent == null || running) return false;
            running = isClient = true;
            return true;
        }

        public void StopBroadcast()
        {
            running = isServer = isClient = false;
            servers.Remove(this);
        }

        void Update()
        {
            // Broadcasts arrive every frame, where UNET sends them every broadcastInterval, 1000
            // ms by default.
            if (!isClient) return;
            foreach (var s in servers.ToArray())
                if (s && s.broadcastPort == broadcastPort) OnReceivedBroadcast("127.0.0.1", s.sent);
        }

        void OnDestroy() { StopBroadcast(); }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }
}
