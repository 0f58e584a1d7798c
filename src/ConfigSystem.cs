/*
 * Loads the JSON config tables from StreamingAssets during Prepare. The "__index.json" file lists
 * the table names; each table is loaded through the asset system, decoded with App.DecodeFile,
 * parsed, and stored by name for GetJson.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class ConfigSystem : SystemBase
{
	public static string CONFIG_PATH = "Config/";
	/// <summary>
	/// Holds the result of the last ParseJson; it is read right after each yield, and loads run one
	/// at a time.
	/// </summary>
	JSONNode tempData;
	Dictionary<string, JSONNode> jsonNodes = new Dictionary<string, JSONNode>();

	public override IEnumerator Prepare()
	{
		string dir = Application.streamingAssetsPath + "/" + CONFIG_PATH;
		//获取列表
		yield return ParseJson(dir + "__index.json");
		JSONNode names = tempData;
		for (int i = 0; i < names.Count; i++) {
			yield return ParseJson(dir + (string)names[i] + ".json");
			jsonNodes[(string)names[i]] = tempData;
		}
		base.Prepare ();
	}

	public JSONNode GetJson(string name, string id = null)
	{
		if (jsonNodes.ContainsKey (name)) {
			JSONNode jn = jsonNodes [name];
			if (id != null) {
				JSONNode item = jn [id];
				// A missing table or id logs a warning and returns null.
				if (item != null) {
					return item;
				} else {
					LogWarn(string.Format("json data not found: {0}[{1}]", name, id));
				}
			} else {
				return jn;
			}
		} else {
			LogWarn("json table not found: " + name);
		}
		return null;
	}
	IEnumerator ParseJson(string file)
	{
		yield return App.Asset.LoadAsync (file);
		LoadWWW loader = (LoadWWW)App.Asset.loadedLoader;

		string text = App.DecodeFile (loader.LoadedBytes);
		tempData = JSON.Parse (text);
	}
}
