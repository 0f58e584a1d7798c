// 资源加载器
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class LoadWrapper
{
	public abstract IEnumerator Load();
	public abstract float Progress { get; }
	public abstract bool IsDone { get; }
	public abstract object Operation { get; }
}

public class LoadWWW : LoadWrapper
{
	WWW opr;

	public LoadWWW(string url, WWWForm form = null)
	{
		url = FormatUrl (url);
		if (form == null) {
			opr = new WWW (url);
		} else {
			opr = new WWW (url, form);
		}
	}

	public LoadWWW(WWW www)
	{
		opr = www;
	}

	public override float Progress { get { return opr.progress; } }
	public override bool IsDone { get { return opr.isDone; } }
	public override object Operation { get { return opr; } }

	//成功后返回有用信息
	public byte[] LoadedBytes { get { return opr.bytes; } }
	public string LoadedText { get { return opr.text; } }
	public AssetBundle LoadedAssetBundle { get { return opr.assetBundle; } }

	public static WWW LoadSync(string url, WWWForm form = null)
	{
		LoadWWW loader = new LoadWWW (url, form);
		WWW op = loader.opr;
		while (!op.isDone) { }
		// Errors are only logged, so the WWW comes back even after a failure and the caller must
		// check it.
		if (!string.IsNullOrEmpty (op.error)) {
			Debug.LogWarning ("LoadSync error:" + op.error);
		}

		return op;
	}

	public static string FormatUrl(string url)
	{
		if (url.IndexOf ("://") == -1) {
			url = "file://" + url; 
		}
		return url;
	}

	public override IEnumerator Load()
	{
		// Yielding the WWW lets the calling coroutine resume once the download finishes; failures
		// are only logged, and the caller inspects the result.
		yield return opr;
		if (!string.IsNullOrEmpty (opr.error)) {
			Debug.LogWarning ("LoadSync error:" + opr.error);
		}
	}
}

public class LoadRes : LoadWrapper
{
	public const string RES_PREFIX = "res://";

	ResourceRequest opr;

	public LoadRes(string url)
	{
		if (url.StartsWith (RES_PREFIX)) {
			url = url.Substring (RES_PREFIX.Length);
		}
		opr = Resources.LoadAsync (url);
	}

	public override float Progress { get { return opr.progress; } }
	public override bool IsDone { get { return opr.isDone; } }
	public override object Operation { get { return opr; } }

	public UnityEngine.Object LoadedObject { get { return opr.asset; } }

	public static UnityEngine.Object LoadSync(string url)
	{
		if (url.StartsWith (RES_PREFIX)) {
			url = url.Substring (RES_PREFIX.Length);
		}
		return Resources.Load (url);
	}

	public override IEnumerator Load()
	{
		yield return opr;
	}
}

public class AssetLoader
{
	public delegate void OnLoaded(LoadWrapper loader);

	/// <summary>
	/// Pending loaders keyed by URL, so a second LoadAsync for a URL still in flight waits on the
	/// same loader instead of starting another request.
	/// </summary>
	Dictionary<string, LoadWrapper> loaders = new Dictionary<string, LoadWrapper>();

	public IEnumerator LoadAsync(string url, OnLoaded cb)
	{
		LoadWrapper loader;
		if (!loaders.ContainsKey (url)) {
			if (url.StartsWith (LoadRes.RES_PREFIX)) {
				loader = new LoadRes (url);
			} else {
				loader = new LoadWWW (url);
			}
			loaders [url] = loader;
		} else {
			loader = loaders [url];
		}
	
		yield return loader.Load ();

		if(cb != null) { cb(loader); }

		// The entry is dropped after the callback, so this only merges loads that overlap; a later
		// call for the same URL starts a fresh request, and any caching of results is up to
		// callers.
		if (loaders.ContainsKey (url)) {
			loaders.Remove (url);
		}
	}

	public object Load(string url)
	{
		if (url.StartsWith (LoadRes.RES_PREFIX)) {
			return LoadRes.LoadSync (url);
		} else {
			return LoadWWW.LoadSync (url);
		}
	}
}
