/*
 * When BaseScript initialization runs, instantiates a prefab as a child of this object. The new
 * instance goes to the onLoaded handlers set in the inspector or, if there are none, to a
 * SerializeScript on the same object. The instance is then activated.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

// Attach on empty gameobject
public class PrefabLoader : BaseScript
{
    [Serializable]
	public class LoadedEvent : UnityEvent<GameObject> { }; // use instantiated prefab content 

    public GameObject prefab = null;
	public LoadedEvent onLoaded;

	[HideInInspector]
	public GameObject go;

    public void Load(GameObject p)
    {
        if (p)
        {
			// Passing false for worldPositionStays keeps the prefab's local transform relative to
			// this parent.
			go = Instantiate(p, transform, false);
			// Only persistent listeners set in the inspector are counted, so listeners added at
			// runtime with AddListener do not block the SerializeScript path.
			if (onLoaded.GetPersistentEventCount() > 0)
			{
				onLoaded.Invoke(go);
			}
			else
			{
				SerializeScript ss = GetComponent<SerializeScript>();
				if (ss)
				{
					ss.Deserialize(go); // 프리팹 속에 있는 serializeScript를 deserialize.
				}
			}
			// Activation happens after the handlers have run, so a prefab saved as inactive
			// becomes active only once they are done.
			go.SetActive(true);
        }
	}

	#region "Internal Functiosn"
	protected override void Init()
	{
		base.Init();
		Load(prefab);
	}
    #endregion
}
