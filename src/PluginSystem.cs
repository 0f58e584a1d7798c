/*
 * Bridges to an Android Java plugin class: Prepare calls its static init, CallMethod calls named
 * static methods, and OnMessage turns replies into events.
 */
using UnityEngine;
using System.Collections;

public class PluginSystem : SystemBase
{
	public string mypluginClassName = string.Empty;

	public override IEnumerator Prepare()
	{
		if (mypluginClassName.Length == 0) {
			mypluginClassName = Application.bundleIdentifier + ".MyPlugin";
		}
		try{
			// Any failure is swallowed, so a missing plugin does not stop startup.
			AndroidJavaClass mp = new AndroidJavaClass(mypluginClassName);
			mp.CallStatic("init");
		}catch(System.Exception){}

		return base.Prepare ();
	}

	public void CallMethod(string methodName, params object[] args)
	{
		AndroidJavaClass mp = new AndroidJavaClass(mypluginClassName);
		mp.CallStatic(methodName, args);
	}

	//插件的响应，to这里，from这里，
	public void OnMessage(string str)
	{
		// Replies take the form "cmd;value", for example "pay;ok" emits "plugin_on_pay" with "ok".
		int ind = str.IndexOf (';');
		string cmd = str.Substring (0, ind);
		string val = str.Substring (ind + 1);
		Common.EmitEvent ("plugin_on_" + cmd, val);
	}
}
