// Stands for the engine's prefab and scene files: each asset built from the game's classes with its inspector values (blank art).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEditor.Events;
using C = GameCell.ColorType;

/// <summary>
/// Register hands these builders to Engine under asset and scene names. The builders share the
/// small helpers below, which create an object, add components and wire button events.
/// </summary>
public static class Prefabs
{
    public static void Register()
    {
        Engine.RegisterLayer("Game Raycast", 8);
        Engine.RegisterLayer("Guide Raycast", 9);
        Engine.RegisterAsset("App", AppAsset);
        Engine.RegisterScene("main", SceneMain);
        Engine.RegisterScene("loading", SceneLoading);
        Engine.RegisterScene("demo", SceneDemo);
        Engine.RegisterAsset("ui/start", WinStart);
        Engine.RegisterAsset("ui/level", WinLevel);
        Engine.RegisterAsset("ui/game", WinGame);
        Engine.RegisterAsset("ui/pause", WinPause);
        Engine.RegisterAsset("ui/guide", WinGuide);
        Engine.RegisterAsset("ui/dialog", WinDialog);
        Engine.RegisterAsset("ui/tip", WinTip);
        Engine.RegisterAsset("ui/debug", WinDebug);
        // List is shared. "ui/list" builds it with the root name "list", and ListPopup reuses it
        // under its own name and adds a hide button.
        Engine.RegisterAsset("ui/list", () => List("list"));
        Engine.RegisterAsset("ui/list_popup", ListPopup);
        Engine.RegisterAsset("ui/gamepad", () => Win<UIGamepad>("gamepad").gameObject);
        Engine.RegisterAsset("ui/unet_discovery", WinDiscovery);
        Engine.RegisterAsset("ui/unet_game", WinUnetGame);
        Engine.RegisterAsset("level/1", Level1);
        Engine.RegisterAsset("level/2", Level2);
        Engine.RegisterAsset("level/3", Level3);
        Engine.RegisterAsset("level/100", Level100);
        Engine.RegisterAsset("cell/0", Cell0);
        Engine.RegisterAsset("cell/ball_explode", () => Effect("ball_explode", 1));
        Engine.RegisterAsset("cell/magicBtn", () => Effect("magicBtn", 0.5f));
        Engine.RegisterAsset("cell/win", CellWin);
        Engine.RegisterAsset("sound/AudioSource", SoundSource);
        // The foreach variable is a fresh copy on each iteration, so each lambda creates a clip
        // named after its own sound. For example, "sound/hit" gives a clip named "hit" with length
        // 0.5.
        foreach (string s in new[] { "click", "bgm", "win", "lose", "boom", "hit", "magic" })
            Engine.RegisterAsset("sound/" + s, () => AudioClip.Create(s, 0.5f));
    }

