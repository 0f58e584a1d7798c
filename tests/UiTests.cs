/*
 * Checks the UI toolkit and screen helpers in one process: windows, dialogs, tips and the debug
 * panel, the list, page and slide controls, resolution fitting, input, picking, screenshots,
 * camera shake and scene loading. Each test boots the app and builds or shows objects under the
 * first UI container. It drives them with clicks, pointer events and simulated frames through
 * Engine, then asserts on texts, layout sizes and positions. Probe is a window that appends to a
 * static log on show and hide, so tests can see when a window opened and with what parameter.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    public class Probe : UIWindow
    {
        /// <summary>
        /// The log is static and shared across tests, so BootProbe clears it each time; a show adds
        /// "+" plus the parameter and a hide adds "-".
        /// </summary>
        public static string log = "";
        public override void OnShow() { log += "+" + Param; }
        public override void OnHide() { log += "-"; }
    }

    /// <summary>
    /// Parents under container 0 when no parent is given; passing false keeps the local layout
    /// values as created instead of preserving world position.
    /// </summary>
    static GameObject Ui(string name, GameObject parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent ? parent.transform : App.UI.GetContainer(0).transform, false);
        return go;
    }

    static void BootProbe()
    {
        Boot.Start();
        // Registering this factory lets App.UI.Show("probe") build the window.
        Engine.RegisterAsset("ui/probe", () => new GameObject("probe", typeof(RectTransform)).AddComponent<Probe>().gameObject);
        Probe.log = "";
    }

    static string Label(Component c) { return c.GetComponent<Text>().text; }

    [Fact]
    public void WindowsDialogsTipsAndDebugShowAndGo()
    {
        BootProbe();
        Boot.Click("btnLevel");
        Assert.True(Boot.Showing("level") && !Boot.Showing("start"));
        var w = App.UI.Show("probe", "x");
        w.Hide();
        Assert.Equal("+x-", Probe.log);
        Assert.False(w.IsShowing());

        string got = "";
        // The numeric arguments come out as the texts asserted below; with only negative and
        // positive actions, the neutral button stays hidden.
        var d = UIDialog.ShowDialog2(3000, 2001, 2008, () => got += "n", 2009, () => got += "p");
        Assert.Equal("Notice|Colour Catch|Cancel|OK", string.Join("|", Label(d.textTitle), Label(d.textContent), Label(d.textNegative), Label(d.textPositive)));
        Assert.False(d.btnNeutral.activeSelf);
        // OK runs the positive callback and closes d; a one-button dialog uses only the neutral
        // button, so got ends as "pu".
        Boot.Click("btnPositive");
        var d1 = UIDialog.ShowDialog1("c", "t", "Go", () => got += "u");
        Assert.True(!d.IsShowing() && !d1.btnPositive.activeSelf && Label(d1.textNeutral) == "Go");
        Boot.Click("btnNeutral");
        Assert.True(got == "pu" && !d1.IsShowing());

        UITip.ShowTip("hi");
        var t = App.UI.GetWindow<UITip>();
        // After one second the tip sits at local y 100; a further 2.1 seconds destroy it, which
        // Unity's object bool check reports as false.
        Engine.Run(1);
        Assert.Equal("hi", t.text.text);
        Assert.Equal(100, t.obj.localPosition.y, 1);
        Engine.Run(2.1f);
        Assert.True(!t);

        UIDebug.Log("one");
        // The panel comes from UIDebug.active after the flag is set; flag F lands in slot 1 while
        // slot 0 stays hidden, and both log lines appear in order.
        UIDebug.SetFlag("F", 1);
        var g = UIDebug.active;
        UIDebug.Log("two");
        Assert.True(g.IsShowing() && g.textFlags[1].text == "F" && !g.textFlags[0].gameObject.activeSelf);
        Assert.Matches("one(.|\n)*two", g.textLog.text);
        // ToggleLog hides only the scroll view; ShowDebug(false) closes the whole panel.
        UIDebug.ToggleLog();
        Assert.False(g.scrollRect.gameObject.activeSelf);
        UIDebug.ShowDebug(false);
        Assert.False(g.IsShowing());
    }

    /// <summary>
    /// The parameter reads as name;hide;async;rest. A missing hide field means hide the caller and
    /// a missing async field means show at once, and the rest is passed unsplit, empty fields
    /// included, as in "a;;b".
    /// </summary>
    [Theory]
    [InlineData("probe", true, false, "")]
    [InlineData("probe;0;0;x", false, false, "x")]
    [InlineData("probe;1;1;a;;b", true, true, "a;;b")]
    public void ShowUIReadsHideAsyncAndPassesTheRest(string param, bool hide, bool async, string rest)
    {
        BootProbe();
        App.UI.GetWindow("start", false).ShowUI(param);
        // An async show writes nothing to the log until a frame has run.
        Assert.Equal(!async, Probe.log.Length > 0);
        Engine.Run(0.1f);
        Assert.Equal("+" + rest, Probe.log);
        Assert.Equal(!hide, Boot.Showing("start"));
    }

    [Fact]
    public void ListPopupFillsSelectsHidesAndReusesItems()
    {
        Boot.Start();
        var u = Ui("pop").AddComponent<UIListPopup>();
        u.data = new ArrayList { "a", "b", "c" };
        u.Show();
        Engine.Run(0.1f);
        var l = u.list;
        Assert.Equal(3, l.ItemCount);
        // Each item holds its entry from data; the list resizes to 400x240 for three entries.
        Assert.Equal("b", l.Get(1).GetComponent<UIListItem>().data);
        Assert.Equal(new Vector2(400, 240), ((RectTransform)l.transform).sizeDelta);
        int sel = -1;
        l.onItemSelect.AddListener((i, go) => sel = i);
        // OnItemSelect reads the EventSystem's current selection and reports that item's index.
        EventSystem.current.SetSelectedGameObject(l.Get(2));
        u.OnItemSelect();
        Assert.Equal(2, sel);
        var first = l.Get(0);
        Boot.Click("btnHide");
        Assert.False(u.IsShowing());
        u.data = new ArrayList { "d" };
        u.Show();
        // Showing one entry after a hide reuses the first item and keeps the other two as
        // children, so childCount stays at 3.
        Assert.True(l.ItemCount == 1 && l.Get(0) == first && l.transform.childCount == 3);
        Assert.Equal("d", first.GetComponent<UIListItem>().data);
    }

    [Fact]
    public void ListCtrlParksRemovedItemsAndSizesToThem()
    {
        Boot.Start();
        var prefab = Resources.Load("ui/list");
        var l = ((GameObject)Object.Instantiate(prefab, App.UI.GetContainer(0).transform)).GetComponentInChildren<ListCtrl>();
        var grid = ((GameObject)Object.Instantiate(prefab, App.UI.GetContainer(0).transform)).GetComponentInChildren<ListCtrl>();
        var v = l.GetComponent<VerticalLayoutGroup>();
        // Top and bottom padding of 5 each plus spacing of 10 set the expected heights: two
        // 80-high items give 10+160+10=180, and three give 10+240+20=270.
        v.padding = new RectOffset(0, 0, 5, 5);
        v.spacing = 10;
        grid.direction = ListCtrl.ListDirection.Grid;
        var gg = grid.gameObject.AddComponent<GridLayoutGroup>();
        gg.constraintCount = 2;
        // With GridLayoutGroup's default 100x100 cells and two columns, three items take two rows:
        // 100+10+100=210 in each direction.
        gg.spacing = new Vector2(10, 10);
        var placed = Ui("placed", grid.gameObject); // placed in the editor: adopted, destroyed on removal
        // A frame lets the grid adopt the child already placed under it.
        Engine.Step();
        int reset = -1;
        l.onItemReset.AddListener((i, go) => reset = i);
        for (int i = 0; i < 3; i++) { l.Add(); grid.Add(); }
        var b = l.Get(1);
        // Removal reports the index through onItemReset and deactivates the item instead of
        // destroying it, and the next item shifts into index 1.
        l.Remove(1);
        Assert.True(reset == 1 && !b.activeSelf && l.Get(1) != b);
        // The adopted editor child is destroyed rather than parked; Unity destroys it at frame
        // end, so it compares equal to null only after the step.
        grid.Remove(0);
        Engine.Step();
        Assert.True(placed == null && grid.ItemCount == 3);
        Assert.Equal(new Vector2(400, 180), ((RectTransform)l.transform).sizeDelta);
        Assert.Equal(new Vector2(210, 210), ((RectTransform)grid.transform).sizeDelta);
        // Add reuses the parked item and appends it at index 2 without creating a new child.
        Assert.Same(b, l.Add());
        Assert.True(b.activeSelf && l.transform.childCount == 3 && l.GetItemIndex(b) == 2);
        // The size follows the item count only after a frame.
        Engine.Step();
        Assert.Equal(new Vector2(400, 270), ((RectTransform)l.transform).sizeDelta);
    }

    [Fact]
    public void PageCtrlMapsPagesAndSnapsDrags()
    {
        Boot.Start();
        var go = Ui("pages");
        ((RectTransform)go.transform).sizeDelta = new Vector2(400, 300);
        var sr = go.AddComponent<ScrollRect>();
        sr.content = (RectTransform)Ui("content", go).transform;
        sr.content.sizeDelta = new Vector2(1200, 600);
        var pc = go.AddComponent<PageCtrl>();
        // With (-1, -1), pages take the view size, so the 1200x600 content splits into 3 columns
        // and 2 rows, indices 0–5.
        pc.initPageSize = new Vector2(-1, -1);
        int page = -1;
        pc.onPage.AddListener(i => page = i);
        // Page 4 is column 1, row 1, giving (0.5, 0) with y = 1 at the top; page 2 gives (1, 1);
        // page 9 clamps to 5, giving (1, 0); page 0 gives (0, 1).
        foreach (var (i, x, y) in new[] { (4, 0.5f, 0f), (2, 1f, 1f), (9, 1f, 0f), (0, 0f, 1f) })
        {
            pc.SetCurPage(i, false);
            Assert.Equal(new Vector2(x, y), sr.normalizedPosition);
            Assert.Equal(System.Math.Min(i, 5), pc.CurPage);
        }
        foreach (float s in new[] { 0f, 1f })
        {
            pc.sensitivity = s;
            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.beginDragHandler);
            sr.normalizedPosition = new Vector2(0.2f, 1);
            ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
            Engine.Run(2);
            // A drag to x 0.2 snaps back to column 0 with sensitivity 0, and advances to column 1
            // (x 0.5) with sensitivity 1, which leaves onPage at 1.
            Assert.Equal(s * 0.5f, sr.normalizedPosition.x, 3);
        }
        Assert.Equal(1, page);
        // Paging must then survive a content width that yields no pages at all.
        sr.content.sizeDelta = new Vector2(100, 600); // under half a page wide: no pages
        pc.UpdateTotal();
        pc.SetCurPage(1);
    }

    [Fact]
    public void SlideCtrlTellsDirectionsAndDoubleClicks()
    {
        Boot.Start();
        var s = Ui("sw").AddComponent<SlideCtrl>();
        string got = "";
        // Each slide adds the first letter of its direction name, and a double click adds "2".
        s.onSlide.AddListener(d => got += d.ToString()[0]);
        s.onDoubleClick.AddListener(() => got += "2");
        void Press(float x, float y)
        {
            Boot.Pointer("sw", ExecuteEvents.pointerDownHandler);
            Boot.Pointer("sw", ExecuteEvents.pointerUpHandler, x, y);
        }
        // The larger axis decides the direction, and a tie such as (10, 10) counts as horizontal,
        // so the five presses give R, D, U, L and nothing for (5, 5); the 0.25 second waits keep
        // presses from pairing as double clicks.
        foreach (var (x, y) in new[] { (10, 10), (-3, -20), (6, 8), (-20, 5), (5, 5) })
        {
            Press(x, y);
            Engine.Run(0.25f);
        }
        // A second press right after the first is reported as a double click instead of a slide;
        // after a 0.25 second pause, the same move slides right.
        Press(0, 0);
        Press(50, 0);
        Engine.Run(0.25f);
        Press(50, 0);
        // The control's object also carries a listener that still forwards drag and click events.
        var l = EventTriggerListener.Get(s.gameObject);
        l.onDrag = d => got += "d";
        l.onPointerClick = d => got += "c";
        Boot.Pointer("sw", ExecuteEvents.dragHandler);
        Boot.Pointer("sw", ExecuteEvents.pointerClickHandler);
        Assert.Equal("RDUL2Rdc", got);
    }

    [Fact]
    public void CameraAndEndlineFitATallScreen()
    {
        Boot.Start(false);
        Engine.SetScreen(720, 1600);
        // Startup hooks are rerun so they see the new screen size.
        Engine.RunInitializeMethods(typeof(App).Assembly);
        Engine.Run(0.5f);
        Assert.Equal(8f, Camera.main.orthographicSize, 3);
        Assert.Equal(new Vector2(720, 1600), Utility2d.AdaptedScreenSize);
        Assert.Equal(-9f, Boot.Find("endline").transform.position.y, 3);
    }

    [Theory]
    [InlineData(ResolutionPolicy.ShowAll, 720, 1600, 8, 720, 1600, false)]
    [InlineData(ResolutionPolicy.ShowAll, 1080, 1440, 6.4, 960, 1280, false)]
    [InlineData(ResolutionPolicy.NoBorder, 720, 1600, 6.4, 576, 1280, false)]
    [InlineData(ResolutionPolicy.NoBorder, 1080, 1440, 4.8, 720, 960, false)]
    [InlineData(ResolutionPolicy.FixedWidth, 1080, 1440, 4.8, 720, 960, true)]
    [InlineData(ResolutionPolicy.FixedHeight, 1080, 1440, 6.4, 960, 1280, false)]
    public void Utility2dFitsEachPolicy(ResolutionPolicy p, int w, int h, double size, double aw, double ah, bool smaller)
    {
        Boot.Start();
        Engine.SetScreen(w, h);
        Assert.Equal(size, Utility2d.CalcCameraOrthoSize(p), 3);
        Assert.Equal(aw, Utility2d.AdaptedScreenSize.x, 2);
        Assert.Equal(ah, Utility2d.AdaptedScreenSize.y, 2);
        Assert.Equal(smaller, Utility2d.IsScreenSmallerThanDesign(p));
    }

    [Fact]
    public void InputReadsTouchesMouseAxesAndDrivesTheDemo()
    {
        Boot.Start();
        Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(5, 6) });
        Engine.SetKey(KeyCode.Space, true);
        // A touch that began counts as pressed but not held in its first frame, a missing touch
        // reads as (-1, -1), and the space key isn't reported on the default platform.
        Assert.True(GameInput.OnPressed(0) && !GameInput.OnHeld(0) && !GameInput.OnPressed(1) && !GameInput.OnKeyPressed(KeyCode.Space));
        Assert.Equal(new Vector2(5, 6), GameInput.GetMousePoint(0));
        Assert.Equal(new Vector2(-1, -1), GameInput.GetMousePoint(1));
        // One frame later the touch counts as held.
        Engine.Step();
        Assert.True(GameInput.OnHeld(0) && !GameInput.OnPressed(0));
        Engine.SetTouches(new Touch { phase = TouchPhase.Ended });
        Assert.True(GameInput.OnReleased(0) && !GameInput.OnHeld(0));
        // Once the platform is WindowsPlayer, the key is released and pressed again to give a
        // fresh press edge; a mouse press counts as both pressed and held in the same frame.
        Engine.SetPlatform(RuntimePlatform.WindowsPlayer);
        Engine.SetKey(KeyCode.Space, false);
        Engine.SetKey(KeyCode.Space, true);
        Engine.SetMouse(new Vector3(7, 8, 0), 0, true);
        Assert.True(GameInput.OnPressed(0) && GameInput.OnHeld(0) && GameInput.OnKeyPressed(KeyCode.Space));
        Assert.Equal(new Vector2(7, 8), GameInput.GetMousePoint());
        Engine.Step();
        Engine.SetMouse(new Vector3(7, 8, 0), 0, false);
        Assert.True(GameInput.OnReleased(0) && !GameInput.OnHeld(0) && !GameInput.OnPressed(0));

        App.ChangeScene("demo", false);
        Engine.Step();
        var cube = Boot.Find("cube").transform;
        Engine.SetAxis("Horizontal", 1);
        Engine.SetAxis("Vertical", -0.5f);
        Assert.True(Common.AxisX == 1 && Common.AxisY == -0.5f);
        // Half a second at axes (1, -0.5) moves the cube to (3, -1.5), that is 6 units per second
        // per full axis.
        Engine.Run(0.5f);
        Assert.True((cube.position - new Vector3(3, -1.5f, 0)).magnitude < 1e-4);
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 0);
        // Jump resets the cube to the origin, logs "jump0", sets the jump flag and shows a JUMP
        // tip.
        Engine.SetButton("Jump", true);
        Assert.True(Common.GetButtonDown("Jump") && Common.GetButton("Jump"));
        Engine.Step();
        Assert.Equal(Vector3.zero, cube.position);
        Assert.Contains("jump0", UIDebug.logString);
        Assert.Equal("jump", UIDebug.active.textFlags[0].text);
        Assert.Equal("JUMP", App.UI.GetWindow<UITip>().text.text);
        Engine.SetButton("Jump", false);
        Assert.True(Common.GetButtonUp("Jump"));
    }

    [Fact]
    public void PickScreenshotAndShake()
    {
        Boot.Start();
        var box = new GameObject("box");
        box.AddComponent<BoxCollider>();
        // Picking finds the box on layer 8 at the screen centre point (360, 640) but misses it at
        // (0, 0) and once it is moved to layer 0.
        box.layer = 8;
        Assert.Same(box, Common.PickGameObject());
        Assert.Same(box, Common.PickObject(new Vector3(360, 640, 0)));
        Assert.Null(Common.PickObject(new Vector3(0, 0, 0)));
        box.layer = 0;
        Assert.Null(Common.PickGameObject());

        Common.CaptureScreenshot("shot.png");
        // The screenshot is written under Boot.Save.
        var png = File.ReadAllBytes(Path.Combine(Boot.Save, "shot.png"));
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png[..4]);

        var cam = Camera.main.transform;
        var o = cam.localPosition;
        // The shake moves the camera at once and, within half a second, restores its position with
        // identity rotation.
        Common.Shake();
        Engine.Run(0.05f);
        Assert.NotEqual(o, cam.localPosition);
        Engine.Run(0.5f);
        Assert.True(o == cam.localPosition && cam.localRotation == Quaternion.identity);
    }

    [Fact]
    public void SceneChangeLoadsThroughTheLoadingSceneAndRefusesARepeat()
    {
        Boot.Start();
        bool done = false;
        IEnumerator Go() { yield return App.ChangeSceneAsync("demo"); done = true; }
        App.Instance.StartCoroutine(Go());
        // A second change while one is under way is refused and logged.
        App.ChangeScene("demo");
        Assert.Contains("the scene [loading] has been changed before.", UIDebug.logString);
        // The loading scene isn't present after the first frame; its progress bar shows up at 0
        // after the second, and reaches 1 once the demo scene has loaded and the loading scene has
        // gone.
        Engine.Step();
        Assert.Null(Boot.Find("LoadingScene"));
        Engine.Step();
        var bar = Boot.Find("progressbar").GetComponent<Image>();
        Assert.Equal(0, bar.fillAmount);
        for (int i = 0; i < 10 && !Boot.Find("demo"); i++) Engine.Step();
        Assert.True(done && bar.fillAmount == 1 && Boot.Find("demo") && !Boot.Find("LoadingScene"));
        // With false, the change loads the scene without passing through the loading scene.
        App.ChangeScene("main", false);
        Engine.Step();
        Assert.NotNull(Boot.Find("endline"));
    }
}
