/*
 * Moves a GameObject with the cross-platform input axes. On Jump it logs, sets a flag, shows a tip
 * and puts the object back at the origin.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class DemoUI : MonoBehaviour
{
	public GameObject go;
	int count = 0;

	void Start()
	{
		
	}
	
	void Update()
	{
		float h = CrossPlatformInputManager.GetAxis("Horizontal");
		float v = CrossPlatformInputManager.GetAxis("Vertical");
		// Moves 0.1 units per frame at full axis deflection, so the speed depends on the frame
		// rate.
		go.transform.Translate(h * 0.1f, v * 0.1f, 0);

		if (CrossPlatformInputManager.GetButtonDown("Jump"))
		{
			print("jump");
			UIDebug.Log("jump" + (count++), "");
			UIDebug.SetFlag("jump", 0);
			UITip.ShowTip("JUMP", UIShowLevel.Framework);
			go.transform.position = Vector3.zero;
		}
	}
}
