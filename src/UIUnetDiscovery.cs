/*
 * Drives a LAN discovery window. The server button toggles broadcasting on myNetworkDiscovery and
 * starting the host; the client button toggles listening for broadcasts, whose senders fill the
 * dropdown. Connect uses the typed address, or else the dropdown choice. Start, stop and connect
 * requests are emitted as Common events when a listener exists, otherwise they go to
 * NetworkManager.singleton. Incoming connect events are counted to hide the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class UIUnetDiscovery : UIWindow
{
    /// <summary>
    /// Set in Init and cleared in Remove only while it still refers to this instance.
    /// </summary>
    public static UIUnetDiscovery active;
    public MyNetworkDiscovery myNetworkDiscovery;
    public TextLocalized textServer;
    public TextLocalized textServerBtn;
    public TextLocalized textServerIp;
    public TextLocalized textClient;
    public TextLocalized textClientBtn;
    public TextLocalized textClientMsg;
    public Dropdown dropdownConnect;
    public InputField editAddress;

    /// <summary>
    /// The first broadcast per sender address is kept; the dropdown options follow arrival order.
    /// </summary>
    private Dictionary<string, string> results = new Dictionary<string, string>();
    /// <summary>
    /// A single-element list reused for each Dropdown.AddOptions call.
    /// </summary>
    private List<string> toAdd = new List<string>();
    /// <summary>
    /// Reset by Wait and incremented per server connect event.
    /// </summary>
    private int curConnection;

    public bool waitOnShow = true;
    public int waitMaxConnection = 2;

    #region Btn Event
    public void OnBtnServer()
    {
        // The same discovery object serves both roles, so client discovery is stopped before
        // server broadcasting is toggled.
        if (myNetworkDiscovery.isClient)
        {
            StopFind();
        }
        if (!myNetworkDiscovery.running)
        {
            // Broadcasting begins before the host start is requested.
            Wait();
            if (Common.IsEventOn("server_start"))
                Common.EmitEvent("server_start");
            else
                ServerStart();
        }
        else
        {
            StopWait();
            if (Common.IsEventOn("server_stop"))
                Common.EmitEvent("server_stop");
            else
                ServerStop();
        }
    }

    public void OnBtnClient()
    {
        if (myNetworkDiscovery.isServer)
        {
            StopWait();
        }
        if (!myNetworkDiscovery.running)
        {
            Find();
        }
        else
        {
            StopFind();
        }
    }
    #endregion

    public void Wait()
    {
        curConnection = 0;
        var er = myNetworkDiscovery.Broadcast();
        if (er != MyNetworkDiscoveryResult.OK)
        {
            // On failure, the text id is 1010 plus the numeric result code.
            textServer.SetText(1010 + (int)er);
        }
        else
        {
            textServer.SetText(1004);
            textServerBtn.SetText(1021);
        }
    }

    public void StopWait()
    {
        myNetworkDiscovery.Stop();
        textServer.SetTextRaw(string.Empty);
        textServerBtn.SetText(1005);
    }

    public void Find()
    {
        var er = myNetworkDiscovery.Discover();
        if (er != MyNetworkDiscoveryResult.OK)
        {
            textClient.SetText(1010 + (int)er);
        }
        else
        {
            textClient.SetText(1006);
            textClientBtn.SetText(1021);
        }
    }

    public void StopFind()
    {
        myNetworkDiscovery.Stop();
        textClient.SetTextRaw(string.Empty);
        textClientMsg.SetTextRaw(string.Empty);
        textClientBtn.SetText(1007);
    }

    public void Connect()
    {
        string address = editAddress.text;
        // A typed address takes precedence over the dropdown.
        if (address.Length > 0)
        {
            CheckStartClient(address);
        }
        else
        {
            var opts = dropdownConnect.options;
            if (opts.Count > 0)
            {
                var i = dropdownConnect.value;
                // Guards against a dropdown value outside the option list.
                if (i >= 0 && i < opts.Count)
                {
                    var opt = opts[i];
                    address = opt.text;
                    CheckStartClient(address);
                }
            }
            else
            {
                // A tip is shown when there is no typed address and no discovered server.
                UITip.ShowTip(1023, UIShowLevel.Framework);
            }
        }
    }

    protected virtual void ServerStart()
    {
        NetworkManager nm = NetworkManager.singleton;
        if (nm)
        {
            nm.StartHost();
        }
    }
    protected virtual void ServerStop()
    {
        NetworkManager nm = NetworkManager.singleton;
        if (nm)
        {
            nm.StopHost();
        }
    }
    protected virtual void ClientStart(string address)
    {
        NetworkManager nm = NetworkManager.singleton;
        if (nm)
        {
            nm.networkAddress = address;
            nm.StartClient();
        }
    }

    protected virtual void OnServerConnect(object p)
    {
        if (myNetworkDiscovery.isServer)
        {
            // Pre-increment: with waitMaxConnection 2, the window hides on the second server
            // connect event.
            if (++curConnection >= waitMaxConnection)
            {
                Hide();
            }
        }
    }
    protected virtual void OnClientConnect(object p)
    {
        // A client hides the window on its first connect event.
        if (!myNetworkDiscovery.isServer)
        {
            Hide();
        }
    }

    protected override void Init()
    {
        base.Init();
        // The callback and event subscriptions made here are undone in Remove.
        myNetworkDiscovery.onReceivedBroadcast = OnReceivedBroadcast;
        Common.OnEvent("server_connect", OnServerConnect);
        Common.OnEvent("client_connect", OnClientConnect);
        active = this;
    }

    protected override void Active()
    {
        base.Active();
        // Shows the local IP address for players who type it in by hand.
        textServerIp.SetTextRaw(Network.player.ipAddress);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("server_connect", OnServerConnect);
        Common.OffEvent("client_connect", OnClientConnect);
        myNetworkDiscovery.onReceivedBroadcast = null;
        if (active == this)
            active = null;
    }

    public override void OnShow()
    {
        // With waitOnShow set, showing the window starts broadcasting at once.
        if (waitOnShow)
            OnBtnServer();
    }

    private bool AddResult(string fromAddress, string data)
    {
        // A repeat sender returns false, and the message text is not updated.
        if (!results.ContainsKey(fromAddress))
        {
            results[fromAddress] = data;
            toAdd.Clear();
            toAdd.Add(fromAddress);
            dropdownConnect.AddOptions(toAdd);
            return true;
        }
        return false;
    }
    private void ClearResults()
    {
        // Clears both so the dictionary and the dropdown options stay aligned.
        results.Clear();
        dropdownConnect.ClearOptions();
    }

    private void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (AddResult(fromAddress, data))
        {
            textClientMsg.SetTextFormatId(1022, data);
        }
    }

    private void CheckStartClient(string addr)
    {
        // A registered Common event listener takes precedence over the built-in ClientStart.
        if (Common.IsEventOn("client_start"))
            Common.EmitEvent("client_start", addr);
        else
            ClientStart(addr);
    }
}
