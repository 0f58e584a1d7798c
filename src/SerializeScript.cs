/*
 * Saves and restores a component's fields as JSON with JsonUtility; Deserialize(object) copies
 * this component's state into another ISerialize, then removes itself.
 */
using UnityEngine;

public class SerializeScript : BaseScript
{
	public override string Serialize()
	{
		return JsonUtility.ToJson (this);
	}

	public override void Deserialize(string s)
	{
		JsonUtility.FromJsonOverwrite (s, this);
		// Re-runs Init and Active if they had already run, so the new field values take effect.
		if (__Inited) Init ();
		if(__Active) Active ();
	}

	public void Deserialize(object obj)
	{
		if (obj is GameObject) {
			GameObject go = (GameObject)obj;
			obj = go.GetComponent<ISerialize> ();
		}
		if (obj is ISerialize) {
			ISerialize ps = (ISerialize)obj;
			ps.Deserialize (Serialize ());

			Destroy (this);
		}
	}
}
