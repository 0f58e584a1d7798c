/*
 * Starts App when the game loads, so no scene object is needed.
 */
using UnityEngine;

public class Main : MonoBehaviour{

	[RuntimeInitializeOnLoadMethod]
	static void Launch()
	{
		App.Launch ();
	}

}
