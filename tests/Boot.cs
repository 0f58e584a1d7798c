/*
 * Drives the game from tests as a player would. Start wipes the engine, the timers and the temp
 * save folder, then points the engine at the build's StreamingAssets and a 720 by 1280 Android
 * screen. It registers prefabs and loads the main scene and, unless told not to, runs the
 * initialize methods and some frames; Restart repeats this on the kept save folder. Find, Click
 * and Pointer act on scene objects by name, and Showing asks the UI for a window. The assembly
 * attribute turns off parallel runs because the tests share the static engine, the timers and one
 * save folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does: a fresh engine and save folder, the assets, the first
/// scene, Main.Launch, then frames.
/// </summary>
public static class Boot
{
    /// <summary>
    /// Save folder of the current run; Restart reuses it, so records written before the restart are
    /// read back.
    /// </summary>
    public static string Save;

    public static void Start(bool launch = true, float seconds = 0.5f)
    {
        Engine.Reset();
        Common.ClearTimers();
        Save = Path.Combine(Path.GetTempPath(), "game-tests");
        // Deleted first so that no save from an earlier test leaks into this one.
        if (Directory.Exists(Save)) Directory.Delete(Save, true);
        Engine.SetPaths(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), Save);
        Engine.SetScreen(720, 1280);
        Engine.SetPlatform(RuntimePlatform.Android);
        Prefabs.Register();
        Engine.LoadScene("main");
        // With launch false the caller can subscribe to events or change paths before the
        // initialize methods run, as the app test and the encoded-config test do.
        if (launch)
        {
            Engine.RunInitializeMethods(typeof(App).Assembly);
            Engine.Run(seconds);
        }
    }

    // Restarts the app on the same save folder, as a new run of the program.
    public static void Restart()
    {
        // Kept in a local before Engine.Reset; unlike Start, this does not delete the folder or
        // clear timers.
        string save = Save;
        Engine.Reset();
        Engine.SetPaths(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), save);
        Prefabs.Register();
        Engine.LoadScene("main");
        Engine.RunInitializeMethods(typeof(App).Assembly);
        Engine.Run(0.5f);
    }

    public static GameObject Find(string name)
    {
        // Gives the first object in the scene with that name, or null; the search goes through
        // FindObjectsOfType, which in Unity returns only active objects.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    public static void Click(string name)
    {
        var go = Find(name);
        Assert.True(go != null, "no active " + name);
        // Selects the button as a real press would before its onClick listeners run; the Step
        // afterwards lets one frame's updates react.
        EventSystem.current.SetSelectedGameObject(go);
        go.GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }

    public static void Pointer<T>(string name, ExecuteEvents.EventFunction<T> f, float x = 0, float y = 0) where T : IEventSystemHandler
    {
        // Sends one pointer event at screen position x, y straight to the named object's handlers;
        // no frame runs, and an unknown name passes Find's null.
        ExecuteEvents.Execute(Find(name), new PointerEventData(EventSystem.current) { position = new Vector2(x, y) }, f);
    }

    public static bool Showing(string window)
    {
        // False when the window does not exist as well as when it is hidden.
        var w = App.UI.GetWindow(window, false);
        return w != null && w.IsShowing();
    }
}
