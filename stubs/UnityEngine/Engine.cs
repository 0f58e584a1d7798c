// The engine's host side (not a Unity API): set up the world, register assets and scenes, feed input, run frames.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static double fixedTime;

        // A fresh world: every live object destroyed (OnDisable/OnDestroy run), all state and registrations cleared.
        public static void Reset()
        {
            foreach (GameObject go in objs.ToArray()) if (go.tr.p is null) Kill(go);
            objs.Clear();
            doomed.Clear();
            invokes.Clear();
            cos.Clear();
            ops.Clear();
            contacts.Clear();
            assets.Clear();
            built.Clear();
            scenes.Clear();
            layers.Clear();
            pendingScene = null;
            Time.t = Time.ut = fixedTime = 0;
            Time.dt = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            PlayerPrefs.DeleteAll();
            DG.Tweening.DOTween.Reset();
            UI.Graphic.ResetFades();
        }

        public static void SetPaths(string streamingAssets, string persistentData)
        {
            Application.streamingAssetsPath = streamingAssets;
            Application.persistentDataPath = persistentData;
            Application.temporaryCachePath = persistentData + "/cache";
            Directory.CreateDirectory(Application.temporaryCachePath);
            PlayerPrefs.Load();
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetPlatform(RuntimePlatform p) { Application.platform = p; }
        public static void RegisterAsset(string path, Func<Object> build) { assets[path] = build; }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterLayer(string name, int layer) { layers[name] = layer; }

        // Unlike SceneManager.LoadScene (next frame), the host's load is done at once, as the first scene is loaded before the game starts.
        public static void LoadScene(string name) { LoadNow(name); }

        public static void RunInitializeMethods(Assembly asm)
        {
            foreach (Type t in asm.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // One frame of 1/60 s.
        public static void Step()
        {
            const float frame = 1f / 60;
            // what the host's input destroyed between frames goes first, as if it came in the last frame's Update
            Destroys();
            Time.frameCount++;
            Time.unscaledDeltaTime = frame;
            Time.dt = frame * Time.timeScale;
            Time.t += Time.dt;
            Time.ut += frame;
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadNow(s);
            }
            foreach (AsyncOperation op in ops.ToArray()) if (op.Tick()) ops.Remove(op);
            Starts();
            for (fixedTime += Time.dt; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                Time.inFixed = true;
                Each("FixedUpdate");
                Physics2DStep();
                Time.inFixed = false;
            }
            Each("Update");
            Invokes();
            Coroutines(false);
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            UI.Graphic.TickFades(Time.deltaTime, Time.unscaledDeltaTime);
            Each("LateUpdate");
            Coroutines(true);
            Destroys();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (double t = 0; t < seconds - 1e-6; t += 1.0 / 60) Step();
        }

        public static void SetButton(string name, bool down) { Input.Set(name, down); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetKey(KeyCode key, bool down) { Input.Set(key, down); }

        // button -1 only moves the pointer
        public static void SetMouse(Vector3 position, int button, bool down)
        {
            Input.mousePosition = position;
            if (button >= 0) Input.Set(button, down);
        }

        public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }

        // The app leaving (true) or coming back to (false) the foreground: OnApplicationPause to every active behaviour.
        public static void SetApplicationPause(bool pause) { Each("OnApplicationPause", new object[] { pause }); }
    }
}
