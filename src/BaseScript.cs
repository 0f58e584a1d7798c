/*
 * Base MonoBehaviour that routes Unity messages to overridable hooks: Awake to Init, Start to
 * Active, OnDestroy to Remove, OnEnable/OnDisable to Enable, Update to UpdateLogic and FixedUpdate
 * to FixedUpdateLogic. It also offers static and instance logging that writes both to the Unity
 * console and to UIDebug. JSON serialization goes through Serialize(JSONClass) and
 * Deserialize(JSONClass), which subclasses fill in.
 */
using System;
using UnityEngine;

public class BaseScript : MonoBehaviour, ISerialize
{
    protected bool __inited = false;
    protected bool __active = false;

    public string serializeType = "base";

    public static void SLog(object s)
    {
        Debug.Log(s);
        UIDebug.Log(Convert.ToString(s));
    }

    public static void SLog(string s)
    {
        SLog((object)s);
    }

    public static void SLogWarn(object s)
    {
        Debug.LogWarning(s);
        // Warnings and errors use the same UIDebug call with a colour name; plain logs pass none.
        UIDebug.Log(Convert.ToString(s), colorWarn);
    }

    public static void SLogWarn(string s)
    {
        SLogWarn((object)s);
    }

    public static void SLogError(object s)
    {
        Debug.LogError(s);
        UIDebug.Log(Convert.ToString(s), colorError);
    }

    public static void SLogError(string s)
    {
        SLogError((object)s);
    }

    static private string colorWarn = "yellow";
    static private string colorError = "red";

    public static void SLog(string format, params object[] args)
    {
        // An empty or null format becomes one placeholder per argument, so SLog("", a, b) prints
        // "a b".
        if (format == null || format.Length == 0)
        {
            format = GetFormat(args.Length);
        }

        // Without arguments the text is logged as-is, so literal braces in a plain message are not
        // parsed by string.Format.
        if (args != null && args.Length > 0)
        {
            format = string.Format(format, args);
        }
        SLog(format);
    }

    public static void SLogWarn(string format, params object[] args)
    {
        if (format == null || format.Length == 0)
        {
            format = GetFormat(args.Length);
        }

        if (args != null && args.Length > 0)
        {
            format = string.Format(format, args);
        }
        SLogWarn(format);
    }

    public static void SLogError(string format, params object[] args)
    {
        if (format == null || format.Length == 0)
        {
            format = GetFormat(args.Length);
        }

        if (args != null && args.Length > 0)
        {
            format = string.Format(format, args);
        }
        SLogError(format);
    }

    /// <summary>
    /// Builds space-separated placeholders: n = 3 gives "{0} {1} {2}" and n = 0 gives an empty
    /// string.
    /// </summary>
    private static string GetFormat(int n)
    {
        string s = string.Empty;
        for (int i = 0; i < n; ++i)
        {
            if (s.Length == 0)
                s = "{0}";
            else
                s = s + " {" + i.ToString() + "}";
        }
        return s;
    }

    public void Log(System.Object s)
    {
        SLog(s);
    }

    public void Log(string s)
    {
        Log((object)s);
    }

    public void Log(string format, params object[] args)
    {
        SLog(format, args);
    }

    public void LogWarn(System.Object s)
    {
        SLogWarn(s);
    }

    public void LogWarn(string s)
    {
        LogWarn((object)s);
    }

    public void LogWarn(string format, params object[] args)
    {
        SLogWarn(format, args);
    }

    public void LogError(System.Object s)
    {
        SLogError(s);
    }

    public void LogError(string s)
    {
        LogError((object)s);
    }

    public void LogError(string format, params object[] args)
    {
        SLogError(format, args);
    }

    public bool __Inited
    {
        get { return __inited; }
    }

    public bool __Active
    {
        get { return __active; }
    }

    /// <summary>
    /// The base Init and Active only set the flags behind __Inited and __Active, so an override
    /// that skips the base call leaves them false.
    /// </summary>
    protected virtual void Init()
    {
        __inited = true;
    }

    protected virtual void Active()
    {
        __active = true;
    }

    protected virtual void Remove()
    {
    }

    protected virtual void Enable(bool en)
    {
    }

    protected virtual void UpdateLogic()
    {
    }

    protected virtual void FixedUpdateLogic()
    {
    }

    // MonoBehavior消息
    private void Awake()
    {
        Init();
    }

    private void Start()
    {
        Active();
    }

    private void OnDestroy()
    {
        Remove();
    }

    private void OnEnable()
    {
        Enable(true);
    }

    private void OnDisable()
    {
        Enable(false);
    }

    private void Update()
    {
        UpdateLogic();
    }

    private void FixedUpdate()
    {
        FixedUpdateLogic();
    }

    // ISerialize

    public virtual string Serialize()
    {
        // The subclass writes its fields into a fresh JSON object through Serialize(JSONClass),
        // and the text form is returned.
        JSONClass j = Common.NewJsonClass;
        Serialize(j);
        return j.ToString();
    }

    public virtual void Deserialize(string s = "")
    {
        // Empty text, or JSON whose root is not an object, is ignored, so the object keeps its
        // current state.
        if (s != null && s.Length > 0)
        {
            JSONClass j = Common.ParseJson(s) as JSONClass;
            if (j != null)
            {
                Deserialize(j);
            }
        }
    }

    public virtual void Serialize(JSONClass p)
    {
    }

    public virtual void Deserialize(JSONClass p)
    {
    }

    public virtual string SerializeType
    {
        get { return serializeType; }
        set { serializeType = value; }
    }
}
