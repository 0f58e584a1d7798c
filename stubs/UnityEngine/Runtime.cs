// Stand-in for the Unity engine's runtime statics: Time, Input, Screen, Application, PlayerPrefs, LayerMask, Resources, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        internal static double t, ut;
        internal static float dt;
        internal static bool inFixed;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get { return (float)t; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    // Buttons (by name), keys and mouse buttons share one held set; down/up edges last one frame.
    public static class Input
    {
        static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }

        internal static void Set(object key, bool isDown)
        {
            if (isDown == held.Contains(key)) return;
            if (isDown) { held.Add(key); down.Add(key); }
            else { held.Remove(key); up.Add(key); }
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
        }

        internal static void Clear()
        {
            held.Clear();
            axes.Clear();
            EndFrame();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        /// <summary>
        /// An axis that was never set reads 0 in this stub, whereas Unity throws an
        /// ArgumentException for an axis not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        /// <summary>
        /// Any button name is accepted here and reads false until it is set, whereas Unity throws
        /// an ArgumentException for a button not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size starts at a fixed 720 by 1280 and changes only through the internal setters,
        /// not from a real display as in Unity.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string streamingAssetsPath { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";
        public static string temporaryCachePath { get; internal set; } = "";
        /// <summary>
        /// This is always English here, whatever the machine's language, unlike Unity, which
        /// reports the system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string bundleIdentifier { get { return "com.example.game"; } }
        /// <summary>
        /// This only prints the URL to the console; Unity hands the URL to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// This does nothing in the stub, whereas a built Unity player quits.
        /// </summary>
        public static void Quit() { }
    }

    // Kept in memory; Save writes persistentDataPath/PlayerPrefs.json, Engine.SetPaths loads it.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        public static int GetInt(string key, int defaultValue = 0) { return data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { data[key] = value; }
        public static void SetString(string key, string value) { data[key] = value; }
        public static void DeleteAll() { data.Clear(); }

        public static void Save()
        {
            if (Application.persistentDataPath.Length == 0) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
        }

        internal static void Load()
        {
            data.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                data[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
        }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return Engine.layers.TryGetValue(layerName, out int l) ? l : Array.IndexOf(builtIn, layerName);
        }
    }

    // Assets come from Engine.RegisterAsset, built on first load; what the build makes stays an asset.
    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Engine.built.TryGetValue(path, out Object o) && o) return o;
            if (!Engine.assets.TryGetValue(path, out Func<Object> build)) return null;
            Engine.Quiet(() => o = build(), true);
            return Engine.built[path] = o;
        }

        public static ResourceRequest LoadAsync(string path) { return Engine.Queue(new ResourceRequest { path = path }); }

        // As the engine, refuses what is not a single asset.
        public static void UnloadAsset(Object assetToUnload)
        {
            if (!assetToUnload || assetToUnload is GameObject || assetToUnload is Component || assetToUnload is AssetBundle)
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
            else Drop(kv => ReferenceEquals(kv.Value, assetToUnload));
        }

        // The loaded prefabs are freed: the next Load builds them anew.
        public static AsyncOperation UnloadUnusedAssets()
        {
            Drop(kv => kv.Value is GameObject);
            return new AsyncOperation { isDone = true, progress = 1 };
        }

        internal static void Drop(Func<KeyValuePair<string, Object>, bool> which)
        {
            foreach (string k in Engine.built.Where(which).Select(kv => kv.Key).ToList())
                Engine.built.Remove(k);
        }
    }

    // A scene load: progress 0.9 on the next frame, held there while allowSceneActivation is false, then the switch.
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;

        internal virtual bool Tick()
        {
            if (progress < 0.9f) { progress = 0.9f; return false; }
            if (!allowSceneActivation) return false;
            Engine.LoadNow(scene);
            progress = 1;
            return isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;
        public Object asset { get; private set; }

        internal override bool Tick()
        {
            asset = Resources.Load(path);
            progress = 1;
            return isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the start of the next frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.Queue(new AsyncOperation { scene = sceneName }); }
    }
}
