// The host: sets up the engine stand-in, loads the first scene, launches the game and runs commands from stdin.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text commands. Main prepares the engine and then reads one command per
/// line, Run carries each command out, and Find and Look inspect the live scene objects.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        // The save folder is the first argument when one is given, otherwise a "save" folder under
        // the working directory. CreateDirectory does nothing if the folder already exists.
        string save = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save");
        Directory.CreateDirectory(save);
        Engine.Reset();
        Engine.SetPaths(AppContext.BaseDirectory + "StreamingAssets", save);
        Engine.SetScreen(720, 1280);
        Engine.SetPlatform(RuntimePlatform.Android);
        // Registration has to come before LoadScene, because the scene "main" and the assets it
        // uses are only known through Prefabs.Register.
        Prefabs.Register();
        Engine.LoadScene("main");
        Engine.RunInitializeMethods(typeof(App).Assembly);
        for (int i = 0; i < 30; i++) Engine.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Tokens are split on spaces with empty ones dropped, so "click  btnLevel" gives two
            // tokens. A blank line is skipped with no echo and no frame step.
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            if (a[0] == "quit") break;
            // A failing command prints its message and the loop goes on. Examples are "key" with
            // no third token or a name that Find cannot match. One frame is stepped after every
            // command, whether it failed or not.
            try { Run(a); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Engine.Step();
        }
    }

    /// <summary>
    /// a[1] is the target or value and is empty when missing; any further tokens are read by index
    /// inside each command.
    /// </summary>
    static void Run(string[] a)
    {
        string arg = a.Length > 1 ? a[1] : "";
        switch (a[0])
        {
            case "wait": Engine.Run(F(arg)); break;
            case "click":
                GameObject go = Find(arg, true);
                // The selection is set before onClick is invoked, so handlers that read the
                // current selection see this button. The click goes straight to onClick and sends
                // no pointer events.
                if (EventSystem.current) EventSystem.current.SetSelectedGameObject(go);
                go.GetComponent<Button>().onClick.Invoke();
                break;
            case "down": case "up": case "enter": case "exit":
                var d = new PointerEventData(EventSystem.current);
                // The pointer position is set only when both coordinates are given; for example
                // "down slide 100 200" puts it at (100, 200).
                if (a.Length > 3) d.position = new Vector2(F(a[2]), F(a[3]));
                GameObject t = Find(arg, false);
                if (a[0] == "down") ExecuteEvents.Execute(t, d, ExecuteEvents.pointerDownHandler);
                else if (a[0] == "up") ExecuteEvents.Execute(t, d, ExecuteEvents.pointerUpHandler);
                else if (a[0] == "enter") ExecuteEvents.Execute(t, d, ExecuteEvents.pointerEnterHandler);
                else ExecuteEvents.Execute(t, d, ExecuteEvents.pointerExitHandler);
                break;
            // Any third token other than "down" releases the button.
            case "key": Engine.SetButton(arg, a[2] == "down"); break;
            case "axis": Engine.SetAxis(arg, F(a[2])); break;
            case "show": App.UI.Show(arg, a.Length > 2 ? a[2] : ""); break;
            // Tokens after the message name are joined back with spaces into one string argument,
            // so "send game Foo a b" calls Foo("a b"). With no extra tokens the argument is null.
            case "send": Find(arg, false).SendMessage(a[2], a.Length > 3 ? string.Join(" ", a, 3, a.Length - 3) : null); break;
            case "scene": App.ChangeScene(arg); break;
            case "pause": Engine.SetApplicationPause(arg == "on"); break;
            case "look": Look(); break;
            default: Console.WriteLine("unknown command"); break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any system locale. An empty or
    /// non-numeric string throws.
    /// </summary>
    static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    // the first active object of that name (with a Button when asked)
    static GameObject Find(string name, bool button)
    {
        // Scans every Transform and returns the first active match in the order FindObjectsOfType
        // gives. With duplicate names, which object wins depends on that order.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.name == name && t.gameObject.activeInHierarchy && (!button || t.GetComponent<Button>())) return t.gameObject;
        throw new Exception("no active object " + name);
    }

    /// <summary>
    /// Prints each window's non-empty texts, with line breaks turned into spaces. Then prints one
    /// line per cell with its lane, its y passed through Utility2d.U2P and rounded to a whole
    /// number, its color and its size.
    /// </summary>
    static void Look()
    {
        foreach (UIWindow w in UnityEngine.Object.FindObjectsOfType<UIWindow>())
        {
            var sb = new StringBuilder("window " + w.name + ":");
            foreach (Text t in w.GetComponentsInChildren<Text>())
                if (!string.IsNullOrEmpty(t.text)) sb.Append(" [" + t.text.Replace("\n", " ") + "]");
            Console.WriteLine(sb);
        }
        foreach (GameCell c in UnityEngine.Object.FindObjectsOfType<GameCell>())
            Console.WriteLine("cell {0}: lane {1} y {2:0} {3} size {4}", c.name, c.road, Utility2d.U2P(c.transform.position.y), c.colorType, c.size);
    }
}
