// Window manager: loads window prefabs from "res://ui/NAME", keeps them by name, shows and hides them.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public enum UIShowLevel { Default, Framework, Top }

public class UIContainer : MonoBehaviour
{
	public UIShowLevel level;
}

public class UISystem : SystemBase
{
	public UIContainer[] containers;
	[HideInInspector]
	public Object asyncObject;

	List<UIWindow> windows = new List<UIWindow>();

	public static GameObject CurrentSelectedGameObject
	{
		get { return EventSystem.current ? EventSystem.current.currentSelectedGameObject : null; }
	}

	/// <summary>
	/// Returns the first container whose level equals the number, or null. Default uses this result
	/// without a check, so creating a window needs a container of level Default.
	/// </summary>
	public UIContainer GetContainer(int level)
	{
		for (int i = 0; i < containers.Length; ++i)
		{
			if ((int)containers[i].level == level) return containers[i];
		}
		return null;
	}

	public UIWindow Show(string name, string param = "")
	{
		UIWindow w = Find(name);
		if (!w) w = Create(Load(name), Default, name);
		if (w) Show(w, param);
		return w;
	}

	/// <summary>
	/// windowName lets one prefab live under several keys: Show("dlg", p, "dlg2") finds or builds
	/// "dlg2" from prefab "dlg" under p. An empty windowName keys by the prefab name.
	/// </summary>
	public UIWindow Show(string name, GameObject parent, string windowName)
	{
		string key = string.IsNullOrEmpty(windowName) ? name : windowName;
		UIWindow w = Find(key);
		if (!w) w = Create(Load(name), parent, key);
		if (w) Show(w, string.Empty);
		return w;
	}

	/// <summary>
	/// Param is set before SetActive, so code run on activation already sees it; OnShow runs last.
	/// </summary>
	public void Show(UIWindow window, string param)
	{
		window.Param = param;
		window.gameObject.SetActive(true);
		window.MoveToFront();
		window.OnShow();
	}

	public void ShowAsync(string name, string param)
	{
		StartCoroutine(DoShowAsync(name, param));
	}

	IEnumerator DoShowAsync(string name, string param)
	{
		if (!Find(name))
		{
			yield return GetUIPrefabAsync(name);
			// Find runs again because another call may have created the window during the wait.
			// Create gives null when asyncObject is not a GameObject.
			if (!Find(name)) Create(asyncObject as GameObject, Default, name);
		}
		UIWindow w = Find(name);
		if (w) Show(w, param);
	}

	public IEnumerator GetUIPrefabAsync(string name)
	{
		yield return App.Asset.LoadAsync("res://ui/" + name);
		asyncObject = App.Asset.loadedObject;
	}

	public void Hide(string name)
	{
		UIWindow w = Find(name);
		if (w) Hide(w);
	}

	public void Hide(UIWindow window)
	{
		// The early return keeps OnHide to one call per hide.
		if (!window.gameObject.activeSelf) return;
		window.gameObject.SetActive(false);
		window.OnHide();
	}

	public bool IsShowing(UIWindow window)
	{
		// activeInHierarchy means a window under an inactive container counts as not showing,
		// though Hide still sees it as active.
		return window && window.gameObject.activeInHierarchy;
	}

	public void RemoveWindow(UIWindow window)
	{
		// Only forgets the window; its GameObject stays.
		windows.Remove(window);
	}

	public T GetWindow<T>() where T : UIWindow
	{
		foreach (UIWindow w in windows)
		{
			// The Unity null check skips destroyed windows still in the list.
			if (w is T && w) return (T)w;
		}
		return null;
	}

	/// <summary>
	/// With create, a missing window is loaded and made hidden under the Default container.
	/// </summary>
	public UIWindow GetWindow(string name, bool create)
	{
		UIWindow w = Find(name);
		if (!w && create)
		{
			w = Create(Load(name), Default, name);
			if (w) w.gameObject.SetActive(false);
		}
		return w;
	}

	GameObject Default { get { return GetContainer((int)UIShowLevel.Default).gameObject; } }

	GameObject Load(string name)
	{
		return App.Asset.Load("res://ui/" + name) as GameObject;
	}

	// By UIWindow.Name, which a caller may change after creation (e.g. "dlg_show_video").
	UIWindow Find(string name)
	{
		foreach (UIWindow w in windows)
		{
			if (w && w.Name == name) return w;
		}
		return null;
	}

	// Instantiate runs Awake at once for an active prefab, so the name is set again on the window.
	UIWindow Create(GameObject prefab, GameObject parent, string name)
	{
		if (!prefab) return null;
		// worldPositionStays false keeps the prefab's local layout under the parent.
		GameObject go = Instantiate(prefab, parent.transform, false);
		go.name = name;
		UIWindow w = go.GetComponent<UIWindow>();
		w.Name = name;
		windows.Add(w);
		return w;
	}
}
