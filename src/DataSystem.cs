/*
 * Stores game records in Record under keys such as "rec0" and "rec1", with an optional repeating
 * auto-save. SaveRecord writes only when recordDirty is set, and clears it afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DataSystem : SystemBase
{
	public int recordMax = 1;
	public int curRecord = 0;
	bool recordDirty = false;

	public void LoadRecord(int i = 0)
	{
		curRecord = i;

		ResetRecord ();
		string json = Record.Get ("rec"+i, string.Empty);
		if (json.Length > 0) {
			var jn = JSON.Parse (json);
		}
	}

	public void SaveRecord(int i = 0)
	{
		if (!recordDirty) {
			return;
		}

		JSONClass jn = new JSONClass ();
		string str = jn.ToString ();

		//自动保存
		float autoSaveTime = App.Instance.recordAutoSaveTime;
		App.Instance.recordAutoSaveTime = 0;
		Record.Set ("rec" + i, str);
		Record.Save ();
		App.Instance.recordAutoSaveTime = autoSaveTime;
		
		recordDirty = false;
	}

	public void ResetRecord()
	{

	}

	//定时存档，如果带公式，要防止热修改
	public void AutoSaveRecord(float sec)
	{
		// A positive interval starts repeating saves unless they are already running, so a second
		// call with a new interval keeps the old one; zero or less stops them.
		if (sec > 0) {
			if (!IsInvoking ("_SaveRecord")) {
				// InvokeRepeating finds the method by name, so _SaveRecord must keep this name.
				InvokeRepeating ("_SaveRecord", sec, sec);
			}
		} else {
			CancelInvoke ("_SaveRecord");
		}
	}

	void _SaveRecord()
	{
		SaveRecord (curRecord);
	}

	public override IEnumerator Prepare()
	{
		return base.Prepare ();
	}
}
