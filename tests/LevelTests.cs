/*
 * Checks level content: the level 3 boss, endless mode's level queue and scoring, level groups
 * that move and turn, ChildrenSequence, and the speed ratio. Some tests play through the UI.
 * Others build objects by hand under the active game while they are inactive, set fields, then
 * activate them so that their setup reads those fields. Helpers find shots by the name 0(Clone)
 * and fire with an upward swipe on slide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using C = GameCell.ColorType;

public class LevelTests
{
    static void Swipe()
    {
        Boot.Pointer<IPointerDownHandler>("slide", ExecuteEvents.pointerDownHandler);
        // Releases 100 px above the press: an upward swipe, which fires.
        Boot.Pointer<IPointerUpHandler>("slide", ExecuteEvents.pointerUpHandler, 0, 100);
    }

    static void Play(string level) { Boot.Start(); Boot.Click("btnLevel"); Boot.Click(level); }

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    // an inactive group of n cells under the game with component T set up, then activated
    static GameCell[] Group<T>(int n, System.Action<T> set) where T : Component
    {
        var g = Child("g", GameBase.active.transform);
        g.SetActive(false);
        // The cells are added before the component under test, so its setup on activation finds
        // them as children.
        var cells = Enumerable.Range(0, n).Select(i => Child("k" + i, g.transform).AddComponent<GameCell>()).ToArray();
        set(g.AddComponent<T>());
        g.SetActive(true);
        return cells;
    }

    static string Shots()
    {
        // Colours of all shots as one sorted string, such as GB.
        return string.Concat(Object.FindObjectsOfType<GameCell>().Where(c => c.name == "0(Clone)").Select(c => c.colorType).OrderBy(c => c));
    }

    [Fact]
    public void BossBodiesFireAndTurnBulletsShootThemDownAndTheLastWins()
    {
        Play("level3");
        var ui = App.UI.GetWindow<UIGame>();
        // Bullets start at 0, so firing waits until eaten cells supply them.
        Assert.All(ui.textBullets, t => Assert.Equal("0", t.text));
        string result = null; bool fired = false, sound = false, shook = false, woke = false; float turned = 0;
        EventEmitter.EventDelegate over = p => result = (string)p;
        Common.OnEvent("game_over", over);
        var cam = Camera.main.transform; var origin = cam.position;
        // b0 is body 0, found by name; b1 is the boss's second body, which should wake once b0 is
        // gone.
        var b0 = Boot.Find("0"); var b1 = Object.FindObjectsOfType<BossBody3>()[0].bodies[1];
        // Up to 1500 frames, stopping when game_over reports.
        for (int f = 0; f < 1500 && result == null; f++)
        {
            // A swipe every 15 frames, only while red bullets remain.
            if (f % 15 == 0 && ui.textBullets[0].text != "0") { Swipe(); fired = true; }
            Engine.Step();
            if (b0) turned = b0.transform.eulerAngles.z;
            sound |= Object.FindObjectsOfType<AudioSource>().Any(a => a.clip && a.clip.name == "hit");
            shook |= cam.position != origin;
            // Counted when b0 has been destroyed and b1 is active.
            woke |= !b0 && b1 && b1.activeSelf;
        }
        Common.OffEvent("game_over", over);
        Assert.True(fired && turned > 5, "bullets and turning");
        Assert.True(sound && shook, "hit sound and shake");
        Assert.True(woke, "body 1 woke after body 0 ended");
        // Destroying the bodies wins: game_over gives 0.
        Assert.Equal("0", result);
    }

    [Fact]
    public void EndlessPlaysTheFirstChapterThenALevelPerEndLineScoringFivePerCellAndOnePerSecondUntilOver()
    {
        Boot.Start();
        var deltas = new List<int>(); int last = 0;
        // Stores each score change as the difference from the previous value.
        EventEmitter.EventDelegate score = p => { deltas.Add((int)p - last); last = (int)p; };
        Common.OnEvent("game_score_set", score);
        Boot.Click("btnEndless");
        var seen = new List<LevelBase>();
        // Runs until four level objects have appeared or 15 s of game time have passed.
        while (seen.Count < 4 && Time.time < 15)
        {
            Engine.Step();
            seen.AddRange(Object.FindObjectsOfType<LevelBase>().Where(l => !seen.Contains(l)));
        }
        Assert.Equal("1", GameBase.active.Mode);
        // The first three levels are level1, level100 and level2, in some order.
        Assert.Equal(new[] { "level1", "level100", "level2" }, seen.Take(3).Select(l => l.name).OrderBy(s => s));
        Assert.Equal(4, seen.Count);
        Assert.Contains(5, deltas);
        // Each change is 5 for a cell or 1 for a second, and the number of 1s matches the whole
        // seconds played.
        Assert.All(deltas, d => Assert.True(d == 1 || d == 5));
        Assert.InRange(deltas.Count(d => d == 1), (int)Time.time - 1, (int)Time.time);
        Assert.Equal("Score: " + last, App.UI.GetWindow<UIGame>().textScore.GetComponent<Text>().text);
        // a finished boss stays alive: only the dying body's own boss ends its level
        var bosses = new[] { GameBase.active.CreateLevel(3), GameBase.active.CreateLevel(3) };
        Engine.Step();
        int lines = 0; EventEmitter.EventDelegate line = p => lines++;
        Common.OnEvent("end_line", line);
        // Reporting body 1 of the second boss as dead ends exactly one line and leaves body 1 of
        // the first boss in place.
        Common.EmitEvent("body_die", bosses[1].GetComponent<BossBody3>().bodies[1].GetComponent<BossBody>());
        Common.OffEvent("end_line", line);
        Assert.Equal(1, lines);
        Assert.True(bosses[0].GetComponent<BossBody3>().bodies[1]);
        Boot.Click("btnPause");
        Boot.Click("btnQuit");
        // Quit from endless mode returns to the start window, not the level window, with time
        // running again.
        Assert.True(Boot.Showing("start") && Time.timeScale == 1);
        Boot.Click("btnEndless");
        // Press and release on magic1, then frames until the game is over.
        Boot.Pointer<IPointerDownHandler>("magic1", ExecuteEvents.pointerDownHandler);
        Boot.Pointer<IPointerUpHandler>("magic1", ExecuteEvents.pointerUpHandler);
        for (int f = 0; f < 300 && !GameBase.active.Over; f++) Engine.Step();
        int end = last;
        // Two more seconds after the end: the score must not grow, so the per-second points stop
        // with the game.
        Engine.Run(2);
        Common.OffEvent("game_score_set", score);
        Assert.True(GameBase.active.Over);
        Assert.Equal(end, last);
    }

    [Fact]
    public void LevelGroupsMoveTurnExplodeFadeAndRecolourAtTheScaledSpeed()
    {
        Play("level2");
        // After 2.1 s the level's cells move down at 4.5 units per second.
        Engine.Run(2.1f);
        Assert.Equal(-4.5f, Boot.Find("c0").GetComponent<Rigidbody2D>().velocity.y, 3);
        var rot = Boot.Find("rotate").transform; float y = rot.position.y;
        Engine.Run(0.5f);
        // The rotate group falls 4.5 × 0.5 = 2.25 units in half a second and has not turned yet.
        Assert.Equal(y - 2.25f, rot.position.y, 2);
        Assert.Equal(0f, rot.eulerAngles.z);
        var q = new[] { "q0", "q1", "q2" }.Select(n => Boot.Find(n).GetComponent<GameCell>()).ToArray();
        var f0 = Boot.Find("f0").GetComponent<SpriteRenderer>();
        GameObject fx = null;
        for (int f = 0; f < 120; f++)
        {
            Engine.Step();
            // The explosion effect is told apart by its particle start size of 3.
            fx = fx ?? Object.FindObjectsOfType<ParticleSystem>().Where(p => p.main.startSize.constant == 3).Select(p => p.gameObject).FirstOrDefault();
        }
        Assert.NotEqual(0f, rot.eulerAngles.z);
        Assert.Null(Boot.Find("explode"));
        Assert.True(fx, "explosion effect");
        // f0 has faded almost to transparent.
        Assert.True(f0.material.color.a < 0.1f);
        // The q cells were recoloured to one each of red, green and blue.
        Assert.Equal(new[] { C.R, C.G, C.B }, q.Select(c => c.colorType).OrderBy(c => c));
        Engine.Run(1);
        // The effect object destroys itself within a further second.
        Assert.False(fx, "effect destroyed itself");
    }

    [Fact]
    public void EndlessQueuesShuffleTheFirstChapterThenMixTheBossIntoPairsAndStayOnTheLast()
    {
        Play("level1");
        var firsts = new HashSet<string>(); ModeInfinite m = null;
        // Eight fresh queues; more than one first level among them shows that the first chapter is
        // shuffled.
        for (int k = 0; k < 8; k++)
        {
            // The previous mode object is destroyed, so only one queue drives LevelBase.active.
            if (m) Object.Destroy(m.gameObject);
            m = Child("m", GameBase.active.transform).AddComponent<ModeInfinite>();
            // Each chapter lists level numbers separated by semicolons.
            m.chapters = new[] { "1;2;3", "1;2;3", "2;1" };
            Engine.Step();
            firsts.Add(LevelBase.active.name);
        }
        Assert.True(firsts.Count > 1, "first chapter shuffled");
        var names = new List<string> { LevelBase.active.name };
        // Each end_line moves to the next level in the queue, so ten of them give eleven names.
        for (int i = 0; i < 10; i++) { Common.EmitEvent("end_line", null); names.Add(LevelBase.active.name); }
        // The first three names are the first chapter, shuffled.
        Assert.Equal(new[] { "level1", "level2", "level3" }, names.Take(3).OrderBy(s => s));
        var pair = names.Skip(3).Take(2).ToList();
        // Names 4 and 5 hold the boss level3 exactly once, next to a different level.
        Assert.Single(pair, "level3");
        Assert.NotEqual(pair[0], pair[1]);
        // From name 6 on, pairs of level1 and level2 repeat: the queue stays on the last chapter.
        for (int i = 5; i < 11; i += 2)
            Assert.Equal(new[] { "level1", "level2" }, names.Skip(i).Take(2).OrderBy(s => s));
    }

    [Fact]
    public void BossBodyCyclesPatternsSkipsOnZeroWeightAndLosingAGunRaisesIt()
    {
        Play("level3");
        var body = Boot.Find("0").GetComponent<BossBody>();
        // With weight 0 the body fires nothing over 1.5 s.
        body.fireWeight = 0;
        Engine.Run(1.5f);
        Assert.Equal("", Shots());
        body.fireWeight = 100;
        Engine.Run(0.6f);
        // Weight 100 fires the first pattern, green and blue shots, and the next pattern adds red:
        // the patterns cycle.
        Assert.Equal("GB", Shots());
        Engine.Run(1);
        Assert.Equal("RGB", Shots());
        // Eating a shot leaves the weight at 100; eating the gun gun01 raises it to 110, and the
        // body survives.
        Common.EmitEvent("eat_cell", Boot.Find("0(Clone)").GetComponent<GameCell>());
        Assert.Equal(100, body.fireWeight);
        Common.EmitEvent("eat_cell", Boot.Find("gun01").GetComponent<GameCell>());
        Assert.Equal(110, body.fireWeight);
        Assert.True(Boot.Find("0"));
    }

    [Fact]
    public void ChildrenSequenceWrapsRoadsPicksColourBanksCyclesActiveAndRemovesRandomly()
    {
        Boot.Start();
        // With no settings, roads wrap over 0, 1, 2 by child index.
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, Group<ChildrenSequence>(5, s => { }).Select(c => c.road));
        ChildrenSequence seq = null;
        // ByTimes with 0;7 sets both cells to road 1, and one Process moves them to road 2.
        var cells = Group<ChildrenSequence>(2, s => { seq = s; s.sequenceType = ChildrenSequence.SequenceType.ByTimes; s.sequenceParam = "0;7"; });
        Assert.Equal(new[] { 1, 1 }, cells.Select(c => c.road));
        seq.Process();
        Assert.Equal(new[] { 2, 2 }, cells.Select(c => c.road));
        // The colour method with bank 1 deals the two-colour types in the order RG, RB, GB, then
        // wraps.
        cells = Group<ChildrenSequence>(4, s => { s.method = ChildrenSequence.Method.Color; s.methodParam = "1"; });
        Assert.Equal(new[] { C.RG, C.RB, C.GB, C.RG }, cells.Select(c => c.colorType));
        cells = Group<ChildrenSequence>(3, s => { seq = s; s.method = ChildrenSequence.Method.Color; s.selectMethod = ChildrenSelector.SelectMethod.Disorder; });
        var orders = new HashSet<string>();
        // Process reshuffles the disorder set: over 12 rounds more than one order shows, and each
        // order has three different colours.
        for (int i = 0; i < 12; i++, seq.Process()) orders.Add(string.Concat(cells.Select(c => c.colorType)));
        Assert.True(orders.Count > 1 && orders.All(o => o.Length == 3 && o.Distinct().Count() == 3), "shuffled");
        cells = Group<ChildrenSequence>(3, s => { seq = s; s.method = ChildrenSequence.Method.Active; });
        foreach (int on in new[] { 0, 1, 2, 0 })
        {
            Assert.Equal(Enumerable.Range(0, 3).Select(i => i == on), cells.Select(c => c.gameObject.activeSelf));
            seq.Process();
        }
        // RemoveRandom with 2 removes two of the five cells after a frame, and the three left are
        // on roads 0, 1 and 2.
        cells = Group<ChildrenSequence>(5, s => { s.selectMethod = ChildrenSelector.SelectMethod.RemoveRandom; s.selectParam = "2"; });
        Engine.Step();
        Assert.Equal(new[] { 0, 1, 2 }, cells.Where(c => c).Select(c => c.road).OrderBy(r => r));
    }

    [Fact]
    public void SpeedRatioScalesEveryCellAndGroupSpeedAndDividesDelays()
    {
        Boot.Start();
        var root = Child("lv", GameBase.active.transform);
        root.SetActive(false);
        // Speed ratio 2 on an inactive level, so the children read it when the level activates.
        root.AddComponent<LevelBase>().speedRatio = 2;
        var t = Child("t", root.transform).AddComponent<CellTransform>();
        t.stopChildrenMoving = false;
        t.addSpeed = new Vector3(0, -1, 0); t.rotateSpeed = new Vector3(0, 0, 90); t.triggerDelay = 1;
        var hidden = Child("h", t.transform);
        hidden.SetActive(false);
        var cell = hidden.AddComponent<GameCell>();
        cell.initSpeed = new Vector2(0, -3);
        root.SetActive(true);
        // Speeds double and the delay halves: addSpeed goes from -1 to -2, rotation from 90 to 180
        // and triggerDelay from 1 to 0.5, while moveSpeed reads (0, -5).
        Assert.Equal(new Vector3(0, -5, 0), t.moveSpeed);
        Assert.Equal(new Vector3(0, -2, 0), t.addSpeed);
        Assert.Equal(new Vector3(0, 0, 180), t.rotateSpeed);
        Assert.Equal(0.5f, t.triggerDelay);
        // A cell activated later still gets the ratio: initSpeed (0, -3) becomes a velocity of (0,
        // -6).
        hidden.SetActive(true);
        Assert.Equal(new Vector2(0, -6), cell.GetComponent<Rigidbody2D>().velocity);
    }
}
