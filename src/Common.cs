/*
 * Static helpers shared across the game, with shared state in a few static instances behind them:
 * an event emitter, a timer manager, the current language and the last raycast hit. Init must run
 * first, because it fills the storage path prefixes P0–P2 and the raycast layer numbers, then
 * picks the language from App and Record; the path fields are null until then. Update must be
 * called every frame, since timers only advance through it. The remaining helpers forward to Unity
 * or the shared instances: events, timers, localized strings, random picks, raycast picking,
 * screenshots, input, JSON and camera shake.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using System;
using System.IO;

public static class Common
{
	public static string P0;
	public static string P1;
	public static string P2;
	/// <summary>
	/// Filled by each successful PickObject(Ray…), so after a pick a caller can read the hit point
	/// or normal here; each later pick overwrites it.
	/// </summary>
	public static RaycastHit currentRaycastHit;
	private static EventEmitter events = new EventEmitter();
	private static SystemLanguage appLanguage = SystemLanguage.English;
	private static TimerMgr timerMgr = new TimerMgr();

	public static int layerGameRaycast = 8;//图集界面触摸层
	public static int layerGuideRaycast = 9;//图引导点击层
	/// <summary>
	/// Each mask has one bit set for its layer, for example layer 8 gives 1 &lt;&lt; 8 = 256; Init
	/// recomputes both after looking the layers up by name.
	/// </summary>
	public static int layerMaskGameRaycast = 1 << layerGameRaycast;
	public static int layerMaskGuideRaycast = 1 << layerGuideRaycast;

	public delegate void StringDelegate (string s);

	public delegate void IntDelegate (int i);

	public delegate void VoidDelegate ();

	public static void Init()
	{
		P0 = Application.streamingAssetsPath + "/";
		P1 = Application.persistentDataPath + "/";
		P2 = Application.temporaryCachePath + "/";

		layerGameRaycast = LayerMask.NameToLayer("Game Raycast");//图集界面触摸层
		layerGuideRaycast = LayerMask.NameToLayer("Guide Raycast");//图引导点击层
		layerMaskGameRaycast = 1 << layerGameRaycast;
		layerMaskGuideRaycast = 1 << layerGuideRaycast;

		// Reads App.Instance and Record, so both must be ready by the time Init is called.
		InitLocalize();
		Utility2d.Init();
	}

	public static void Update()
	{
		timerMgr.Update();
	}

	#region Event
	public static void OnEvent(string name, EventEmitter.EventDelegate cb)
	{
		events.On(name, cb);
	}

	public static void OffEvent(string name, EventEmitter.EventDelegate cb)
	{
		events.Off(name, cb);
	}

	public static void EmitEvent(string name, object param = null)
	{
		events.Emit(name, param);
	}

	public static bool IsEventOn(string name)
	{
		return events.IsOn(name);
	}
	#endregion

	//取得最后几个数字
	public static int StringGetIndex(string str, string prefix = null)
	{
		string num;
		// With a prefix, the text after the prefix's length is parsed, so ("item12", "item") gives
		// 12; without one only the last character is used, so "item12" gives 2. int.Parse throws
		// if that text is not a number.
		if (prefix != null) {
			num = str.Substring (prefix.Length);
		} else {
			//从后找
			num = str.Substring (str.Length - 1);
		}
		return int.Parse (num);
	}


	#region Localize
	public static SystemLanguage AppLanguage {
		get { return appLanguage; }
		// Setting goes through ChangeLanguage, so the choice is stored and texts on screen are
		// refreshed.
		set { ChangeLanguage(value); }
	}

	public static void InitLocalize()
	{
		var langs = App.Instance.supportedLanguages;
		if (langs.Length > 0) {
			// A stored choice under "lang" wins; -1 means none was stored, so the first configured
			// language is used unless the system language matches an entry. Plain Chinese is
			// matched as ChineseSimplified. With no languages configured, English stays.
			int lang = Record.Get ("lang", -1);
			if (lang == -1) {
				appLanguage = langs[0]; //默认使用第一个配置的语言
				//检测系统语言
				var sysLang = Application.systemLanguage;
				if (sysLang == SystemLanguage.Chinese) {
					sysLang = SystemLanguage.ChineseSimplified;
				}
				for (int i = 0; i < langs.Length; i++) {
					if (sysLang == langs [i]) {
						appLanguage = langs [i];
						break;
					}
				}
			} else {
				appLanguage = (SystemLanguage)lang;
			}
		}
	}
	public static string String(string id)
	{
		JSONNode jo = App.Config.GetJson("lang", id);
		// The entry inside the id is keyed by the language's enum number as text, and literal "\n"
		// pairs in the config become real newlines; an unknown id gives "Missing String".
		return jo != null ? jo[((int)appLanguage).ToString()].ToString().Replace("\\n", "\n") : "Missing String";
	}

	public static string String(int id)
	{
		return String(id.ToString());
	}

	public static void ChangeLanguage(SystemLanguage lang)
	{
		// Picking the current language does nothing; otherwise it is stored and every
		// TextLocalized in the scene redraws.
		if (appLanguage != lang) {
			appLanguage = lang;
			Record.Set ("lang", (int)lang);

			TextLocalized[] arr = GameObject.FindObjectsOfType<TextLocalized> ();
			for (int i = 0; i < arr.Length; i++) {
				arr [i].UpdateText ();
			}
		}
	}
	#endregion

	#region Timer
	public static int AddTimer(float life, TimerBase.Callback cb, bool infinite = false, bool loop = false)
	{
		return timerMgr.Add(life, cb, infinite, loop);
	}

	public static void RemoveTimer(int tag)
	{
		timerMgr.Remove(tag);
	}
		

	//n秒后执行a的简单实现
	public static int SetTimeout(VoidDelegate cb, float life)
	{
		// cb runs only when the timer reports Dead, which makes it a one-shot call after life
		// seconds.
		return AddTimer(life, delegate(TimerState s) {
			if (s == TimerState.Dead) {
				cb();
			}
		});
	}

	public static int SetInterval(VoidDelegate cb, float life)
	{
		return AddTimer(life, delegate(TimerState s) {
			// Added as infinite and looping, and cb runs each time the timer reports Die.
			if (s == TimerState.Die) {
				cb();
			}
		}, true, true);
	}

	public static void ClearTimeout(int tag)
	{
		RemoveTimer(tag);
	}

	public static void ClearInterval(int tag)
	{
		RemoveTimer(tag);
	}

	public static TimerBase GetTimer(int tag)
	{
		return timerMgr.Get(tag);
	}

	public static void ClearTimers()
	{
		timerMgr.Clear();
	}
	#endregion

	#region Random
	//生成一个包含0~n-1的乱序数组，need个
	public static int[] RandomIndex(int num, int need = -1)
	{
		if (need == -1) {
			need = num;
		}
		int[] arr = new int[need];
		int[] temp = new int[num];
		for (int i = 0; i < num; i++) {
			temp [i] = i;
		}
		int k = num;
		// Partial Fisher–Yates: each pick is swapped to the end of temp[0..k) and k shrinks, so no
		// value repeats within a round. When need exceeds num, k resets and a new round starts;
		// with num 3 and need 5, the first three form a permutation of 0–2 and the last two are
		// distinct values.
		for (int i = 0; i < need; i++) {
			if (k <= 0) {
				k = num;
			}
			int index = UnityEngine.Random.Range (0, k);
			arr [i] = temp [index];
			temp [index] = temp [k - 1];
			temp [k - 1] = arr [i];
			k--;
		}
		return arr;
	}

	//权重
	public static int RandomWeight(int[] weights, int total = -1)
	{
		// An empty or one-item weight array always gives index 0.
		if (weights.Length <= 1) {
			return 0;
		}
		if (total == -1) {
			total = 0;
			for (int i = 0; i < weights.Length; i++) {
				total += weights [i];
			}
		}

		// Index i owns the range [begin, begin + weights[i]). With weights {1,0,3}, total is 4:
		// value 0 gives 0, the zero weight is skipped, and values 1–3 fall past the loop to the
		// last index, 2.
		int value = UnityEngine.Random.Range (0, total);
		int begin = 0;
		for (int i = 1; i < weights.Length; i++) {
			int weight = weights [i - 1];
			if (weight == 0) {
				continue;
			}
			if (value >= begin && value < begin + weight) {
				return i - 1;
			}
			begin += weight;
		}
		return weights.Length - 1;
	}
	#endregion

	#region Raycast
	/// <summary>
	/// 拾取的物体，碰撞体需设置为无视摄像机影响层
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="screenPos">Screen position.</param>
	/// <param name="camera">Camera.</param>
	/// <param name="layerMask">Layer mask.</param>
	/// <param name="dist">Dist. default:infinitely far</param>
	public static GameObject PickObject(Vector3? screenPos = null, Camera camera = null, int layerMask = -1, float dist = 0)
	{
		if (!screenPos.HasValue) {
			// The defaults are the mouse position and Camera.main; with no camera, nothing is
			// picked.
			screenPos = GameInput.GetMousePoint();
		}
		if (camera == null) {
			camera = Camera.main;
		}
		if (camera == null) {
			return null;
		}
		Ray ray = camera.ScreenPointToRay(screenPos.Value);
		return PickObject(ray, layerMask, dist);
	}

	/// <summary>
	/// 射线检测
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="ray">Ray.</param>
	/// <param name="layerMask">Layer mask.</param>
	/// <param name="dist">Dist. default:infinitely far</param>
	public static GameObject PickObject(Ray ray, int layerMask = -1, float dist = 0)
	{
		// The default mask covers every layer except "Ignore Raycast", and a dist of 0 means
		// unlimited range.
		if (layerMask == -1) {
			layerMask = 1 << LayerMask.NameToLayer ("Ignore Raycast");
			layerMask = ~layerMask;
		}
		if (dist == 0) {
			dist = Mathf.Infinity;
		}
		if (Physics.Raycast (ray, out currentRaycastHit, dist, layerMask)) {
			return currentRaycastHit.collider.gameObject;
		}
		return null;
	}

	//点击游戏界面
	public static GameObject PickGameObject(Vector3? screenPos = null, Camera camera = null)
	{
		if (!screenPos.HasValue) {
			// The default point is the screen centre, for example (960, 540) on 1920×1080, and
			// only the game raycast layer is tested.
			screenPos = new Vector2 (Screen.width / 2, Screen.height / 2);
		}
		return PickObject (screenPos, camera, layerMaskGameRaycast);
	}
	#endregion

	#region GameGuide
	//设置要点击游戏图集里的物体时的层
	public static int SetGameGuide(this GameObject go, bool guide = true)
	{
		// The previous layer is returned so the caller can restore it later.
		int l = go.layer;
		go.layer = guide ? layerGuideRaycast : layerGameRaycast;
		return l;
	}
	#endregion

	#region Screenshot
	public static void CaptureScreenshot(string file)
	{
		Rect r = new Rect(0, 0, Screen.width, Screen.height);
		Texture2D t = new Texture2D((int)r.width, (int)r.height, TextureFormat.RGB24, false);
		// ReadPixels copies from the active render target into the RGB texture; the PNG goes under
		// the persistent data path (P1).
		t.ReadPixels(r, 0, 0);
		t.Apply();
		var path = P1 + file;
		File.WriteAllBytes(path, t.EncodeToPNG());
		UnityEngine.Object.Destroy(t);
	}
	#endregion

	#region Input
	//CrossPlatformInput
	public static float AxisX { get { return CrossPlatformInputManager.GetAxis ("Horizontal"); } }
	public static float AxisY { get { return CrossPlatformInputManager.GetAxis ("Vertical"); } }
	public static bool GetButton(string name)
	{
		return CrossPlatformInputManager.GetButton (name);
	}

	public static bool GetButtonDown(string name)
	{
		return CrossPlatformInputManager.GetButtonDown (name);
	}

	public static bool GetButtonUp(string name)
	{
		return CrossPlatformInputManager.GetButtonUp (name);
	}
	#endregion

	#region Json
	public static JSONNode NewJson { get { return new JSONNode (); } }
	public static JSONClass NewJsonClass { get { return new JSONClass (); } }
	public static JSONNode ParseJson(string s) {
		return JSON.Parse(s);
	}	
	#endregion

	#region Array
	public static void ArraySort<T>(T[] arr, Comparison<T> cmp=null)
	{
		if (cmp != null) {
			Array.Sort<T>(arr, cmp);
			return;
		}
		// With no comparison given, the array is shuffled by sorting it on random keys drawn once
		// per item.
		float[] keys = new float[arr.Length];
		for (int i = 0; i < keys.Length; i++) {
			keys [i] = UnityEngine.Random.Range (0, 1f);
		}
		// Array.Sort moves each item along with its key, so arr ends up in the order of the random
		// keys.
		Array.Sort (keys, arr);
	}

	#endregion

	#region CameraShake
	static Vector3 shakeAmount {
		get { return Vector3.one; }
	}
	/// <summary>
	/// Both amounts are one on every axis, so the shake strength comes only from distance.
	/// </summary>
	static Vector3 rotationAmount {
		get { return Vector3.one; }
	}
	public static void Shake(float distance = 0.1f, float speed = 50f, int numberOfShakes = 2, // 0.1  50  3   0.2
					  float decay = 0.2f)
	{
		CameraShake.Shake(numberOfShakes, shakeAmount, rotationAmount, distance, speed, decay);
	}
	#endregion
}
