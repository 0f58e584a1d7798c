/*
 * Plays sounds described by the "sound" config table, where each id row gives a path, a loop flag
 * and a volume. Clips load through App.Asset, either directly or as coroutines, and are kept in
 * soundCache by id. Play puts a clip on an AudioSource cloned from prefabAudioSource and tags its
 * name, with a prefix at the start for reuse and a category suffix ("m" for music, "e" for
 * effects) for group stops. Prepare reads the stored on/off flags, loads the source prefab and
 * preloads the listed ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundSystem : SystemBase 
{
	public string[] prefabInitPreload;
	public GameObject prefabAudioSource;
	public string prefabRootUrl = "res://sound/";
	public string prefabDir = string.Empty;
	/// <summary>
	/// Result slot shared by the async loaders: LoadPrefabAsync writes it and GetSoundAsync and
	/// Prepare read it after yielding, so overlapping loads overwrite each other's result.
	/// </summary>
	[HideInInspector]
	public Object asyncObject;

	protected bool musicEnabled = true;
	protected bool effectEnabled = true;
	protected Dictionary<string, AudioClip> soundCache = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Sources created by Play; Stop(AudioSource) destroys a source only if it is in this list.
	/// </summary>
	protected List<AudioSource> playingSounds = new List<AudioSource>();

	public bool MusicEnabled 
	{ 
		get { return musicEnabled; } 
		set { EnableMusic(value); } 
	}
	public bool EffectEnabled 
	{ 
		get { return effectEnabled; } 
		set { EnableEffect(value); } 
	}
	
	/// <summary>
	/// True if either kind is on; setting it switches both, and each change is stored.
	/// </summary>
	public bool Enabled 
	{ 
		get { return MusicEnabled || EffectEnabled; } 
		set { MusicEnabled = value; EffectEnabled = value; } 
	}

	public AudioSource Bgm 
	{
		get { return GetAudioSource("bgm"); }
	}

	public AudioClip GetSound(string id)
	{
		if (soundCache.ContainsKey(id))
		{
			return soundCache[id];
		}
		
		JSONNode j = App.Config.GetJson("sound", id);
		var sound = LoadPrefab(j["path"]);
		soundCache[id] = sound;
		return sound;
	}

	public IEnumerator GetSoundAsync(string id)
	{
		if (soundCache.ContainsKey(id))
		{
			asyncObject = soundCache[id];
		}
		else
		{
			JSONNode j = App.Config.GetJson("sound", id);
			yield return LoadPrefabAsync(j["path"]);
			soundCache[id] = asyncObject as AudioClip;
		}
	}

	public void Pause()
	{
		AudioSource[] sources = FindObjectsOfType<AudioSource>();
		for (int i = 0; i < sources.Length; i++)
		{
			sources[i].Pause();
		}
	}

	public void Resume()
	{
		AudioSource[] sources = FindObjectsOfType<AudioSource>();
		for (int i = 0; i < sources.Length; i++)
		{
			sources[i].UnPause();
		}
	}

	/// <summary>
	/// Reuses the first scene source whose name starts with prefix, so a null prefix always creates
	/// a new one; new non-looping sources destroy themselves one second after the clip's length.
	/// </summary>
	public AudioSource Play(string id, string prefix = null, string category = "def")
	{
		AudioClip clip = GetSound(id);

		JSONNode j = App.Config.GetJson("sound", id);
		bool loop = j["loop"].AsInt == 1;
		float volume = j["volume"].AsFloat;
		
		AudioSource source = GetAudioSource(prefix);
		if (source == null)
		{
			GameObject go = Instantiate(prefabAudioSource);
			// The prefix leads the name, so GetAudioSource finds the source again.
			go.name = prefix + go.name;
			source = go.GetComponent<AudioSource>();

			if (!loop)
			{
				DestroySelf ds = go.AddComponent<DestroySelf>();
				ds.Life = clip.length + 1;
			}

			// Sources that destroyed themselves leave the list.
			playingSounds.RemoveAll(s => !s);
			playingSounds.Add(source);
		}

		// The suffix is added once, e.g. prefix "bgm" and category "m" turn "AudioSource(Clone)"
		// into "bgmAudioSource(Clone)m".
		if (!source.name.EndsWith(category))
		{
			source.name += category;
		}

		source.loop = loop;
		source.volume = volume;
		source.clip = clip;
		source.Play();

		return source;
	}

	public AudioSource PlayMusic(string id, string prefix = null)
	{
		if (MusicEnabled)
		{
			return Play(id, prefix, "m");
		}
		return null;
	}

	public AudioSource PlayMusic(int id, string prefix = null)
	{
		return PlayMusic(id.ToString(), prefix);
	}

	public AudioSource PlayEffect(string id, string prefix = null)
	{
		if (EffectEnabled)
		{
			return Play(id, prefix, "e");
		}

		return null;
	}

	public AudioSource PlayEffect(int id, string prefix = null)
	{
		return PlayEffect(id.ToString(), prefix);
	}

	public AudioSource Click()
	{
		return PlayEffect(1);
	}

	public void Stop(AudioSource src)
	{
		if (src)
		{
			src.Stop();
			for (int i = 0; i < playingSounds.Count; i++)
			{
				AudioSource controlSource = playingSounds[i];
				if (controlSource == src)
				{
					playingSounds.RemoveAt(i);
					Destroy(src.gameObject);
					break;
				}
			}
		}
	}

	public void Stop()
	{
		StopMusic();
		StopEffect();
	}

	public void Stop(string category)
	{
		var sources = FindObjectsOfType<AudioSource>();
		foreach (var source in sources)
		{
			if (source.name.EndsWith(category))
			{
				Stop(source);
			}
		}
	}

	public void StopMusic()
	{
		Stop("m");
	}

	public void StopEffect()
	{
		Stop("e");
	}

	/// <summary>
	/// Returns the first match, so a prefix that starts another source's name, such as "b" against
	/// "bgm...", also matches.
	/// </summary>
	public virtual AudioSource GetAudioSource(string prefix = "bgm")
	{
		if (prefix != null)
		{
			AudioSource[] sources = FindObjectsOfType<AudioSource>();
			for (int i = 0; i < sources.Length; i++)
			{
				if (sources[i].name.StartsWith(prefix))
				{
					return sources[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Splits a name into an asset path and an optional file: "ui:click" gives root+"ui" and
	/// "click"; "click" gives root+"click" and null when prefabDir is empty, or root+prefabDir and
	/// "click" otherwise.
	/// </summary>
	public virtual string[] GetPrefabUrl(string name)
	{
		string prefab = null;
		string file = null;

		var ps = name.Split(':');
		if (ps.Length == 2) {
			prefab = prefabRootUrl + ps[0];
			file = ps[1];
		} else {
			if (prefabDir.Length == 0) {
				prefab = prefabRootUrl + name;
			} else {
				prefab = prefabRootUrl + prefabDir;
				file = name;
			}
		}

		return new string[] {prefab, file};
	}

	public AudioClip LoadPrefab(string name)
	{
		string[] url = GetPrefabUrl(name);
		return App.Asset.Load(url[0], url[1]) as AudioClip;
	}

	public IEnumerator LoadPrefabAsync(string name)
	{
		string[] url = GetPrefabUrl(name);
		yield return App.Asset.LoadAsync(url[0], url[1]);
		asyncObject = App.Asset.loadedObject;
	}

	public override IEnumerator Prepare ()
	{
		// Both flags default to 1 (on) when nothing is stored.
		musicEnabled = Record.Get("music_en", 1) == 1;
		effectEnabled = Record.Get("effect_en", 1) == 1;

		if (!prefabAudioSource) {
			yield return LoadPrefabAsync("AudioSource");
			prefabAudioSource = asyncObject as GameObject;
		}

		yield return PreloadPrefabs();

        // Base Prepare only sets the prepared flag and returns null, so it is called rather than
        // yielded.
        base.Prepare();
	}

	/// <summary>
	/// Acts only on a change: the new value is stored under "music_en", and turning music off stops
	/// every source whose name ends in "m".
	/// </summary>
	void EnableMusic(bool b)
	{
		if (musicEnabled != b)
		{
			musicEnabled = b;
			Record.Set("music_en", b ? 1 : 0);
			if (!b)
			{
				StopMusic();
			}
		}
	}

	void EnableEffect(bool b)
	{
		if (effectEnabled != b)
		{
			effectEnabled = b;
			Record.Set("effect_en", b ? 1 : 0);
			if (!b)
			{
				StopEffect();
			}
		}
	}

	IEnumerator PreloadPrefabs()
	{
		for (int i = 0; i < prefabInitPreload.Length; i++) {
			string p = prefabInitPreload[i];
			yield return GetSoundAsync(p);
		}
	}
}
