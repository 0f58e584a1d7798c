// Saved values (kept in PlayerPrefs); each Set asks the App for an auto-save.
using UnityEngine;

public static class Record
{
	public static int Get(string key, int def)
	{
		return PlayerPrefs.GetInt(key, def);
	}

	public static string Get(string key, string def)
	{
		return PlayerPrefs.GetString(key, def);
	}

	public static void Set(string key, int v)
	{
		PlayerPrefs.SetInt(key, v);
		App.RecordAutoSave();
	}

	public static void Set(string key, string v)
	{
		PlayerPrefs.SetString(key, v);
		App.RecordAutoSave();
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
