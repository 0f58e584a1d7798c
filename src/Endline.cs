/*
 * A wide, flat line that destroys everything touching it; an EndPoint reaching it ends the game in
 * mode "0" and emits end_line otherwise.
 */
using UnityEngine;

public class Endline : ObjectBase2d {
	protected override void Init(){
		base.Init ();
		var coll = GetComponent<BoxCollider2D> ();
		var size = coll.size;
		size.x = Utility2d.P2U (Utility2d.AdaptedScreenHalfHeight * 10);
		size.y = Utility2d.P2U (100);
		coll.size = size;
	}
	protected override void OnColl (GameObject go, int phase, bool trigger = false)
	{
		if (go.tag == "EndPoint") {
			if (GameBase.active.Mode == "0") {
				GameBase.active.GameOver ("0");
			} else {
				Common.EmitEvent ("end_line", null);
			}
		}
		Destroy (go);
	}
}
