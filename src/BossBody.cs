/*
 * After activation this waits one second, then spins about z and fires every fireCd seconds. Each
 * tick rolls against fireWeight and fires the gun group chosen by the tick count. Losing the core
 * gun guns[0] emits body_die, and losing any other gun cell raises the fire chance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossBody : BaseScript {
	public float rotateSpeed;
	public float fireCd;
	public CellGun[] guns;
	public string[] fireGuns;
	public int fireWeight = 100; // 0-100
	public int addWeightWhenLoseGun = 10;

	List<int[]> _fireGuns = new List<int[]>();
	int fireCount = 0;
	bool started;
	protected virtual void Fire(){
		// Random.Range(0, 100) yields 0 to 99, so a weight of 100 fires on every tick and 0 never
		// fires.
		if (Random.Range (0, 100) < fireWeight) {
			_Fire ();
		}
		fireCount++;
	}
	protected virtual void _Fire(){
		// Groups cycle by tick: with three groups, ticks 0, 3 and 6 all use group 0.
		int idx = fireCount % _fireGuns.Count;
		var arr = _fireGuns [idx];
		for (int i = 0; i < arr.Length; i++) {
			var gun = guns [arr [i]];
			if (gun) {
				gun.Fire ();
			}
		}
	}
	void OnEatCell(object p){
		GameCell cell = (GameCell)p;
		if (cell.gameObject == guns [0].gameObject) {
			Common.EmitEvent ("body_die", this);
		} else if (cell.GetComponent<CellGun> ()) {
			fireWeight += addWeightWhenLoseGun;
		}
	}
	void Delay(){
		if (fireCd > 0) {
			this.InvokeRepeating("Fire", 0, fireCd);
		}
		started = true;
	}
	protected override void Init(){
		base.Init();
		for (int i = 0; i < fireGuns.Length; i++) {
			string s = fireGuns [i];
			// "0;2" becomes {0, 2}, the indices into guns that fire together on one tick.
			string[] parts = s.Split(';');
			if (parts.Length > 0) {
				int[] arr = new int[parts.Length];
				for (int k = 0; k < arr.Length; k++) {
					arr [k] = int.Parse (parts [k]);
				}
				_fireGuns.Add (arr);
			}
		}
	}
	protected override void Active(){
		base.Active ();
		Common.OnEvent ("eat_cell", new EventEmitter.EventDelegate(OnEatCell));

		Invoke ("Delay", 1f);
	}
	protected override void Remove(){
		base.Remove ();
		Common.OffEvent ("eat_cell", new EventEmitter.EventDelegate(OnEatCell));
	}
	protected override void UpdateLogic(){
		base.UpdateLogic ();
        if (!started)
            return;
		float dt = Time.deltaTime;
		if (rotateSpeed > 0) {
			transform.Rotate (new Vector3 (0, 0, rotateSpeed) * dt);
		}
	}
}