    // ---- helpers
    static GameObject Go(string name, GameObject parent, bool ui = false)
    {
        // UI objects get a RectTransform from the start, and later casts such as
        // (RectTransform)item.transform rely on it.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // worldPositionStays false keeps the local position and scale as set instead of adjusting
        // them to keep the world pose. A null parent leaves the object at the scene root.
        if (parent) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Ui(string name, GameObject parent) { return Go(name, parent, true); }

    static T G<T>(string name, GameObject parent) where T : Graphic
    {
        GameObject go = Ui(name, parent);
        // Graphics draw through a CanvasRenderer, so one is added before the Graphic itself.
        go.AddComponent<CanvasRenderer>();
        return go.AddComponent<T>();
    }

    static TextLocalized Txt(string name, GameObject parent, string textId = "")
    {
        // A localized label is a plain Text plus a TextLocalized that holds the text id.
        TextLocalized t = G<Text>(name, parent).gameObject.AddComponent<TextLocalized>();
        t.textId = textId;
        return t;
    }

    static Button Btn(string name, GameObject parent, string textId)
    {
        Button b = G<Image>(name, parent).gameObject.AddComponent<Button>();
        // A null textId builds the button with no label, for callers that add their own, as
        // WinLevel and WinDialog do.
        if (textId != null) Txt("label", b.gameObject, textId);
        return b;
    }

    static Button Btn(string name, GameObject parent, string textId, UnityAction call)
    {
        Button b = Btn(name, parent, textId);
        // Persistent listeners are stored in the event's serialized call list, as an inspector
        // binding would be, rather than added at runtime with AddListener.
        UnityEventTools.AddPersistentListener(b.onClick, call);
        return b;
    }

    static Button Btn(string name, GameObject parent, string textId, UnityAction<string> call, string arg)
    {
        Button b = Btn(name, parent, textId);
        // The fixed string is passed on every click; for example, the start window's btnLevel
        // calls w.ShowUI("level").
        UnityEventTools.AddStringPersistentListener(b.onClick, call, arg);
        return b;
    }

    static T Win<T>(string name) where T : UIWindow
    {
        return Ui(name, null).AddComponent<T>();
    }

    static GameObject Cam(string name)
    {
        GameObject go = Go(name, null);
        // The MainCamera tag is what makes this camera Camera.main.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 6.4 gives a view 12.8 world units tall.
        go.AddComponent<Camera>().orthographicSize = 6.4f;
        go.AddComponent<CameraResolutionPolicy>().theCamera = go.GetComponent<Camera>();
        // Every scene built with Cam also gets its own EventSystem object beside the camera.
        Go("EventSystem", null).AddComponent<EventSystem>();
        return go;
    }

    // a falling cell: lane road, y units above its parent, (0, -3) units/s
    static GameCell Cell(string name, GameObject parent, int road, float y, C color, int size = 1)
    {
        GameObject go = Go(name, parent);
        go.transform.localPosition = new Vector3(0, y, 0);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        // As a trigger, the 2.2 by 1.5 box reports overlaps through trigger callbacks without
        // pushing bodies apart.
        box.size = new Vector2(2.2f, 1.5f);
        go.AddComponent<SpriteRenderer>();
        GameCell c = go.AddComponent<GameCell>();
        c.road = road;
        c.colorType = color;
        c.size = size;
        // Every cell falls at 3 units per second unless the caller then sets initSpeed, as
        // EndPoint, Gun and Cell0 do.
        c.initSpeed = new Vector2(0, -3);
        return c;
    }

    // group 0 like the piece, so the piece passes it by and it always reaches the end line
    static GameCell EndPoint(GameObject parent, float x, float y, float speed = -3)
    {
        // Lane -2 and color None are passed in, then the position set by Cell is replaced with x
        // and y. Level3 passes speed 0, so its end point stays in place.
        GameCell c = Cell("endPoint", parent, -2, y, C.None);
        c.gameObject.tag = "EndPoint";
        c.group = 0;
        c.transform.localPosition = new Vector3(x, y, 0);
        c.initSpeed = new Vector2(0, speed);
        return c;
    }

    static GameCell Gun(string name, GameObject parent, int road, float y, C color, C shot, float speedY, int size = 1)
    {
        GameCell c = Cell(name, parent, road, y, color, size);
        // A gun cell does not fall. Its CellGun gets shot as colorType and speedY as vertical
        // speed; the player guns use 5 and the boss guns use -2.5.
        c.initSpeed = Vector2.zero;
        CellGun g = c.gameObject.AddComponent<CellGun>();
        g.colorType = shot;
        g.speed = new Vector2(0, speedY);
        return c;
    }

    static T Level<T>(string name) where T : LevelBase
    {
        return Go(name, null).AddComponent<T>();
    }

    static CellTransform Group(string name, GameObject parent, float y, CellTransform.TransformType type)
    {
        GameObject go = Go(name, parent);
        go.transform.localPosition = new Vector3(0, y, 0);
        CellTransform t = go.AddComponent<CellTransform>();
        t.transformType = type;
        // Groups move down at 3 units per second, the same as a single cell's initSpeed.
        t.moveSpeed = new Vector3(0, -3, 0);
        return t;
    }

    // ---- App
    static GameObject AppAsset()
    {
        GameObject go = Go("App", null);
        App app = go.AddComponent<App>();
        // The design size of 720 by 1280 matches the screen size Program sets.
        app.designSize = new Vector2(720, 1280);
        app.resolutionPolicy = ResolutionPolicy.ShowAll;
        app.encodeKey = new byte[] { 11, 22, 33, 44, 55, 66, 77, 88 };
        app.encoded = false;
        app.updateSceneName = "";
        app.startSceneName = "main";
        app.supportedLanguages = new[] { SystemLanguage.English };
        go.AddComponent<PluginSystem>();
        go.AddComponent<ConfigSystem>();
        UISystem ui = go.AddComponent<UISystem>();
        string[] names = { "ui_default", "ui_framework", "ui_top" };
        // The containers ui_default, ui_framework and ui_top take UIShowLevel values 0, 1 and 2
        // from the loop index, so the enum order has to match this array.
        ui.containers = new UIContainer[3];
        for (int i = 0; i < 3; i++)
        {
            ui.containers[i] = Ui(names[i], go).AddComponent<UIContainer>();
            ui.containers[i].level = (UIShowLevel)i;
        }
        go.AddComponent<AssetSystem>();
        go.AddComponent<SoundSystem>().prefabInitPreload = new[] { "1", "1002", "1003" };
        SDKSystem sdk = go.AddComponent<SDKSystem>();
        // One non-consumable product, "noads", is offered.
        sdk.products = new[] { new SDKSystem.PayProductData { id = "noads", type = ProductType.NonConsumable } };
        // One set of ad unit ids per platform, each with a banner, interstitial and video id.
        sdk.adsConfig = new[] {
            new SDKSystem.AdsConfig { platform = SDKSystem.AdsPlatform.IOS, banner = "ios-banner-001", inter = "ios-inter-001", video = "ios-video-001" },
            new SDKSystem.AdsConfig { platform = SDKSystem.AdsPlatform.Android, banner = "and-banner-001", inter = "and-inter-001", video = "and-video-001" },
        };
        sdk.validatePay = true;
        go.AddComponent<DataSystem>();
        return go;
    }

    // ---- scenes
    static void SceneMain()
    {
        Cam("Main Camera");
        Go("MainScene", null).AddComponent<MainScene>();
        GameObject game = Go("game", null);
        GameSmall small = game.AddComponent<GameSmall>();
        GameObject player = Go("player", game);
        PlayerCell pc = player.AddComponent<PlayerCell>();
        // Group i has i + 1 cells on lanes 0 to i, with shapes from this table. For example, group
        // 1 has cells p1_0 and p1_1 on lanes 0 and 1 and the shapes "01" and "12".
        string[][] shapes = { new[] { "0", "1", "2" }, new[] { "01", "12" }, new[] { "012" } };
        pc.cellGroups = new CellGroup[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject g = Go("group" + i, player);
            CellGroup cg = g.AddComponent<CellGroup>();
            cg.horizontalShapes = shapes[i];
            // Group 0 starts at shape index 1, which is its "1"; the other groups start at index
            // 0.
            cg.initShapeIndex = i == 0 ? 1 : 0;
            cg.initColor = C.R;
            cg.cells = new GameCell[i + 1];
            for (int k = 0; k <= i; k++)
            {
                // Player cells are static red guns with shot color red and speed 5. They are
                // tagged Player and put in group 0.
                GameCell c = Gun("p" + i + "_" + k, g, k, 0, C.R, C.R, 5);
                c.gameObject.tag = "Player";
                c.group = 0;
                cg.cells[k] = c;
            }
            pc.cellGroups[i] = cg;
            // Only group 0 is active at first.
            g.SetActive(i == 0);
        }
        small.player = pc;
        GameObject end = Go("endline", game);
        // The end line is a trigger placed through TransformAdapted2d at anchor (0.5, 0) with
        // position (0, -100).
        end.AddComponent<BoxCollider2D>().isTrigger = true;
        end.AddComponent<Endline>();
        TransformAdapted2d ta = end.AddComponent<TransformAdapted2d>();
        ta.anchor = new Vector2(0.5f, 0);
        ta.position = new Vector2(0, -100);
    }

    static void SceneLoading()
    {
        GameObject go = Go("LoadingScene", null);
        // The progress bar is a plain Image under the loading object.
        go.AddComponent<LoadingScene>().progressbar = G<Image>("progressbar", go);
    }

    static void SceneDemo()
    {
        Cam("Main Camera");
        GameObject go = Go("demo", null);
        // The demo scene gets its own camera and event system from Cam, plus an empty cube object
        // handed to DemoUI.
        go.AddComponent<DemoUI>().go = Go("cube", go);
    }

    // ---- windows
    static GameObject WinStart()
    {
        UIWindow w = Win<UIWindow>("start");
        Txt("title", w.gameObject, "3000");
        Btn("btnLevel", w.gameObject, "3001", w.ShowUI, "level");
        Btn("btnEndless", w.gameObject, "3002", w.ShowUI, "game;1;0;100;1");
        return w.gameObject;
    }

    static GameObject WinLevel()
    {
        UILevel w = Win<UILevel>("level");
        w.totalLevel = 4;
        for (int i = 1; i <= 3; i++)
        {
            // Level buttons have no localized label. Each gets a plain Text with its number and
            // passes its own parameter to ShowUI; for example, level2 passes "game;1;0;2".
            Button b = Btn("level" + i, w.gameObject, null, w.ShowUI, "game;1;0;" + i);
            G<Text>("label", b.gameObject).text = i.ToString();
        }
        Btn("btnBack", w.gameObject, "3004", w.ShowUI, "start");
        return w.gameObject;
    }

    static GameObject WinGame()
    {
        UIGame w = Win<UIGame>("game");
        GameObject root = w.gameObject;
        w.textLevel = Txt("level", root, "3005");
        w.textScore = Txt("score", root);
        GameObject mask = Ui("mask", root);
        w.animMaskOver = mask.AddComponent<Animation>();
        w.textStory = Txt("story", root);
        w.textStory.gameObject.SetActive(false);
        w.textBullets = new Text[3];
        for (int i = 0; i < 3; i++) w.textBullets[i] = G<Text>("bullet" + i, root);
        Ui("objs", root);
        w.textPrefab = G<Text>("hudText", root).gameObject;
        w.textPrefab.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            GameObject b = G<Image>("magic" + i, root).gameObject;
            // Each magic button is an Image with a ButtonMagic whose image field points at a child
            // Image's transform.
            b.AddComponent<ButtonMagic>().image = G<Image>("image", b).transform;
        }
        SlideCtrl slide = G<Image>("slide", root).gameObject.AddComponent<SlideCtrl>();
        // Slides and double clicks reach the window through persistent bindings, and slides carry
        // a Utility2d.Direction4.
        UnityEventTools.AddPersistentListener<Utility2d.Direction4>(slide.onSlide, w.OnSlide);
        UnityEventTools.AddPersistentListener(slide.onDoubleClick, w.OnDoubleClick);
        Btn("btnPause", root, "3003", w.OnBtnPause);
        return root;
    }

