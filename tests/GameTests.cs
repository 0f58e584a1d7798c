/*
 * Plays the game through its UI as a user would, level by level. Each test boots, opens a level
 * from the level window, then drives play by clicks, swipes on slide, pointer events on the magic
 * buttons, and virtual keys and axes. It checks positions, texts, sounds, dialogs and the
 * game_over value, which is 0 for a win and 1 for a loss. The helpers at the top wrap lookups and
 * input; Cell places still cells by pixel position to test eating, and G reads the running game as
 * GameSmall.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using C = GameCell.ColorType;
using D = Utility2d.Direction4;

public class GameTests
{
    /// <summary>
    /// The running game cast to GameSmall; the cast throws if another kind of game is active.
    /// </summary>
    static GameSmall G { get { return (GameSmall)GameBase.active; } }
    static GameObject F(string n) { return Boot.Find(n); }
    static string T(string n) { return F(n).GetComponent<Text>().text; }
    /// <summary>
    /// World y of the named object, used to tell whether cells have moved.
    /// </summary>
    static float Y(string n) { return F(n).transform.position.y; }
    static void Play(string level) { Boot.Start(); Boot.Click("btnLevel"); Boot.Click(level); }
    /// <summary>
    /// True when any source is playing the named clip.
    /// </summary>
    static bool Sound(string clip) { return Object.FindObjectsOfType<AudioSource>().Any(a => a.clip && a.clip.name == clip && a.isPlaying); }
    /// <summary>
    /// Finds a dialog by its title text, or gives null when none has that title.
    /// </summary>
    static UIDialog Dlg(string title) { return Object.FindObjectsOfType<UIDialog>().FirstOrDefault(d => d.textTitle.GetComponent<Text>().text == title); }
    /// <summary>
    /// Steps up to 600 frames until c holds, then asserts it, so a wait that never ends fails
    /// instead of hanging.
    /// </summary>
    static void Until(System.Func<bool> c) { for (int i = 0; i < 600 && !c(); i++) Engine.Step(); Assert.True(c()); }
    static void Swipe(float x, float y)
    {
        // Press at (0, 0) and release at (x, y): the offset of the release sets the swipe
        // direction.
        Boot.Pointer<IPointerDownHandler>("slide", ExecuteEvents.pointerDownHandler);
        Boot.Pointer<IPointerUpHandler>("slide", ExecuteEvents.pointerUpHandler, x, y);
        // Time for the move started by the swipe to finish.
        Engine.Run(0.3f);
    }
    static void Keys(params string[] ks)
    {
        // Held for one frame and released on the next, so the game reads exactly one press.
        foreach (var k in ks) Engine.SetButton(k, true);
        Engine.Step();
        foreach (var k in ks) Engine.SetButton(k, false);
        Engine.Step();
    }
    /// <summary>
    /// An array so the game_over lambdas can store the value; each call of Lose subscribes one more
    /// handler.
    /// </summary>
    static string[] over = new string[1];
    static void Lose()
    {
        over[0] = null;
        Common.OnEvent("game_over", p => over[0] = (string)p);
        Keys("Fire2"); // green piece meets a red cell
        Until(() => over[0] != null);
        Assert.Equal("1", over[0]);
        Assert.True(Sound("lose"));
    }
    // a still cell at pixel x, 500; built under an inactive holder so hp is its starting health
    static GameCell Cell(float x, int group, C c, int size = 1, int hp = 1, float y = 500)
    {
        var h = new GameObject("h");
        h.SetActive(false);
        var k = Object.Instantiate((GameObject)App.Asset.Load("res://cell/0"), h.transform).GetComponent<GameCell>();
        k.road = -2; k.group = group; k.colorType = c; k.size = size; k.hp = hp;
        // Pixel coordinates, which Utility2d turns into units.
        Utility2d.SetPosition(k.transform, x, y);
        h.SetActive(true);
        return k;
    }

    [Fact]
    public void PlayLevelEatsCellsAndWinsIntoTheResult()
    {
        Play("level1");
        Assert.True(Boot.Showing("game"));
        Assert.Equal("Level 1", T("level"));
        // The level's cells fall: c0 is lower after half a second.
        float y = Y("c0");
        Engine.Run(0.5f);
        Assert.True(Y("c0") < y);
        Assert.Equal("0 / 4", T("score"));
        // Once c0 is eaten, a +1 text appears among objs and the score reads 1 of 4.
        Until(() => !F("c0"));
        Assert.Contains("+1", F("objs").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal("1 / 4", T("score"));
        over[0] = null;
        Common.OnEvent("game_over", p => over[0] = (string)p);
        // A win reports 0 through game_over.
        Until(() => over[0] != null);
        Assert.Equal("0", over[0]);
        Assert.True(Sound("win") && F("win(Clone)"));
        // The result dialog waits until about 1.6 s after the win, while the win effect plays.
        Assert.Null(Dlg("Result"));
        Engine.Run(1.6f);
        var d = Dlg("Result");
        // Negative is Replay and positive is Next.
        Assert.Equal(new[] { "Score: 2", "Replay", "Next" }, new[] { d.textContent, d.textNegative, d.textPositive }.Select(t => t.GetComponent<Text>().text));
        Boot.Click("btnPositive"); // next: level 2 and its story first
        Assert.Equal("2", G.Id);
        // Level 2 opens with its story; the level object appears only after it, about 2.1 s later.
        Assert.True(F("story") && !F("level2"));
        Engine.Run(2.1f);
        Assert.True(!F("story") && F("level2"));
    }

    [Fact]
    public void LoseOffersReviveWhichClosesItselfRevivesOrShowsTheResult()
    {
        Play("level1");
        Lose();
        var dlg = Dlg("Revive");
        // The revive dialog shows, closes itself by 3.1 s if nothing is clicked, and the result
        // follows a second later.
        Assert.True(dlg.IsShowing());
        Engine.Run(3.1f);
        Assert.False(dlg.IsShowing());
        Engine.Run(1);
        Assert.NotNull(Dlg("Result"));
        Boot.Click("btnNegative"); // replay
        Lose();
        // The rewarded video in namespace admob shows and raises onRewarded inside the call, so
        // the revive needs no wait for an ad.
        Boot.Click("btnPositive"); // watch the video
        Engine.Run(1.1f);
        // After the revive the game stands paused with the pause window up and the piece back.
        Assert.True(Boot.Showing("pause") && G.Started && F("p0_0"));
        Assert.True(!F("c0") && F("endPoint")); // cells near the piece cleared
        Boot.Click("btnReplay");
        Lose();
        Boot.Click("btnNegative"); // decline
        Engine.Run(1.1f);
        Assert.NotNull(Dlg("Result"));
        Boot.Click("btnNegative");
        G.maxReviveTimes = 0; // no revive left: straight to the result
        Lose();
        Assert.Null(Dlg("Revive"));
        Engine.Run(1.1f);
        Assert.NotNull(Dlg("Result"));
    }

    [Fact]
    public void SteerByPieceSwipesAxesMagicButtonsAndKeys()
    {
        Play("level1");
        var p = G.player;
        var cell = F("p0_0").GetComponent<GameCell>();
        Assert.Equal(1, cell.road);
        // A left swipe moves the piece one road left, to road 0; the 5 px of y in the next swipe
        // still counts as a swipe to the right.
        Swipe(-100, 0);
        Assert.Equal(0, cell.road);
        Swipe(100, 5);
        Assert.Equal(1, cell.road);
        // One frame of axis 1 followed by one of 0 moves the piece one road right.
        Engine.SetAxis("Horizontal", 1);
        Engine.Step();
        Engine.SetAxis("Horizontal", 0);
        Engine.Step();
        Assert.Equal(2, cell.road);
        // Press magic0, slide into magic2 and release there: the two buttons together pick the
        // two-cell group coloured red and blue.
        Boot.Pointer<IPointerDownHandler>("magic0", ExecuteEvents.pointerDownHandler);
        Boot.Pointer<IPointerEnterHandler>("magic2", ExecuteEvents.pointerEnterHandler);
        Boot.Pointer<IPointerUpHandler>("magic2", ExecuteEvents.pointerUpHandler);
        Assert.Same(p.cellGroups[1], p.CurCell);
        Assert.Equal(C.RB, p.CurCell.ColorType);
        // Keys combine the same way: Fire2 and Fire3 give green and blue, and Fire1 alone gives
        // the one-cell red group.
        Keys("Fire2", "Fire3");
        Assert.Same(p.cellGroups[1], p.CurCell);
        Assert.Equal(C.GB, p.CurCell.ColorType);
        Keys("Fire1");
        Assert.Same(p.cellGroups[0], p.CurCell);
        Assert.Equal(C.R, p.CurCell.ColorType);
    }

    [Fact]
    public void PauseResumeReplayQuitAndNextOnTheLastLevel()
    {
        Play("level1");
        Boot.Click("btnPause");
        float y = Y("c0");
        Engine.Run(0.5f);
        // While paused, time scale is 0 and c0 stays where it was.
        Assert.True(Boot.Showing("pause") && Time.timeScale == 0 && Y("c0") == y);
        Boot.Click("btnResume");
        Engine.Run(0.5f);
        Assert.True(!Boot.Showing("pause") && Time.timeScale == 1 && Y("c0") < y);
        // Fire2 turns the piece green, so the reset to red by Replay can be seen.
        Keys("Fire2");
        Assert.Equal(C.G, G.player.CurCell.ColorType);
        Boot.Click("btnPause");
        Assert.True(Boot.Showing("pause") && Time.timeScale == 0);
        var level = F("level1");
        Boot.Click("btnReplay");
        // Replay destroys the old level1 object and builds a new one.
        Assert.True(!level && F("level1") && Time.timeScale == 1);
        Assert.Equal(y, Y("c0"), 3); // back at the start
        Assert.Equal(C.R, G.player.CurCell.ColorType);
        Boot.Click("btnPause");
        Boot.Click("btnQuit");
        // Quit returns to the level window and stops the game, with time scale back at 1 and the
        // pause cleared.
        Assert.False(Boot.Showing("game")); Assert.True(Boot.Showing("level")); Assert.False(G.Started);
        Assert.True(Time.timeScale == 1 && !G.Paused);
        Boot.Click("btnBack");
        Assert.True(Boot.Showing("start") && !Boot.Showing("level"));
        Boot.Click("btnLevel");
        // Level 3 is the last level.
        Boot.Click("level3");
        G.maxReviveTimes = 0;
        Lose();
        Engine.Run(1.1f);
        Boot.Click("btnPositive"); // next after the last level replays it
        Assert.True(G.Started && G.Id == "3" && F("level3"));
    }

    [Fact]
    public void TheAppGoingToTheBackgroundPausesTheGameUntilResumed()
    {
        Play("level1");
        float y = Y("c0");
        // Going to the background and back leaves the game paused with the pause window shown.
        Engine.SetApplicationPause(true);
        Engine.SetApplicationPause(false);
        Engine.Run(0.5f);
        Assert.True(Boot.Showing("pause") && G.Paused && Y("c0") == y);
        Boot.Click("btnResume");
        Engine.Run(0.5f);
        Assert.True(Time.timeScale == 1 && Y("c0") < y);
    }

    [Fact]
    public void GuideShowsOnceAndRecordsItsNumber()
    {
        Play("level1");
        Assert.True(Boot.Showing("guide") && UIGuide.Guiding);
        Boot.Click("btnGuide");
        Assert.True(!Boot.Showing("guide") && !UIGuide.Guiding);
        // The number 0 of the dismissed guide is recorded under guide, so the replay does not show
        // the guide again.
        Assert.Equal(0, Record.Get("guide", -1));
        Boot.Click("btnPause");
        Boot.Click("btnReplay");
        Assert.False(Boot.Showing("guide"));
    }

    [Fact]
    public void CellsEatOrAreEatenBySizeAndColourAndFadeWithHp()
    {
        Play("level1");
        // Each pair sits 1000 px from the next along x and pits a group 0 cell against a group 1
        // cell, except for the last pair.
        var pairs = new[] {
            new[] { Cell(2000, 0, C.R), Cell(2000, 1, C.R) },         // eater dies with its prey
            new[] { Cell(3000, 0, C.R), Cell(3000, 1, C.R, 2) },      // smaller dies
            new[] { Cell(4000, 0, C.R, 3), Cell(4000, 1, C.RG) },     // lacks a channel
            new[] { Cell(5000, 0, C.RGB, 3), Cell(5000, 1, C.B, 1, 3) }, // prey survives, faded
            new[] { Cell(6000, 1, C.R), Cell(6000, 1, C.G, 3) },      // same group: nothing
        };
        // A tenth of a second lets every pair touch and settle.
        Engine.Run(0.1f);
        var alive = pairs.Select(p => p.Select(c => (bool)c).ToArray()).ToArray();
        // In the first four pairs the group 0 cell is gone; only the same-group pair keeps both
        // cells.
        Assert.Equal(new[] { new[] { false, false }, new[] { false, true }, new[] { false, true }, new[] { false, true }, new[] { true, true } }, alive);
        // The blue prey started at hp 3 and lost 1, and its alpha of 2/3 matches hp 2 out of 3.
        Assert.Equal(2f / 3, pairs[3][1].GetComponent<SpriteRenderer>().material.color.a, 3);
        Assert.Equal(2, pairs[3][1].hp);
    }

    [Fact]
    public void CellGroupShapesStopAtTheEndsHideCellsAndColourGuns()
    {
        Play("level1");
        var g = G.player.cellGroups;
        // Three lefts from the start stop at the end shape 0 instead of going further.
        foreach (var d in new[] { D.Left, D.Left, D.Left }) g[0].Change(d);
        Assert.Equal("0", g[0].Shape);
        // Three rights and then Down end on shape 2.
        foreach (var d in new[] { D.Right, D.Right, D.Right, D.Down }) g[0].Change(d);
        Assert.Equal("2", g[0].Shape);
        // Transform(2) makes group 2 the active shape.
        G.player.Transform(2);
        g[2].ColorType = C.GB;
        Assert.All(g[2].GetComponentsInChildren<CellGun>(), x => Assert.Equal(C.GB, x.colorType));
        // GB shows as the colour (0, 1, 1): green and blue channels full, red off.
        Assert.All(g[2].cells, x => Assert.Equal(new Color(0, 1, 1), x.GetComponent<SpriteRenderer>().material.color));
        // Shape 2 shows only the first cell and puts it on road 2.
        g[2].Shape = "2";
        Assert.Equal(new[] { true, false, false }, g[2].cells.Select(c => c.gameObject.activeSelf));
        Assert.Equal(2, g[2].cells[0].road);
        // With 1200, three cells show, on roads 1, 2 and 0 in that order.
        g[2].Shape = "1200";
        Assert.Equal(new[] { 1, 2, 0 }, g[2].cells.Where(c => c.gameObject.activeSelf).Select(c => c.road));
    }

    [Fact]
    public void TransformPicksTheGroupByLengthAndOrsTheDigits()
    {
        Play("level1");
        var p = G.player;
        // Two digits pick group 1, and the colours of the digits are ORed, so 1 and 1 give green.
        p.Transform("11");
        Assert.True(p.CurCell == p.cellGroups[1] && p.CurCell.ColorType == C.G);
        // Three digits pick group 2, and 2, 1 and 0 together give RGB.
        p.Transform("210");
        Assert.True(p.CurCell == p.cellGroups[2] && p.CurCell.ColorType == C.RGB);
        // After these three calls group 2 is still the only active shape, and the colour reads RG.
        p.Transform("");
        p.Transform(-1);
        p.Transform("0101"); // no fourth group: the shape stays
        Assert.True(p.CurCell == p.cellGroups[2] && p.cellGroups.Count(c => c.gameObject.activeSelf) == 1);
        Assert.Equal(C.RG, p.CurCell.ColorType);
    }

    [Fact]
    public void FireNeedsBulletsOfEveryColourPerGunAndPaysThem()
    {
        Play("level3");
        // Level 3 starts with no bullets.
        Assert.Equal("0", T("bullet0"));
        G.player.Transform("02"); // two guns, red and blue
        int Shots() { return Object.FindObjectsOfType<GameCell>().Count(c => c.name == "0(Clone)" && c.group == 0); }
        // Three red group 1 cells at pixel y -290, where the piece eats them; each one adds a red
        // bullet.
        Cell(-240, 1, C.R, 1, 1, -290); Cell(-240, 1, C.R, 1, 1, -290); Cell(0, 1, C.R, 1, 1, -290);
        Engine.Run(0.1f);
        // With red bullets only, the red-and-blue guns cannot fire: no shot, and red stays at 3.
        Swipe(0, 100);
        Assert.Equal(new[] { "3", "0", "0" }, new[] { T("bullet0"), T("bullet1"), T("bullet2") });
        Assert.Equal(0, Shots());
        // Two blue cells bring blue to 2.
        Cell(-240, 1, C.B, 1, 1, -290); Cell(0, 1, C.B, 1, 1, -290);
        Engine.Run(0.1f);
        Assert.Equal("2", T("bullet2"));
        // A swipe without the 0.3 s wait, so the shots are counted at once.
        Boot.Pointer<IPointerDownHandler>("slide", ExecuteEvents.pointerDownHandler);
        Boot.Pointer<IPointerUpHandler>("slide", ExecuteEvents.pointerUpHandler, 0, 100);
        Assert.Equal(2, Shots());
        // Two guns fired, and each took one red and one blue: red goes from 3 to 1 and blue from 2
        // to 0.
        Assert.Equal(new[] { "1", "0", "0" }, new[] { T("bullet0"), T("bullet1"), T("bullet2") });
    }
}
