/*
 * Sets itself as the active level in Init and, when speedRatio differs from 1, scales the speeds
 * of every child GameCell and CellTransform, inactive ones included.
 */
using UnityEngine;

public class LevelBase : BaseScript {
	static public LevelBase active;
	public bool isBoss;
	public float speedRatio = 1.0f;
	float ratio = 1.0f;

	public LevelBase(){
	}
	protected override void Init(){
		base.Init();
		if (speedRatio != ratio) {
			ratio = speedRatio;
			SetSpeedRatio (speedRatio);
		}
		active = this;
	}

	void SetSpeedRatio(float r){
        var cells = transform.GetComponentsInChildren<GameCell>(true);
        foreach (GameCell c in cells) {
            c.initSpeed *= r;
        }
        var trans = transform.GetComponentsInChildren<CellTransform>(true);
        foreach(CellTransform t in trans)
        {
            t.moveSpeed *= r;
            t.addSpeed *= r;
            t.rotateSpeed *= r;
            // With a ratio of 2, a moveSpeed of (0, -2.5, 0) becomes (0, -5, 0) and a 1 s
            // triggerDelay becomes 0.5 s.
            if(t.triggerDelay > 0) t.triggerDelay /= r;
        }
    }
}