    static GameObject WinPause()
    {
        UIPause w = Win<UIPause>("pause");
        Btn("btnResume", w.gameObject, "3007", w.OnBtnResume);
        Btn("btnReplay", w.gameObject, "2006", w.OnBtnReplay);
        Btn("btnQuit", w.gameObject, "3009", w.OnBtnQuit);
        return w.gameObject;
    }

    static GameObject WinGuide()
    {
        UIGuide w = Win<UIGuide>("guide");
        Txt("guideText", w.gameObject, "3021");
        Btn("btnGuide", w.gameObject, "3022", w.Hide);
        return w.gameObject;
    }

    static GameObject WinDialog()
    {
        UIDialog w = Win<UIDialog>("dialog");
        GameObject root = w.gameObject;
        // The hide button's own Image becomes hideImage.
        w.hideImage = Btn("btnHide", root, null, w.OnBtnHide).GetComponent<Image>();
        GameObject bg = Ui("background", root);
        w.background = (RectTransform)bg.transform;
        w.background.sizeDelta = new Vector2(600, 400);
        // The title, content and buttons sit under the 600 by 400 background, not under the root.
        w.textTitle = Txt("title", bg, "2001");
        w.textContent = Txt("content", bg);
        w.btnNegative = Btn("btnNegative", bg, null, w.OnBtnNegative).gameObject;
        w.btnNeutral = Btn("btnNeutral", bg, null, w.OnBtnNeutral).gameObject;
        w.btnPositive = Btn("btnPositive", bg, null, w.OnBtnPositive).gameObject;
        w.textNegative = Txt("label", w.btnNegative, "2008");
        w.textNeutral = Txt("label", w.btnNeutral, "2010");
        w.textPositive = Txt("label", w.btnPositive, "2009");
        // All three buttons start hidden, and each keeps a localized label child held in the
        // matching text field.
        w.btnNegative.SetActive(false);
        w.btnNeutral.SetActive(false);
        w.btnPositive.SetActive(false);
        return root;
    }

