/*
 * Base class for windows managed by App.UI. Show, hide and the showing query delegate to App.UI,
 * while OnShow, OnHide and the navigation methods are virtual hooks for subclasses. Init copies
 * the window name from the GameObject. Remove unregisters the window when an App instance exists
 * and then calls OnRemove. ShowUI parses a semicolon-separated command to open another window.
 */
using System;
using UnityEngine;


public class UIWindow : BaseScript
{
	/// <summary>
	/// When set, hiding also destroys the GameObject after App.UI.Hide has run.
	/// </summary>
	public bool closeWhenHide = false;
	public string windowParam = string.Empty;
	public string Name { get; set; }
	public string Param
	{
		get { return windowParam; }
		set { windowParam = value; }
	}

	#region "API"
	public void MoveToFront()
	{
		transform.SetAsLastSibling();
	}

	public void Show()
	{
		App.UI.Show(this, string.Empty);
	}

	/// <summary>
	/// Plays the click sound first; JustHide does the same hiding without the sound.
	/// </summary>
	public void Hide()
	{
		App.Sound.Click();
		JustHide();
	}

	public void JustHide()   // do not want click sound
	{
		App.UI.Hide(this);
		if (closeWhenHide)
		{
			Close();
		}
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	public bool IsShowing()
	{
		return App.UI.IsShowing(this);
	}

	/// <summary>
	/// The command format is name;hideParent;async;rest. For example, "Shop;0;1;a;b" splits into
	/// Shop, 0, 1, a, b and startIndex becomes 5+2+2 = 9. That passes "a;b" on, leaves this window
	/// visible and uses ShowAsync.
	/// </summary>
	public void ShowUI(string param)
	{
		string[] subParams = param.Split(new char[] { ';' });
		string ui = subParams[0];
		// 1:hideParent, 0:none
		bool hideParent = true;
		// A missing second field, or any value other than "0", hides this window, so a bare "Shop"
		// hides it.
		if (subParams.Length > 1 && subParams[1] == "0") { hideParent = false; }
		if (hideParent) { Hide(); }
		// 1:ShowAsync, 0:Show
		bool showAsync = false;
		if (subParams.Length > 2 && subParams[2] == "1") { showAsync = true; }
		// 4th ~ Nth parameters are passed to next window
		string nextParam = string.Empty;
		if (subParams.Length > 3)
		{
			// find the beginning of 4th parameter, then push remaining string as a next parameter
			int startIndex = 0;
			// Taking a substring keeps the rest of the text, semicolons included, without
			// re-joining the split parts.
			for (int i = 0; i < 3; ++i) { startIndex += subParams[i].Length + 1; } // 1 is fo put ';'  
			nextParam = param.Substring(startIndex);
		}

		if (showAsync) { App.UI.ShowAsync(ui, nextParam); }
		else { App.UI.Show(ui, nextParam);}
	}

	#endregion

	#region "Events"
	public virtual void OnShow() { }
	public virtual void OnHide() { }
	public virtual void OnRemove() { }
	public virtual void OnNavBack() { }
	public virtual void OnNavForward() { }
	public virtual void OnNavCancel() { }
	public virtual void OnNavOK() { }
	#endregion

	#region "Internal Function"
	protected override void Init()
	{
		base.Init();
		Name = gameObject.name;
	}

	protected override void Remove()
	{
		base.Remove();
		// App.UI is only touched when an App instance exists; OnRemove runs in either case.
		if (App.Instance)
		{
			App.UI.RemoveWindow(this);
		}

		OnRemove();
	}
	#endregion
}
