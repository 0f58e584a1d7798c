/*
 * Keeps a growing static rich-text log and shows it in a debug window opened on the top UI
 * container. The last window to initialize becomes active and receives updates, and Log works even
 * with no window, since OnShow loads the whole history.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDebug : UIWindow
{
	public static UIDebug active;
	public static string logString = string.Empty;

	public Text textLog;
	public RectTransform container;
	public ScrollRect scrollRect;
	public Text[] textFlags;

	public static string Flag0
	{
		set { 
			SetFlag(value);
		}
	}

	public static string Flag1
	{
		set { 
			SetFlag(value, 1);
		}
	}

	/// <summary>
	/// Wraps a line as "&lt;time&gt;text\n" and, with a color, as
	/// "&lt;color=red&gt;&lt;time&gt;text\n&lt;/color&gt;".
	/// </summary>
	public static string FormatLog(string s, string color = "")
	{
		// 	<color=green>green text</color>
		
		s = string.Format("<{0}>{1}\n", DateTime.Now.ToString("T"), s);
		if (color.Length > 0)
		{
			s = string.Format("<color={0}>{1}</color>", color, s);
		}
		
		return s;
	}

	public static void Log(string s, string color = "")
	{
		logString += FormatLog(s, color);
        
		if (active && active.gameObject.activeSelf)
		{
			active.UpdateLog();
		}
	}

	public static void ShowDebug(bool b)
	{
		if (b)
		{
			UIContainer uc = App.UI.GetContainer((int)UIShowLevel.Top);
			App.UI.Show("debug", uc.gameObject, string.Empty);
		} else {
			App.UI.Hide("debug");
		}
	}

	public static void ToggleLog()
	{
		if (active)
		{
			active.scrollRect.gameObject.SetActive(!active.scrollRect.gameObject.activeSelf);
		}
		else
		{
			ShowDebug(true);
			active.scrollRect.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the window if needed; indexes 0 and 1 are the ones used by Flag0 and Flag1.
	/// </summary>
	public static void SetFlag(string flag, int index = 0)
	{
		if (!active)
		{
			ShowDebug(true);
		}

		if (active)
		{
			Text f = active.textFlags[index];
			f.gameObject.SetActive(true);
			f.text = flag;
		}
	}

	/// <summary>
	/// Runs only when the text changed; the container takes the text's preferred height so the
	/// scroll area covers all lines.
	/// </summary>
	void UpdateLog()
	{
		if (textLog.text != logString)
		{
			textLog.text = logString;
			container.sizeDelta = new Vector2(container.sizeDelta.x, textLog.preferredHeight);
			
			scrollRect.MoveToMax();
		}
	}

    protected override void Init()
    {
        base.Init();
        active = this;
    }

	public override void OnShow()
	{
        UpdateLog();
    }
}