    static GameObject WinTip()
    {
        UITip w = Win<UITip>("tip");
        GameObject obj = Ui("obj", w.gameObject);
        w.obj = obj.transform;
        w.image = G<Image>("image", obj);
        ((RectTransform)w.image.transform).sizeDelta = new Vector2(100, 60);
        w.text = G<Text>("tipText", obj);
        return w.gameObject;
    }

    static GameObject WinDebug()
    {
        UIDebug w = Win<UIDebug>("debug");
        GameObject scroll = Ui("scroll", w.gameObject);
        w.scrollRect = scroll.AddComponent<ScrollRect>();
        w.scrollRect.horizontal = false;
        GameObject view = Ui("viewport", scroll);
        w.scrollRect.viewport = (RectTransform)view.transform;
        w.scrollRect.viewport.sizeDelta = new Vector2(700, 400);
        GameObject content = Ui("content", view);
        // The scroll content and the window's container are the same RectTransform, 700 wide and
        // starting at 0 height.
        w.container = w.scrollRect.content = (RectTransform)content.transform;
        w.container.sizeDelta = new Vector2(700, 0);
        w.textLog = G<Text>("log", content);
        w.textFlags = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            w.textFlags[i] = G<Text>("flag" + i, w.gameObject);
            // Both flag texts start hidden.
            w.textFlags[i].gameObject.SetActive(false);
        }
        return w.gameObject;
    }

    static GameObject List(string name)
    {
        GameObject root = Ui(name, null);
        ListCtrl list = Ui("list", root).AddComponent<ListCtrl>();
        list.direction = ListCtrl.ListDirection.Vertical;
        list.gameObject.AddComponent<VerticalLayoutGroup>();
        // The item is created with no parent, so it is a separate root object and serves as the
        // list's only item prefab.
        GameObject item = Ui("item", null);
        ((RectTransform)item.transform).sizeDelta = new Vector2(400, 80);
        item.AddComponent<UIListItem>();
        list.itemPrefabs = new[] { item };
        Txt("title", root);
        return root;
    }

    static GameObject ListPopup()
    {
        GameObject root = List("list_popup");
        // This hide button has no listener attached.
        Btn("btnHide", root, "2010");
        return root;
    }

    static GameObject WinDiscovery()
    {
        UIUnetDiscovery w = Win<UIUnetDiscovery>("unet_discovery");
        GameObject root = w.gameObject;
        w.waitOnShow = false;
        w.myNetworkDiscovery = Go("discovery", root).AddComponent<MyNetworkDiscovery>();
        w.textServer = Txt("server", root);
        w.textServerIp = Txt("serverIp", root);
        // The server and client button labels are stored in fields, unlike the label of the
        // connect button.
        w.textServerBtn = Txt("label", Btn("btnServer", root, null, w.OnBtnServer).gameObject, "1005");
        w.textClient = Txt("client", root);
        w.textClientMsg = Txt("clientMsg", root);
        w.textClientBtn = Txt("label", Btn("btnClient", root, null, w.OnBtnClient).gameObject, "1007");
        w.dropdownConnect = Ui("dropdown", root).AddComponent<Dropdown>();
        w.editAddress = Ui("address", root).AddComponent<InputField>();
        Btn("btnConnect", root, "1008", w.Connect);
        return root;
    }

    static GameObject WinUnetGame()
    {
        UIUnetGame w = Win<UIUnetGame>("unet_game");
        GameObject root = w.gameObject;
        w.serverAddress = "127.0.0.1";
        w.offlineScene = "main";
        // Both network managers live on child objects of the window.
        w.networkMgr = Go("MyNetworkManager", root).AddComponent<MyNetworkManager>();
        w.migrationMgr = Go("MyNetworkMigrationManager", root).AddComponent<MyNetworkMigrationManager>();
        Btn("btnHost", root, "1005", w.StartServer);
        Btn("btnJoin", root, "1009", w.StartClient);
        Btn("btnStop", root, "1021", w.Stop);
        Btn("btnQuitGame", root, "1026", w.QuitGame);
        return root;
    }

    // ---- levels (the piece waits 9.3 units below the root)
    static GameObject Level1()
    {
        GameObject root = Level<LevelBase>("level1").gameObject;
        // Four red cells step up one unit each on lanes 1, 0, 1 and 2, and the end point at 5.5
        // units comes after the last one.
        Cell("c0", root, 1, 1, C.R);
        Cell("c1", root, 0, 2, C.R);
        Cell("c2", root, 1, 3, C.R);
        Cell("c3", root, 2, 4, C.R);
        EndPoint(root, 0, 5.5f);
        return root;
    }

    static GameObject Level2()
    {
        LevelBase level = Level<LevelBase>("level2");
        level.speedRatio = 1.5f;
        GameObject root = level.gameObject;
        Cell("c0", root, 1, 1, C.R);
        // Children of these group objects sit at local y 0, so their height comes from the group's
        // y.
        CellTransform rot = Group("rotate", root, 3, CellTransform.TransformType.Rotate);
        rot.rotateSpeed = new Vector3(0, 0, 90);
        rot.triggerDistanceToPlayer = 4;
        Cell("r0", rot.gameObject, 0, 0, C.R);
        Cell("r1", rot.gameObject, 2, 0, C.R);
        CellTransform ex = Group("explode", root, 5, CellTransform.TransformType.Explode);
        ex.triggerDistanceToPlayer = 3;
        ex.triggerDelay = 1;
        ex.addSpeed = new Vector3(0, -1, 0);
        Cell("e0", ex.gameObject, 1, 0, C.B, 3);
        CellTransform fade = Group("fade", root, 7, CellTransform.TransformType.FadeOut);
        fade.triggerDelay = 2;
        Cell("f0", fade.gameObject, 1, 0, C.R);
        // Selector and sequence children carry their own heights, 9 and 11 to 12 units, because
        // those parent objects sit at the level root.
        ChildrenSelector sel = Go("selector", root).AddComponent<ChildrenSelector>();
        sel.selectMethod = ChildrenSelector.SelectMethod.Disorder;
        Cell("s0", sel.gameObject, 0, 9, C.G);
        Cell("s1", sel.gameObject, 2, 9, C.B);
        ChildrenSequence seq = Go("sequence", root).AddComponent<ChildrenSequence>();
        seq.method = ChildrenSequence.Method.Color;
        seq.selectMethod = ChildrenSelector.SelectMethod.Disorder;
        seq.processInterval = 1;
        Cell("q0", seq.gameObject, 0, 11, C.R);
        Cell("q1", seq.gameObject, 2, 11, C.R);
        Cell("q2", seq.gameObject, 0, 12, C.R);
        // The end point at 14 comes after the highest cells at 12.
        EndPoint(root, 0, 14);
        return root;
    }

    static GameObject Level3()
    {
        LevelBase level = Level<LevelBase>("level3");
        level.isBoss = true;
        GameObject root = level.gameObject;
        BossBody3 boss = root.AddComponent<BossBody3>();
        boss.bodies = new GameObject[2];
        // Gun k uses colors[k] for both its body and its shot: 0 is red, 1 is green and 2 is blue.
        C[] colors = { C.R, C.G, C.B };
        for (int i = 0; i < 2; i++)
        {
            GameObject b = Go(i.ToString(), root);
            b.transform.localPosition = new Vector3(0, -3, 0);
            BossBody body = b.AddComponent<BossBody>();
            body.rotateSpeed = 5;
            body.fireCd = 1;
            body.fireGuns = new[] { "0", "1;2" };
            body.guns = new CellGun[3];
            for (int k = 0; k < 3; k++)
            {
                GameCell c = Gun("gun" + i + k, b, -2, 0, colors[k], colors[k], -2.5f);
                c.gameObject.tag = "Boss";
                c.hp = 2;
                // Gun 0 sits 0.6 below the body's center, and guns 1 and 2 sit 2.4 to the left and
                // right.
                c.transform.localPosition = k == 0 ? new Vector3(0, -0.6f, 0) : new Vector3(k == 1 ? -2.4f : 2.4f, 0, 0);
                body.guns[k] = c.GetComponent<CellGun>();
            }
            // Both bodies start inactive, 3 units below the level root, and are reached through
            // boss.bodies.
            b.SetActive(false);
            boss.bodies[i] = b;
        }
        // Speed 0 keeps this end point at 3 units up instead of letting it fall.
        EndPoint(root, 0, 3, 0);
        return root;
    }

    static GameObject Level100()
    {
        ModeInfinite m = Level<ModeInfinite>("level100");
        m.chapters = new[] { "1;2", "1;2;3" };
        return m.gameObject;
    }

    // ---- cells, effects, sounds
    static GameObject Cell0()
    {
        GameCell c = Cell("0", null, 0, 0, C.None);
        // Cell0 is a lane-0 cell of color None with zero speed, built with no parent.
        c.initSpeed = Vector2.zero;
        return c.gameObject;
    }

    static GameObject Effect(string name, float life)
    {
        GameObject go = Go(name, null);
        go.AddComponent<ParticleSystem>();
        // Effects are empty particle objects whose DestroySelf life is set per effect: 1 for
        // ball_explode and 0.5 for magicBtn.
        go.AddComponent<DestroySelf>().life = life;
        return go;
    }

    static GameObject CellWin()
    {
        GameObject go = Go("win", null);
        // The win object has only a DestroySelf with life 2.
        go.AddComponent<DestroySelf>().life = 2;
        return go;
    }

    static GameObject SoundSource()
    {
        GameObject go = Go("AudioSource", null);
        // This is a bare audio source; clips are registered separately as sound assets.
        go.AddComponent<AudioSource>();
        return go;
    }
}
