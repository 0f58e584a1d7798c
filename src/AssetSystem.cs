using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Prefab可能将是：1.AssetBundle 2.Resource
/// </summary>
public class AssetSystem : SystemBase
{
	[HideInInspector]
	public Object loadedObject;
	public LoadWrapper loadedLoader;

	AssetLoader assetLoader = new AssetLoader();
	Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

	public static string PathToUrl(string path)
	{
		if (!path.Contains ("://")) {
			path = "file://" + path; 
		}
		return path;
	}

	/// <summary>
	/// Results land in loadedObject and loadedLoader, which are read after the yield; the next call
	/// overwrites them. A cache hit sets loadedLoader to null.
	/// </summary>
	public IEnumerator LoadAsync(string url, string assetName=null)
	{
		//已加载，跳过
		if (loadedAssets.ContainsKey(url)) 
		{
			loadedObject = Cached(url, assetName);
			loadedLoader = null;
			yield break;
		}

		yield return assetLoader.LoadAsync(url, delegate(LoadWrapper loader) {
			
			loadedLoader = loader;
			
			// A non-null assetName marks the URL as an AssetBundle, and the whole bundle is cached
			// under the URL.
			if(assetName != null) // AssetBundle
			{
				LoadWWW www = (LoadWWW)loader;
				var ab = www.LoadedAssetBundle;
				// A failed download has no bundle: nothing is cached and no asset comes back.
				if (ab == null) {
					loadedObject = null;
					return;
				}
				//U5以后大可以用AssetBundle.LoadAssetAsync加载出来
				loadedAssets[url] = ab;//整个ab是一个毕竟，里面的所有资源都可以直接加载
				// An empty name returns the bundle itself instead of one asset.
				if (assetName.Length > 0) {
					loadedObject = ab.LoadAsset(assetName);
				} else {
					loadedObject = ab;//有些情况全部加载ab，所以创建一个特殊的assetName为空的，返回
				}
			}
			else if(loader is LoadRes)  //Resource
			{
				loadedObject = ((LoadRes)loader).LoadedObject;
				loadedAssets[url] = loadedObject;
			}
			else
			{
				// A WWW load without an assetName is not cached.
				loadedObject = null;
			}
		});
	}


	public object Load(string url, string assetName = null)
	{
		//已加载，跳过
		if (loadedAssets.ContainsKey(url)) 
		{
			return Cached(url, assetName);
		}

		object obj = assetLoader.Load(url);

		// As in LoadAsync: a WWW without an assetName is returned uncached, a failed bundle gives
		// null, and any other result is cached.
		if (obj is WWW) {
			if (assetName != null) {
				WWW www = (WWW)obj;
				var ab = www.assetBundle;
				if (ab == null) {
					return null;
				}
				loadedAssets[url] = ab;//整个ab是一个毕竟，里面的所有资源都可以直接加载
				if (assetName.Length > 0) {
					obj = ab.LoadAsset(assetName);
				} else {
					obj = ab;//有些情况全部加载ab，所以创建一个特殊的assetName为空的，返回
				}
			}
		} else {
			loadedAssets[url] = (Object)obj;
		}
		return obj;
	}

	// A cached bundle still hands out the named asset.
	Object Cached(string url, string assetName)
	{
		var o = loadedAssets[url];
		return o is AssetBundle && !string.IsNullOrEmpty(assetName) ? ((AssetBundle)o).LoadAsset(assetName) : o;
	}

	#region 卸载
	public void UnloadResource(string name)
	{
		// The entry leaves the cache before it is unloaded.
		if (loadedAssets.ContainsKey(name)) {
			var res = loadedAssets [name];
			loadedAssets.Remove (name);
			UnloadResource (res);
		}
	}

	public void UnloadResource(Object obj)
	{
		// GameObjects can't be unloaded one by one: the engine frees them once nothing holds them.
		if (obj is GameObject) {
			Resources.UnloadUnusedAssets ();
		} else if (obj != null) {
			Resources.UnloadAsset (obj);
		}
	}

	public void UnloadAssetBundle(string name, bool all=true)
	{
		if (loadedAssets.ContainsKey(name)) {
			// Throws InvalidCastException if the entry is not an AssetBundle. With all true,
			// assets loaded from the bundle are unloaded too.
			AssetBundle res = (AssetBundle)loadedAssets [name];
			loadedAssets.Remove (name);
			UnloadAssetBundle (res, all);
		}
	}
	public void UnloadAssetBundle(AssetBundle ab, bool all=true)
	{
		ab.Unload (all);
	}

	public void UnloadAllAssets()
	{
		// Bundles are unloaded with their loaded assets and other entries through UnloadResource,
		// then the cache is emptied.
		foreach (var kvp in loadedAssets) {
			var o = kvp.Value;
			if (o is AssetBundle) {
				var ab = (AssetBundle)o;
				ab.Unload (true);
			} else {
				UnloadResource (o);
			}
		}
		loadedAssets.Clear ();
	}
	#endregion

}
