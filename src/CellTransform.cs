/*
 * Moves an object by moveSpeed each frame while the game runs and fires a one-shot trigger, either
 * after triggerDelay or once the object comes within triggerDistanceToPlayer above the player. The
 * trigger adds addSpeed, enables the listed scripts and own components, and may start a fade-out.
 * Rotate then spins the object, while Explode bursts it into particles and destroys it.
 */
using UnityEngine;
using DG.Tweening;

public class CellTransform : BaseScript {
	public enum TransformType
	{
		None,
		Rotate,
		Explode,
		FadeOut,
	}
    public TransformType transformType;
    public Vector3 moveSpeed = new Vector3(0, -2.5f, 0);
    public Vector3 addSpeed = Vector3.zero;
    public Vector3 rotateSpeed = Vector3.zero;
    public float triggerDistanceToPlayer;
    public float triggerDelay;
    public MonoBehaviour[] triggerScript;
	/// <summary>
	/// Indices into this object's GetComponents&lt;MonoBehaviour&gt;() array, enabled on trigger.
	/// </summary>
	public int[] triggerSelf;
	public bool stopChildrenMoving = true;
	public bool disableAfterTrigger = false;

    bool needTrigger;
    bool needMove = true;
	public void StartTransform(){
		needMove = !moveSpeed.Equals (Vector3.zero);
		needTrigger = this.triggerDistanceToPlayer > 0;
		if (triggerDelay > 0) {
			this.Invoke("Trigger", this.triggerDelay);
		}
	}
	void Trigger(){
		this.moveSpeed += addSpeed;
		this.needMove = !moveSpeed.Equals (Vector3.zero);
		if (triggerScript != null) {
			for (int i = 0; i < triggerScript.Length; i++) {
				triggerScript [i].enabled = true;
			}
		}
		if (triggerSelf != null) {
			var self = GetComponents<MonoBehaviour> ();
			for (int i = 0; i < triggerSelf.Length; i++) {
				self[triggerSelf[i]].enabled = true;
			}
		}
		if (disableAfterTrigger) {
			this.enabled = false;
		}
		switch (this.transformType) {
		case TransformType.FadeOut:
			var rends = GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < rends.Length; i++) {
				var rend = rends [i];
				// Trails are cleared and hidden rather than faded; other renderers have their
				// material alpha tweened to 0 over one second.
				if (rend is TrailRenderer) {
					var trail = rend as TrailRenderer;
					trail.Clear ();
					rend.enabled = false;
				} else {
					rend.material.DOFade (0, 1);
				}
			}
			break;
		}
	}
	protected override void Init(){
		base.Init ();
		// Zeroes each child cell's initSpeed, the value GameCell.Init copies into Speed.
		if (stopChildrenMoving) {
			var cells = GetComponentsInChildren<GameCell> ();
			for (int i = 0; i < cells.Length; i++) {
				// initSpeed is a field, so Set zeroes the children's stored speed in place.
				cells [i].initSpeed.Set (0, 0);
			}
		}
	}
	protected override void Active(){
		base.Active ();
		StartTransform ();
	}
	protected override void UpdateLogic(){
        if (!GameBase.GameStarted)
            return;
		base.UpdateLogic ();
		var dt = Time.deltaTime;
		if (needMove) {
			var pos = this.transform.localPosition;
			pos += this.moveSpeed * dt;
			this.transform.localPosition = pos;
		}
		// While a distance trigger is pending the method returns early, so neither rotation nor
		// explosion runs before it.
		if (needTrigger) {
			var level = (GameSmall)GameBase.active;
			float playerPosY = level.player.transform.position.y;
			// With a distance of 3 and the player at y 0, the trigger fires once the object's y
			// falls to 3 or below.
			if (transform.position.y - triggerDistanceToPlayer <= playerPosY) {
				needTrigger = false;
				Trigger ();
				// For example, at y 2.9 moving at -2.5, dt becomes (2.9 - 0 - 3) / -2.5 = 0.04 s.
				if (moveSpeed.y < 0) {
					// For downward movers, dt is replaced by the time overshoot past the trigger
					// line for this frame's rotation.
					dt = (transform.position.y - playerPosY - this.triggerDistanceToPlayer) / moveSpeed.y;
				}
			} else {
				return;
			}
		}
		switch (this.transformType) {
		case TransformType.Rotate:
			this.transform.Rotate (this.rotateSpeed * dt);
			break;
		case TransformType.Explode:
			// Runs on the first frame this case is reached: right after the trigger, or at once
			// when no distance trigger is set.
			Explode ();
			break;
		}
	}
	void Explode(){
		var pos = this.transform.GetPosition ();
		var ps = GameBase.active.CreateCell<ParticleSystem> ("ball_explode", pos.x, pos.y);
		App.Sound.PlayEffect(SoundIndex.Boom, null);

		var main = ps.main;
		var cell = GetComponentInChildren<GameCell>();
		main.startColor = GameCell.Type2Color(cell.colorType);
		main.startSize = cell.size * main.startSize.constant;
		Destroy (gameObject);
	}
}
