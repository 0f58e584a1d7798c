/*
 * Checks the framework under the game: localized texts and language switching, auto-saved records,
 * and encoded config tables. It also covers asset loading and caching from Resources and bundle
 * files, PrefabLoader, sound playback and its switches, timers, events, the random and sorting
 * helpers, and the 2D pixel helpers. Most tests boot through Boot.Start; the tests on RandomIndex,
 * RandomWeight and EventEmitter need no engine. Several tests restart on the same save folder to
 * prove that a setting was persisted, after first running a few frames so the delayed save has
 * written it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// Serialized test component that PrefabLoader must move from its host onto the instance it
    /// makes.
    /// </summary>
    public class Hp : SerializeScript { public int hp; }

    static Text Title() { return App.UI.GetWindow("start", false).transform.Find("title").GetComponent<Text>(); }

    [Fact]
    public void TextsComeFromTheLangTableAndFollowALanguageChange()
    {
        Boot.Start();
        Assert.Equal("Colour Catch", Title().text);
        var lvl = Boot.Find("btnLevel").GetComponentInChildren<Text>();
        Assert.Equal("Levels", lvl.text);
        // Id 2003 holds a format string, so the argument 7 fills its {0}: Score: 7.
        Title().GetComponent<TextLocalized>().SetTextFormatId(2003, 7);
        Assert.Equal("Score: 7", Title().text);
        Assert.Equal("Missing String", Common.String("no_such_id"));
        // Key 14 is (int)SystemLanguage.French, so this writes the French entry of row 2003 in the
        // loaded table, in memory only.
        App.Config.GetJson("lang", "2003")["14"] = "Points : {0}";
        // Hide, change, then Show, so the window's texts are set again in the new language; the
        // title keeps its format argument 7.
        App.UI.Hide("start");
        Common.ChangeLanguage(SystemLanguage.French);
        App.UI.Show("start");
        Assert.Equal("Points : 7", Title().text);
        // The level button's row gives an empty French text, so its label clears instead of
        // keeping the English one.
        Assert.Equal("", lvl.text);
        // The choice is stored as the language's int under the record key lang.
        Assert.Equal((int)SystemLanguage.French, Record.Get("lang", -1));
        // These frames let the delayed auto-save write the record before Restart reads the folder
        // again.
        Engine.Run(0.2f);
        Boot.Restart();
        Assert.Equal(SystemLanguage.French, Common.AppLanguage);
        // Puts English back for the tests that follow, which compare English texts.
        Common.ChangeLanguage(SystemLanguage.English);
    }

    [Fact]
    public void RecordsAreAutoSavedAndSurviveARestart()
    {
        Boot.Start();
        string file = Path.Combine(Boot.Save, "PlayerPrefs.json");
        // Removed after boot, so only the Set calls below can create the file.
        File.Delete(file);
        Record.Set("coins", 42);
        Record.Set("name", "ann");
        Engine.Run(0.05f);
        // At 0.05 s the file is still absent and by 0.15 s it exists, so the save runs a short
        // delay after a change rather than inside Set.
        Assert.False(File.Exists(file));
        Engine.Run(0.1f);
        Assert.True(File.Exists(file));
        // A new run on the same folder reads both values back.
        Boot.Restart();
        Assert.Equal(42, Record.Get("coins", 0));
        Assert.Equal("ann", Record.Get("name", ""));
    }

    [Fact]
    public void EncodedConfigTablesLoad()
    {
        Boot.Start(false);
        // The App component on the Resources prefab is used only for its encoder; nothing has
        // started yet because of Start(false).
        var app = ((GameObject)Resources.Load("App")).GetComponent<App>();
        string src = Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "Config"), sa = Path.Combine(Boot.Save, "sa");
        Directory.CreateDirectory(sa + "/Config");
        // Every config file in StreamingAssets is encoded into sa/Config, which then becomes the
        // streaming path, so the tables can load only through decoding once encoded is set.
        foreach (string f in Directory.GetFiles(src))
            File.WriteAllBytes(sa + "/Config/" + Path.GetFileName(f), app._Encode(File.ReadAllText(f)));
        Engine.SetPaths(sa, Boot.Save);
        app.encoded = true;
        Engine.RunInitializeMethods(typeof(App).Assembly);
        Engine.Run(0.5f);
        Assert.True(App.Started && Boot.Showing("start"));
        Assert.Equal("Colour Catch", Title().text);
        // A non-ASCII string checks that the multi-byte é survives both Decode and DecodeFile.
        byte[] d = App.Encode("héllo 1");
        Assert.NotEqual("héllo 1", System.Text.Encoding.UTF8.GetString(d));
        Assert.Equal("héllo 1", App.Decode(d));
        Assert.Equal("héllo 1", App.DecodeFile(d));
    }

    [Fact]
    public void AssetsLoadFromResourcesAndBundlesAndPrefabLoaderTakesFieldsOver()
    {
        Boot.Start();
        // LoadAsync reports through App.Asset.loadedObject rather than a return value, so a frame
        // must pass before that field is read.
        App.Instance.StartCoroutine(App.Asset.LoadAsync("res://cell/0"));
        Engine.Run(0.1f);
        var cell = App.Asset.loadedObject;
        Assert.True(cell is GameObject && cell == Resources.Load("cell/0"));
        // A synchronous load of the same URL returns the cached object, not a new one.
        Assert.Same(cell, App.Asset.Load("res://cell/0"));
        string ab = Path.Combine(Boot.Save, "b.ab");
        // Each line maps an asset name in the bundle to a Resources path, as the asserts that
        // follow check: w of b.ab loads cell/win.
        File.WriteAllText(ab, "c=cell/0\nw=cell/win\n");
        Assert.Same(Resources.Load("cell/win"), App.Asset.Load("file://" + ab, "w"));
        File.Copy(ab, ab.Replace("b.ab", "x.ab"));
        // A fresh copy makes the async path open a bundle that is not cached yet.
        App.Instance.StartCoroutine(App.Asset.LoadAsync(ab.Replace("b.ab", "x.ab"), "c"));
        Engine.Run(0.1f);
        Assert.Same(cell, App.Asset.loadedObject);

        // The prefab's Hp is 1, so an hp of 5 on the instance shows that the host's value was
        // copied over.
        Engine.RegisterAsset("test/hp", () => { var g = new GameObject("hp"); g.AddComponent<Hp>().hp = 1; return g; });
        var host = new GameObject("host");
        // Inactive while being set up, so PrefabLoader acts only on activation, after prefab and
        // the host's Hp are in place.
        host.SetActive(false);
        var pl = host.AddComponent<PrefabLoader>();
        pl.prefab = (GameObject)App.Asset.Load("res://test/hp");
        host.AddComponent<Hp>().hp = 5;
        host.SetActive(true);
        // One frame for the loader to build the instance under the host.
        Engine.Step();
        Assert.True(pl.go != null && pl.go.activeSelf && pl.go.transform.parent == host.transform);
        Assert.Equal(5, pl.go.GetComponent<Hp>().hp);
        // The host's Hp is removed once its values have moved to the instance.
        Assert.Null(host.GetComponent<Hp>());
    }

    [Fact]
    public void SoundsPlayFromTheTableAndDisabledKindsStop()
    {
        Boot.Start();
        var bgm = App.Sound.PlayMusic(1001);
        // Row 1001 gives the looping bgm clip at volume 0.8, and the music source's name gets an m
        // suffix.
        Assert.True(bgm.isPlaying && bgm.loop && bgm.clip.name == "bgm" && bgm.volume == 0.8f && bgm.name == "AudioSource(Clone)m");
        var click = App.Sound.Click();
        Assert.True(click.isPlaying && !click.loop && click.clip.name == "click" && click.volume == 1);
        App.Sound.Pause();
        Assert.False(bgm.isPlaying || click.isPlaying);
        App.Sound.Resume();
        Assert.True(bgm.isPlaying);
        // After 1.6 s the finished click source has been destroyed, so Unity's null check sees it
        // as null, while the looping music is still alive.
        Engine.Run(1.6f);
        Assert.True(click == null && bgm != null);
        App.Sound.Stop();
        // Stop destroys the sources, which Unity completes at the end of the frame, so a Step is
        // needed before bgm reads as null.
        Engine.Step();
        Assert.True(bgm == null);
        App.Sound.EffectEnabled = false;
        // With effects off, PlayEffect makes no source, and the switch is saved as 0 under
        // effect_en.
        Assert.Null(App.Sound.PlayEffect(1002));
        Assert.Equal(0, Record.Get("effect_en", 1));
        Engine.Run(0.2f);
        // Frames first let the auto-save write before the new run reads the switches.
        Boot.Restart();
        Assert.False(App.Sound.EffectEnabled);
        Assert.True(App.Sound.MusicEnabled);
    }

    [Fact]
    public void SoundUrlsAndDisablingMusicStopsItsSources()
    {
        Boot.Start();
        var s = App.Sound;
        Assert.Equal(new[] { "res://sound/a", "b" }, s.GetPrefabUrl("a:b"));
        Assert.Equal(new[] { "res://sound/x", null }, s.GetPrefabUrl("x"));
        var m = s.PlayMusic(1001, "bgm");
        // Playing the same id and name again returns the source that is already playing instead of
        // a second one.
        Assert.True(s.Bgm == m && s.PlayMusic(1001, "bgm") == m);
        var e = s.PlayEffect(1004);
        s.MusicEnabled = false;
        // Turning music off destroys the music sources by the next frame and leaves the playing
        // effect alone.
        Engine.Step();
        Assert.True(m == null && e != null && e.isPlaying);
        Assert.Null(s.PlayMusic(1001));
        Assert.Equal(0, Record.Get("music_en", 1));
        // Once prefabDir is set, a URL without a colon uses prefabDir as the prefab and the whole
        // text as the name.
        s.prefabDir = "pack";
        Assert.Equal(new[] { "res://sound/pack", "x" }, s.GetPrefabUrl("x"));
    }

    [Fact]
    public void TimersFireAtTheirTimesAndEventsRunInOrder()
    {
        Boot.Start();
        var log = new List<string>();
        int n = 0;
        Common.SetTimeout(() => log.Add("t"), 0.5f);
        int gone = Common.SetTimeout(() => log.Add("x"), 0.3f);
        int iv = Common.SetInterval(() => n++, 0.2f);
        Common.ClearTimeout(gone);
        // At 0.45 s the interval has fired at 0.2 and 0.4, the cleared 0.3 s timeout has not run,
        // and the 0.5 s timeout is still waiting.
        Engine.Run(0.45f);
        Assert.Empty(log);
        Assert.Equal(2, n);
        // Past 0.5 s the timeout has run once.
        Engine.Run(0.1f);
        Assert.Equal(new[] { "t" }, log);
        Common.ClearInterval(iv);
        // Cleared before its 0.6 s tick, the interval stays at 2 runs.
        Engine.Run(0.5f);
        Assert.Equal(2, n);
        EventEmitter.EventDelegate a = p => log.Add("a" + p), b = p => log.Add("b" + p);
        Common.OnEvent("fw_ev", a);
        Common.OnEvent("fw_ev", b);
        // Listeners run in the order they were added, and each gets the emitted value.
        Common.EmitEvent("fw_ev", 1);
        Common.OffEvent("fw_ev", a);
        Common.EmitEvent("fw_ev", 2);
        Assert.Equal(new[] { "t", "a1", "b1", "b2" }, log);
        // Still on, because b remains after a was removed.
        Assert.True(Common.IsEventOn("fw_ev"));
    }

    [Fact]
    public void HelpersDoAsTheirCommentsSay()
    {
        Boot.Start(false);
        // RandomIndex(6) is a permutation of 0 to 5.
        Assert.Equal(Enumerable.Range(0, 6), Common.RandomIndex(6).OrderBy(i => i));
        var arr = new[] { 3, 1, 2 };
        Common.ArraySort(arr, (x, y) => x - y);
        Assert.Equal(new[] { 1, 2, 3 }, arr);
        var big = Enumerable.Range(0, 1000).ToArray();
        // Without a comparer ArraySort reorders the array: after 100 calls it holds the same
        // values, but no longer in order.
        for (int k = 0; k < 100; k++) Common.ArraySort(big);
        Assert.NotEqual(Enumerable.Range(0, 1000), big);
        Assert.Equal(Enumerable.Range(0, 1000), big.OrderBy(i => i));
        // With a prefix, the number after it is read, so item12 gives 12; with no prefix the same
        // string gives 2.
        Assert.Equal(12, Common.StringGetIndex("item12", "item"));
        Assert.Equal(2, Common.StringGetIndex("item12"));
        // 100 pixels to a unit: 250 px is 2.5 units.
        Assert.Equal(2.5f, Utility2d.P2U(250));
        Assert.Equal(250f, Utility2d.U2P(2.5f));
        var t = new GameObject("t").transform;
        // SetPosition takes pixels for x and y and keeps z as given: (100, -50, 3) becomes (1,
        // -0.5, 3) in units.
        t.SetPosition(new Vector3(100, -50, 3));
        Assert.Equal(new Vector3(1, -0.5f, 3), t.position);
        Assert.Equal(new Vector3(100, -50, 3), t.GetPosition());
        // SetLocalPosition with two values also zeroes z: the earlier z of 3 is gone, and 20, 40
        // px becomes (0.2, 0.4, 0).
        t.SetLocalPosition(20, 40);
        Assert.Equal(new Vector3(0.2f, 0.4f, 0), t.localPosition);
        Assert.Equal(Vector2.up, Utility2d.Dir2Vec(Utility2d.Direction4.Up));
        Assert.Equal("left", Utility2d.Dir2Str(Utility2d.Direction4.Left));
        // Right maps to a turn of -90 degrees about z.
        Assert.Equal(Quaternion.Euler(0, 0, -90), Utility2d.Dir2Rot(Utility2d.Direction4.Right));
    }

    [Fact]
    public void RandomIndexRefillsAfterAllUsedAndRandomWeightSkipsZeros()
    {
        // Repeated because the order is random, and every run must keep the rule.
        for (int k = 0; k < 50; k++)
        {
            // 7 values drawn from 3 indexes: each block of 3 is a full permutation, so no index
            // repeats until all of them have been used.
            int[] r = Common.RandomIndex(3, 7);
            Assert.Equal(new[] { 0, 1, 2 }, r.Take(3).OrderBy(i => i));
            Assert.Equal(new[] { 0, 1, 2 }, r.Skip(3).Take(3).OrderBy(i => i));
        }
        var seen = new HashSet<int>();
        // None of the 300 draws picks a zero weight: only indexes 1 and 3 appear.
        for (int k = 0; k < 300; k++) seen.Add(Common.RandomWeight(new[] { 0, 2, 0, 1, 0 }));
        Assert.Equal(new[] { 1, 3 }, seen.OrderBy(i => i));
        // A single entry gives index 0 whatever its weight.
        Assert.Equal(0, Common.RandomWeight(new[] { 9 }));
    }

    [Fact]
    public void EmitterRunsCallbacksAddedDuringEmitAndIsOffAfterTheLast()
    {
        var e = new EventEmitter();
        var log = new List<int>();
        EventEmitter.EventDelegate late = p => log.Add(2), first = null;
        // first adds late on its first call only; late still runs within that same Emit, so the
        // log reads 1 then 2.
        first = p => { log.Add(1); if (log.Count == 1) e.On("x", late); };
        e.On("x", first);
        e.Emit("x");
        Assert.Equal(new[] { 1, 2 }, log);
        e.Off("x", first);
        // late is still registered, so the event stays on until late is removed too.
        Assert.True(e.IsOn("x"));
        e.Off("x", late);
        Assert.False(e.IsOn("x"));
    }

    [Fact]
    public void TimersMayBeClearedFromTheirOwnCallback()
    {
        Boot.Start();
        int n = 0, m = 0, iv = 0, other = 0;
        // The interval clears itself on its third run, so n stays at 3 for the whole second
        // instead of reaching about ten.
        iv = Common.SetInterval(() => { if (++n == 3) Common.ClearInterval(iv); }, 0.1f);
        // Both timeouts are due at 0.05 s; the one registered first runs first and clears the
        // other before it runs, so m is 1, not 11.
        Common.SetTimeout(() => { m++; Common.ClearTimeout(other); }, 0.05f);
        other = Common.SetTimeout(() => m += 10, 0.05f);
        Engine.Run(1f);
        Assert.Equal(3, n);
        Assert.Equal(1, m);
        // A cleared timer is no longer found.
        Assert.Null(Common.GetTimer(iv));
    }

    [Fact]
    public void GetJsonMissesGiveNullAndNullIdTheTable()
    {
        Boot.Start();
        Assert.True(App.Config.GetJson("nope") == null);
        Assert.True(App.Config.GetJson("nope", "1") == null);
        // A missing table, or a missing row in a table that exists, gives null.
        Assert.True(App.Config.GetJson("sound", "9999") == null);
        // A null id returns the whole sound table, 9 rows here.
        Assert.Equal(9, App.Config.GetJson("sound").Count);
    }

    [Fact]
    public void AssetCacheIsDroppedByUnloading()
    {
        Boot.Start();
        var a = App.Asset.Load("res://cell/0");
        // Unloading drops the cached object, so the next Load makes a new one, which is then
        // cached in turn.
        App.Asset.UnloadResource("res://cell/0");
        var b = App.Asset.Load("res://cell/0");
        Assert.NotSame(a, b);
        Assert.Same(b, App.Asset.Load("res://cell/0"));
        string ab = Path.Combine(Boot.Save, "b.ab");
        File.WriteAllText(ab, "w=cell/win\nc=cell/0\n");
        var w = App.Asset.Load(ab, "w");
        // With the bundle already cached, LoadAsync sets loadedObject inside StartCoroutine,
        // before any frame runs.
        App.Instance.StartCoroutine(App.Asset.LoadAsync(ab, "w"));
        Assert.Same(w, App.Asset.loadedObject);
        Assert.Same(b, App.Asset.Load(ab, "c"));
        // An empty asset name returns the bundle itself.
        Assert.IsType<AssetBundle>(App.Asset.Load(ab, ""));
        App.Asset.UnloadAssetBundle(ab);
        // Unloading the bundle also drops the assets cached from it.
        Assert.NotSame(w, App.Asset.Load(ab, "w"));
        string none = Path.Combine(Boot.Save, "none.ab");
        // A bundle file that does not exist gives null by both the sync and the async path.
        Assert.Null(App.Asset.Load(none, "w"));
        App.Instance.StartCoroutine(App.Asset.LoadAsync(none, "w"));
        Engine.Run(0.1f);
        Assert.Null(App.Asset.loadedObject);
        // A load of a resource that does not exist comes before UnloadAllAssets, which must then
        // write no error to the console that is captured here.
        App.Asset.Load("res://none");
        var o = System.Console.Out;
        var sw = new StringWriter();
        System.Console.SetOut(sw);
        // The console is restored even if unloading throws.
        try { App.Asset.UnloadAllAssets(); } finally { System.Console.SetOut(o); }
        Assert.DoesNotContain("Error", sw.ToString());
        Assert.NotSame(b, App.Asset.Load("res://cell/0"));
    }
}
