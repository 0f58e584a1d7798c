/*
 * Destroys its GameObject life seconds after it becomes active, or after life is set while already
 * active; 0 or less keeps it.
 */
using UnityEngine;

public class DestroySelf : BaseScript
{
	public float life = 0;
	public float Life { get { return life;} set { SetLife(value); }}

	private void SetLife(float v)
	{
		life = v;
		if (life > 0 && __Active) {
			Destroy (gameObject, life);
		}
	}

	protected override void Active()
	{
		base.Active ();
		if (life > 0) {
			Destroy (gameObject, life);
		}
	}
}
