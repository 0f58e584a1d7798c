/*
 * Drives the game's ads, purchases, sharing and URL opening, LAN discovery and hosting, plugin
 * messages and tile flood fill, all inside one process. Each test boots the app, presses buttons,
 * shows windows and steps frames. It then checks what surfaced through tips, dialogs, emitted
 * events or console output. Listen records named events from Common and queues each matching
 * unsubscribe in offs, so Dispose detaches every handler before the next test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using admob;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ServiceTests : IDisposable
{
    List<Action> offs = new List<Action>();

    public void Dispose() { offs.ForEach(a => a()); }

    /// <summary>
    /// Returns one list that grows as events fire, each entry as "name:payload"; sdk_pay with
    /// payload noads records "sdk_pay:noads", and an empty payload leaves a bare trailing colon, as
    /// in "ads_rewarded:".
    /// </summary>
    List<string> Listen(params string[] names)
    {
        var l = new List<string>();
        foreach (var n in names)
        {
            // Each foreach pass has its own n, so every entry carries the right event name; the
            // same delegate instance is kept so OffEvent can match and remove it.
            EventEmitter.EventDelegate d = p => l.Add(n + ":" + p);
            Common.OnEvent(n, d);
            offs.Add(() => Common.OffEvent(n, d));
        }
        return l;
    }

    /// <summary>
    /// Several tips can be open at once, so callers test with Contains or Count rather than
    /// equality.
    /// </summary>
    static List<string> Tips() { return Object.FindObjectsOfType<UITip>().Select(t => t.text.text).ToList(); }

    /// <summary>
    /// Null when no dialog is open; SingleOrDefault throws if two are open, so every use also
    /// checks that at most one dialog is up.
    /// </summary>
    static string Dialog() { return Object.FindObjectsOfType<UIDialog>().Select(d => d.textContent.GetComponent<Text>().text).SingleOrDefault(); }

    // clicks a button of one window when several windows hold the same names
    static void In(Component w, string name) { w.transform.Find(name).GetComponent<Button>().onClick.Invoke(); Engine.Step(); }

    [Fact]
    public void AdsPayAndSharingGoThroughTheStandIns()
    {
        Boot.Start();
        var ev = Listen("ads_rewarded", "ads_closed_video", "ads_clicked", "sdk_pay");
        Assert.True(SDKSystem.IsVideoReady());
        // With receipt validation off, completing a purchase emits sdk_pay;
        // ValidatedReceiptsAreRefused checks the opposite case.
        App.SDK.validatePay = false;
        SDKSystem.ShowAd(AdsType.Video);
        // The click reports ads_clicked with payload Inter, and the video must still be ready
        // afterwards.
        Admob.Instance().ClickAdForTest(1);
        Assert.True(SDKSystem.IsVideoReady());
        // This first purchase is declined with a tip, and no sdk_pay is emitted until the store
        // completes it by hand below.
        App.SDK.Buy("noads");
        Assert.Equal(new[] { "ads_rewarded:", "ads_closed_video:", "ads_clicked:Inter" }, ev);
        Assert.Contains("Purchase failed: PaymentDeclined", Tips());
        StandInStore.Controller.CompletePurchaseForTest("noads", "r");
        Assert.Equal("sdk_pay:noads", ev.Last());
        // Between them, these four calls leave three "not supported" tips and one restore-failure
        // tip, and sharing still writes the share image file.
        App.SDK.Buy(0);
        SDKSystem.ShowRank();
        SDKSystem.ShowShare("hi");
        App.SDK.RestoreTransactions();
        Assert.Equal(3, Tips().Count(t => t == "It's not supported yet."));
        Assert.Contains("Restore failed", Tips());
        Assert.True(File.Exists(SDKSystem.PathShareImage));
        // URL opening shows up only as console text, so stdout is captured and restored in finally
        // even if a call throws.
        var o = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { SDKSystem.ShowGame(); SDKSystem.ShowComment(); } finally { Console.SetOut(o); }
        Assert.StartsWith("OpenURL: http://apps.example/app/home/", sw.ToString());
        Assert.Contains("OpenURL: " + SDKSystem.UrlApp + "&comment=1", sw.ToString());
        Assert.Equal("http://apps.example/app/detail?id=com.example.game", SDKSystem.UrlApp);
    }

    [Fact]
    public void NoAdsBlocksBannerAndInterstitialNotVideoAndIsReadBackAtPrepare()
    {
        Boot.Start();
        var ads = new List<string>();
        AdmobEventHandler h = (e, m) => ads.Add(e);
        var a = Admob.Instance();
        a.bannerEventHandler += h;
        a.interstitialEventHandler += h;
        try
        {
            // Setting the flag writes 1 under the record key noads, and the restart shows the flag
            // is read back from there.
            SDKSystem.NoAds = true;
            Assert.Equal(1, Record.Get("noads", 0));
            Engine.Run(0.2f);
            Boot.Restart();
            Assert.True(SDKSystem.NoAds);
            // Neither ad type may reach the handlers, while a video ad still grants the reward
            // event.
            SDKSystem.ShowAd(AdsType.Banner);
            SDKSystem.ShowAd(AdsType.Inter);
            Assert.Empty(ads);
            var ev = Listen("ads_rewarded");
            SDKSystem.ShowAd(AdsType.Video);
            Assert.Single(ev);
        }
        finally { a.bannerEventHandler -= h; a.interstitialEventHandler -= h; }
    }

    [Fact]
    public void ValidatedReceiptsAreRefused()
    {
        Boot.Start();
        var ev = Listen("sdk_pay");
        // Validation is on right after boot; the store still reports Complete, but no sdk_pay
        // follows.
        Assert.True(App.SDK.validatePay);
        Assert.Equal(PurchaseProcessingResult.Complete, StandInStore.Controller.CompletePurchaseForTest("noads", "receipt"));
        Assert.Empty(ev);
    }

    [Fact]
    public void LanHostIsFoundJoinedLeftLostAndReconnected()
    {
        Boot.Start();
        var g = (UIUnetGame)App.UI.Show("unet_game");
        var host = (UIUnetDiscovery)App.UI.Show("unet_discovery");
        // The first click starts hosting and the second is the lobby's stop; an intended stop
        // shows no dialog.
        Boot.Click("btnServer");
        Assert.True(g.networkMgr.isNetworkActive);
        Boot.Click("btnServer"); // the lobby's Stop
        Assert.False(g.networkMgr.isNetworkActive);
        Assert.Null(Dialog());
        Boot.Click("btnServer");
        // A second network manager in the scene acts as the other device.
        var peer = new GameObject("peer").AddComponent<MyNetworkManager>();
        // A second discovery window named finder reuses the same button names, so In presses its
        // client button rather than the host window's.
        var finder = (UIUnetDiscovery)App.UI.Show("unet_discovery", App.UI.GetContainer(0).gameObject, "finder");
        In(finder, "btnClient");
        // The extra frame lets the finder hear the host's broadcast before the dropdown and
        // message are read.
        Engine.Step();
        Assert.Equal("127.0.0.1", finder.dropdownConnect.options.Single().text);
        Assert.Equal("Found: HELLO", finder.textClientMsg.GetComponent<Text>().text);
        // the finder's connect would reach this game window too, so the second device joins directly
        peer.StartClient();
        Assert.True(peer.isNetworkActive);
        // Once the peer joins, both discovery windows close.
        Assert.False(host.IsShowing() || finder.IsShowing());
        peer.StopClient();
        Assert.Contains("Player 1 left", Tips());
        peer.StartClient();
        // Stopping here drops the connected peer, and the peer's lost-connection dialog appears in
        // this same process.
        Boot.Click("btnStop");
        Assert.False(peer.isNetworkActive);
        Assert.Equal("Lost the connection to the host.", Dialog()); // the peer's, heard in this process
        peer.StartHost();
        Assert.True(peer.isNetworkActive);
        // After the peer hosts, the dialog's positive button reconnects this game and closes the
        // dialog.
        Boot.Click("btnPositive");
        Assert.True(g.networkMgr.isNetworkActive && Dialog() == null);
    }

    [Fact]
    public void ConnectPrefersTheTypedAddressThenTheDropdownElseTips()
    {
        Boot.Start();
        var d = (UIUnetDiscovery)App.UI.Show("unet_discovery");
        var to = Listen("client_start");
        // With no typed address and an empty dropdown, only the tip appears and client_start isn't
        // emitted.
        Boot.Click("btnConnect");
        Assert.Contains("No host to connect to", Tips());
        d.dropdownConnect.AddOptions(new List<string> { "10.0.0.1", "10.0.0.2" });
        d.dropdownConnect.value = 1;
        Boot.Click("btnConnect");
        d.editAddress.text = "10.0.0.9";
        Boot.Click("btnConnect");
        Assert.Equal(new[] { "client_start:10.0.0.2", "client_start:10.0.0.9" }, to);
    }

    [Fact]
    public void OnlyAnUnexpectedHostLossOffersMigration()
    {
        Boot.Start();
        var g = (UIUnetGame)App.UI.Show("unet_game");
        var peer = new GameObject("peer").AddComponent<MyNetworkManager>();
        peer.StartHost();
        // Joining the peer's host and then stopping that host counts as an unexpected loss, so
        // migration is offered.
        Boot.Click("btnJoin");
        peer.StopHost();
        Assert.Equal("The host has left. Pick a new host?", Dialog());
        Boot.Click("btnPositive");
        Assert.True(g.networkMgr.isNetworkActive && Dialog() == null);
        // A stop made from this side is intended, so no dialog follows.
        Boot.Click("btnStop");
        Assert.False(g.networkMgr.isNetworkActive);
        Assert.Null(Dialog());
        peer.StartClient(); // the migrated host stopped too
        Assert.False(peer.isNetworkActive);
    }

    [Fact]
    public void PluginMessagesBecomeEventsAndAndroidCallsFail()
    {
        Boot.Start();
        var ev = Listen("plugin_on_pay");
        // The first field names the event, giving plugin_on_pay, and the rest, "ok;1", is passed
        // whole as the payload.
        Boot.Find("App").SendMessage("OnPluginMessage", "pay;ok;1");
        Assert.Equal(new[] { "plugin_on_pay:ok;1" }, ev);
        Assert.True(App.Plugin.Prepared);
        // Native plugin calls can't run here, so the call must throw.
        Assert.ThrowsAny<Exception>(() => App.Plugin.CallMethod("buy", "x"));
    }

    [Fact]
    public void FloodFillTakesTheConnectedRegionWithinTheMap()
    {
        Boot.Start(false);
        var m = new GameObject("map").AddComponent<Tilemap>();
        // columns: 0-1 tile 1, 2 a wall of tile 2, 3 brush 1 with other tile ids; (4,2) a wall, (4,0..1) empty
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 4; x++) m.SetTileData(x, y, x < 2 ? 1u : x == 2 ? 2u : 0x10000u | (uint)y);
        m.SetTileData(4, 2, 2u);
        var pts = new List<Vector2>();
        // World point (0.5, 0.5) is cell (0, 0); the preview gathers the 2x3 block of tile 1,
        // stopped by the wall in column 2, so 6 cells, all with x below 2.
        TilemapDrawingUtils.FloodFillPreview(m, new Vector2(0.5f, 0.5f), 7u, pts);
        Assert.Equal(6, pts.Count);
        Assert.All(pts, p => Assert.True(p.x < 2));
        pts.Clear();
        // Starting at empty (4, 0), the fill reaches (4, 1) and stops at the wall at (4, 2),
        // giving exactly two cells.
        TilemapDrawingUtils.FloodFillPreview(m, 4, 0, 9u, pts);
        Assert.Equal(new[] { new Vector2(4, 0), new Vector2(4, 1) }, pts);
        // Filling from column 3 repaints all three of its cells even though their values differ,
        // and the second fill repaints columns 0–1; walls and the empty column 4 stay as they
        // were.
        TilemapDrawingUtils.FloodFill(m, new Vector2(3.5f, 1.5f), 7u);
        TilemapDrawingUtils.FloodFill(m, 1, 2, 7u);
        for (int y = 0; y < 3; y++)
        {
            Assert.Equal(new uint[] { 7, 7, 2, 7 }, Enumerable.Range(0, 4).Select(x => m.GetTileData(x, y)));
            Assert.Equal(y == 2 ? 2u : Tileset.k_TileData_Empty, m.GetTileData(4, y));
        }
    }
}
