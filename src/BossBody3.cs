/*
 * Chains boss segments, starting with bodies[0]. When a listed segment emits body_die, it is
 * destroyed and the next one is activated; after the last, mode "0" ends the game and other modes
 * emit end_line.
 */
using UnityEngine;

public class BossBody3 : BaseScript {
	public GameObject[] bodies;

	void OnBodyDie(object p){
		var body = (BossBody)p;
		if (System.Array.IndexOf (bodies, body.gameObject) < 0) return;
		// Each segment's object name must be its index in bodies, so a segment named "1" activates
		// bodies[2].
		int i = int.Parse (body.name);
		Destroy (body.gameObject);
		if (i + 1 < bodies.Length) {
			bodies [i + 1].SetActive (true);
		} else if (GameBase.active.Mode == "0") {
			GameBase.active.GameOver ("0");
		} else {
			Common.EmitEvent ("end_line", null);
		}
	}
	protected override void Active(){
		base.Active ();
		Common.OnEvent ("body_die", new EventEmitter.EventDelegate(OnBodyDie));

		bodies [0].SetActive (true);
	}
	protected override void Remove(){
		base.Remove ();
		Common.OffEvent ("body_die", new EventEmitter.EventDelegate(OnBodyDie));
	}
}
