/*
 * Runs the application as one persistent object that owns a list of SystemBase components and
 * drives their startup and teardown. Launch instantiates the App prefab. Its Awake (Init)
 * registers every SystemBase component on the same GameObject and caches the well-known ones for
 * the static accessors. Its Start (Active) then prepares each system in turn before marking the
 * app started and opening the first scene. The other members are shared services: guarded scene
 * changes, DES encoding with encodeKey as both key and IV, and a delayed Record save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class App : BaseScript
{
    /// <summary>
    /// Assigned in Init, so it stays null until the App object's Awake has run; every static
    /// accessor except Started and WaitStart dereferences it without a check.
    /// </summary>
    private static App instance = null;

    public string companyName = "ExampleCompany";
    public string appleDeveloperTeamID = "YOUR_APPLE_TEAM_ID";

    public string cameraUsageDescription = "use camera";

    public string keyaliasPass = "YOUR_KEYALIAS_PASSWORD";
    public string keystorePass = "YOUR_KEYSTORE_PASSWORD";

    public string scriptingDefineSymbols = string.Empty;

    public string iosAppId = "YOUR_IOS_APP_ID";

    /// <summary>
    /// Only DecodeFile consults this flag; Encode and Decode always run DES with encodeKey as both
    /// key and IV.
    /// </summary>
    public bool encoded = false;
    public byte[] encodeKey = null;

    public Vector2 designSize = new Vector2(1280, 720);
    public ResolutionPolicy resolutionPolicy = ResolutionPolicy.ShowAll;

    public SystemLanguage[] supportedLanguages = new SystemLanguage[] {
        SystemLanguage.English,
    };

    /// <summary>
    /// A non-empty updateSceneName is opened from Init, before any system is prepared, and then
    /// suppresses the automatic start scene in _Start. testOpenScene disables both scene loads.
    /// </summary>
    public string updateSceneName = null;
    public string startSceneName = null;
    public bool testOpenScene = false;
    protected string curSceneName = null;
    /// <summary>
    /// Holds the name of a scene load in flight, so TryChangeScene can refuse a duplicate request.
    /// It is cleared once the load call returns.
    /// </summary>
    protected string changeSceneName = null;

    /// <summary>
    /// Registration order matters: _Start prepares systems in this order and Remove tears them down
    /// in reverse.
    /// </summary>
    protected List<SystemBase> systems = new List<SystemBase>();
    private bool started = false;

    /// <summary>
    /// Delay in seconds before a requested Record save runs; zero or less turns auto save off.
    /// </summary>
    public float recordAutoSaveTime = 0.1f;

    //-----------------------------------------------------------------------------------
    public static App Instance
    {
        get { return instance; }
    }

    public static bool Started
    {
        get { return instance ? instance.started : false; }
    }

    /// <summary>
    /// Returns the first registered system for which "is T" holds, so asking for a base type can
    /// return a subclass instance.
    /// </summary>
    public static T GetSystem<T>() where T : SystemBase
    {
        return Instance._GetSystem<T>();
    }

    //-----------------------------------------------------------------------------------
    // 系统
    public static PluginSystem Plugin
    {
        get { return Instance.pluginSystem; }
    }
    private PluginSystem pluginSystem = null;

    public static ConfigSystem Config
    {
        get { return Instance.configSystem; }
    }
    private ConfigSystem configSystem = null;

    public static UISystem UI
    {
        get { return Instance.uiSystem; }
    }
    private UISystem uiSystem = null;

    public static AssetSystem Asset
    {
        get { return Instance.assetSystem; }
    }
    private AssetSystem assetSystem = null;

    public static SoundSystem Sound
    {
        get { return Instance.soundSystem; }
    }
    private SoundSystem soundSystem = null;

    public static SDKSystem SDK
    {
        get { return Instance.sdkSystem; }
    }
    private SDKSystem sdkSystem = null;

    public static DataSystem Data
    {
        get { return Instance.dataSystem; }
    }
    private DataSystem dataSystem = null;

    //-----------------------------------------------------------------------------------
    public static void Launch()
    {
        SLog("app launch.");
        // Awake runs during Instantiate when the prefab is active, so instance is already set when
        // this returns. DontDestroyOnLoad keeps the systems alive across scene loads.
        GameObject appAsset = Resources.Load("App") as GameObject;
        GameObject go = GameObject.Instantiate(appAsset);
        go.name = "App";
        DontDestroyOnLoad(go);
    }

    /// <summary>
    /// Coroutine that yields one frame at a time until _Start has prepared every system and set
    /// started.
    /// </summary>
    public static IEnumerator WaitStart()
    {
        while (!instance || !instance.started) yield return null;
    }

    //-----------------------------------------------------------------------------------
    public static void ChangeScene(string name, bool loading = true)
    {
        // With loading on, the real target goes to LoadingScene.SetLoadingParam and the scene
        // named "loading" is opened instead.
        if (loading)
        {
            LoadingScene.SetLoadingParam(name);
            instance.TryChangeScene("loading");
        }
        else
        {
            instance.TryChangeScene(name);
        }
    }

    public static IEnumerator ChangeSceneAsync(string name, bool loading = true)
    {
        if (loading)
        {
            LoadingScene.SetLoadingParam(name);
            yield return instance.TryChangeSceneAsync("loading");
            // Unlike ChangeScene, this also waits until LoadingScene reports that its loading has
            // finished.
            yield return LoadingScene.WaitLoading();
        }
        else
        {
            yield return instance.TryChangeSceneAsync(name);
        }
    }

    public static byte[] Encode(string s)
    {
        return Instance._Encode(s);
    }

    public static string Decode(byte[] d)
    {
        return Instance._Decode(d);
    }

    public static string DecodeFile(byte[] d)
    {
        return Instance._DecodeFile(d);
    }

    public static void StartScene()
    {
        // Skipped when testOpenScene is set or startSceneName is empty.
        if (!Instance.testOpenScene && Instance.startSceneName.Length > 0)
        {
            ChangeScene(Instance.startSceneName, false);
        }
    }

    //-----------------------------------------------------------------------------------
    public T AddSystem<T>(string name = "") where T : SystemBase
    {
        T s = gameObject.AddComponent<T>();
        AddSystem(s, name);
        return s;
    }

    /// <summary>
    /// An empty name is replaced by the type's full name, so a system with no explicit name is
    /// found by GetSystem under that name. A system added after startup is prepared at once in a
    /// coroutine that nobody awaits. One added before startup is prepared by the _Start loop.
    /// </summary>
    public void AddSystem(SystemBase s, string name = "")
    {
        if (name.Length == 0)
        {
            name = s.GetType().ToString();
        }
        s.Name = name;

        systems.Add(s);
        if (started)
        {
            StartCoroutine(s.Prepare());
        }
    }

    public void RemoveSystem(SystemBase s)
    {
        // Unprepare runs only for a system that finished Prepare, so removing a system mid-startup
        // skips it.
        if (s.Prepared)
        {
            s.Unprepare();
        }
        systems.Remove(s);
        Destroy(s);
    }

    public SystemBase GetSystem(string name)
    {
        // Linear search by Name; if two systems share a name, the earlier registered one wins.
        int count = systems.Count;
        for (int i = 0; i < count; ++i)
        {
            SystemBase s = systems[i];
            if (s.Name == name)
            {
                return s;
            }
        }
        return null;
    }

    //-----------------------------------------------------------------------------------
    public static void RecordAutoSave()
    {
        // Debounces saves: while a RecordSave is pending, further calls do nothing. With 0.1,
        // calls at 0 s and 0.05 s produce a single Record.Save at 0.1 s.
        if (instance && instance.recordAutoSaveTime > 0 && !instance.IsInvoking("RecordSave"))
        {
            instance.Invoke("RecordSave", instance.recordAutoSaveTime);
        }
    }
    //-----------------------------------------------------------------------------------
    public byte[] _Encode(string s)
    {
        byte[] d = System.Text.Encoding.UTF8.GetBytes(s);
        return Crypto.DESEncrypt(d, encodeKey, encodeKey);
    }

    public string _Decode(byte[] bytes)
    {
        bytes = Crypto.DESDecrypt(bytes, encodeKey, encodeKey);
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    public string _DecodeFile(byte[] d)
    {
        // With encoded false the bytes are only UTF-8 decoded, so the same call reads plain and
        // encrypted files depending on the flag.
        byte[] data = encoded ? Crypto.DESDecrypt(d, encodeKey, encodeKey) : d;
        return System.Text.Encoding.UTF8.GetString(data);
    }

    //-----------------------------------------------------------------------------------
    private void RecordSave()
    {
        Record.Save();
    }

    //-----------------------------------------------------------------------------------
    protected void TryChangeScene(string name)
    {
        // A request matching either the pending or the current scene is dropped with a warning
        // instead of reloading.
        if (name != changeSceneName && name != curSceneName)
        {
            changeSceneName = name;
            _ChangeScene(name);
        }
        else
        {
            LogWarn(string.Format("the scene [{0}] has been changed before.", name));
        }
    }

    protected IEnumerator TryChangeSceneAsync(string name)
    {
        if (name != changeSceneName && name != curSceneName)
        {
            changeSceneName = name;
            yield return _ChangeSceneAsync(name);
        }
        else
        {
            LogWarn(string.Format("the scene [{0}] has been changed before.", name));
        }
    }

    protected virtual void _ChangeScene(string name)
    {
        // SceneManager.LoadScene completes on the next frame, so the pending name is cleared
        // before the new scene is actually active.
        SceneManager.LoadScene(name);
        changeSceneName = null;
    }

    protected virtual IEnumerator _ChangeSceneAsync(string name)
    {
        yield return SceneManager.LoadSceneAsync(name);
        // Cleared only after the async operation completes, so repeat requests for this name are
        // rejected during the whole load.
        changeSceneName = null;
    }

    protected override void Init()
    {
        // instance must be set before the systems are registered, because static accessors used
        // during setup go through it.
        instance = this;
        Common.Init();

        // 查找组件生成的对象，框架组件类型为[System]。
        SystemBase[] ss = GetComponents<SystemBase>();
        for (int i = 0; i < ss.Length; ++i)
        {
            AddSystem(ss[i], string.Empty);
        }

        // Each cached field stays null when no component of that type exists, and the matching
        // static property then returns null.
        pluginSystem = _GetSystem<PluginSystem>();
        configSystem = _GetSystem<ConfigSystem>();
        uiSystem = _GetSystem<UISystem>();
        assetSystem = _GetSystem<AssetSystem>();
        soundSystem = _GetSystem<SoundSystem>();
        sdkSystem = _GetSystem<SDKSystem>();
        dataSystem = _GetSystem<DataSystem>();

        if (!testOpenScene && updateSceneName.Length > 0)
        {
            ChangeScene(updateSceneName, false);
        }

        Log("app init.");
        Common.EmitEvent("app_init", null);
    }

    protected override void Active()
    {
        // Starting preparation from Start lets every Awake, including that of each system
        // component, finish first.
        StartCoroutine(_Start());
    }
    protected override void Remove()
    {
        // Iterates backwards because RemoveSystem shrinks the list. This also tears systems down
        // in reverse registration order.
        for (int i = systems.Count - 1; i >= 0; --i)
        {
            RemoveSystem(systems[i]);
        }

        Log("app remove.");
        Common.EmitEvent("app_remove", null);
    }

    //-----------------------------------------------------------------------------------
    private T _GetSystem<T>() where T : SystemBase
    {
        int count = systems.Count;
        for (int i = 0; i < count; ++i)
        {
            SystemBase s = systems[i];
            if (s is T)
            {
                return (T)s;
            }
        }
        return null;
    }

    //-----------------------------------------------------------------------------------
    private IEnumerator _Start()
    {
        // Count is re-read on each pass, so a system added while an earlier one prepares is
        // appended and prepared by this same loop. Each Prepare is awaited before the next one
        // starts.
        for (int i = 0; i < systems.Count; ++i)
        {
            SystemBase s = systems[i];
            yield return s.Prepare();
            Log(s.GetType().ToString() + " prepare ok.");
        }
        started = true;

        // When Init already opened an update scene, the start scene is not opened here.
        if (!testOpenScene && updateSceneName.Length == 0)
        {
            StartScene();
        }

        Log("app start.");
        Common.EmitEvent("app_start", null);
    }

    //-----------------------------------------------------------------------------------
    private void Update()
    {
        // App defines its own Update, which drives Common.Update once per frame.
        Common.Update();
    }

    //-----------------------------------------------------------------------------------
    private void OnPluginMessage(string str)
    {
        // Forwards a string message to the plugin system; Plugin is null if no PluginSystem
        // component was registered.
        Plugin.OnMessage(str);
    }
}
