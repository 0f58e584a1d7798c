/*
 * A colored cell on a three-lane grid. Colors are bit flags of R, G and B, with Random markers
 * resolved on activation, and the road number sets lane and row, tweened while play or the guide
 * runs. When a group-0 cell meets a cell of another group, size and color decide which takes a
 * hit. At zero hp a non-player is destroyed, emitting eat_cell in group 1, while the player's
 * death calls GameOver.
 */
using UnityEngine;
using DG.Tweening;
public class GameCell : ObjectBase2d {
	public enum ColorType{
		None = 0,
		R = 1,
		G = 2,
		B = 4,
		Random = 8,
		Random2 = 16,
        RandomAll = 32,
        RG = 3, 
        RB = 5,
        GB = 6,
        RGB = 7,
    }
    /// <summary>
    /// Indices 0-2 are the primaries, 3-5 the pairs and 6 all three; RandomColor and
    /// Index2ColorType index this table.
    /// </summary>
    static ColorType[] index2ColorTypes = {
        ColorType.R,
        ColorType.G,
        ColorType.B,
        ColorType.RG,
        ColorType.RB,
        ColorType.GB,
        ColorType.RGB,
    };
    public ColorType colorType = ColorType.None;
    public int road;
    public int size = 1;
    public int group = 1;
    public int hp = 1;
	public float moveTime;
	private bool dead;
    int _road = -1;
    int _hp;

    public int Road
    {
        set { SetRoad(value); }
    }
    public int Size
    {
        set { SetSize(value); }
    }

	static public Color Type2Color(int t){
		return Type2Color ((ColorType)t);
	}
	static public Color Type2Color(ColorType c){
		// Each flag bit sets its channel to 1, so RB gives magenta (1, 0, 1) and the Random
		// markers give black.
		float r = (c & ColorType.R) == 0 ? 0 : 1;
		float g = (c & ColorType.G) == 0 ? 0 : 1;
		float b = (c & ColorType.B) == 0 ? 0 : 1;
		return new Color (r, g, b);
	}

    public static ColorType Index2ColorType(int i)
    {
        return index2ColorTypes[i];
    }
	public static ColorType RandomColor(ColorType t)
	{
		if (t == ColorType.Random) {
			// Random.Range with ints excludes the upper bound, so Random picks from R, G, B and
			// Random2 from RG, RB, GB.
			t = index2ColorTypes[Random.Range (0, 3)];
		} else if (t == ColorType.Random2) {
			t = index2ColorTypes[3 + Random.Range (0, 3)];
		} else if (t == ColorType.RandomAll)
        {
            t = index2ColorTypes[Random.Range(0, 7)];
        }
		return t;
	}
	public void SetColor(ColorType c){
		this.colorType = c;
		if (sprite) {
			sprite.material.color = Type2Color (c);
		} else {
			if (GetComponent<UnityEngine.UI.Image> ()) {
				GetComponent<UnityEngine.UI.Image> ().color = Type2Color (c);
			}
		}
		var trail = GetComponent<TrailRenderer> ();
		if (trail) {
			trail.startColor = Type2Color (c);
		}
	}
	public void SetRoad(int i){
        if (i == -2)
            return;
		// _road caches the applied lane so repeat calls do nothing; Reset clears it to force a
		// reapply.
		if (_road != i) {
			_road = i;
			this.road = i;
			// Road 4 with size 2 gives column 1 (x 0) and row 1 (y offset 300); columns 0 and 2
			// sit at -240 and 240.
			int x = road % 3;
			int y = road / 3;
			var pos = transform.GetLocalPosition ();
			pos.x = (x - 1) * 240;
			if (group == 0) {
				pos.y = y * 75 * size * 2;
			} else {
				pos.y += y * 75 * size * 2;
			}
			transform.DOKill ();
			if (GameBase.GameStarted || UIGuide.Guiding) {
				if (moveTime > 0) {
					if (!(transform is RectTransform)) {
						pos = pos.P2UVec3 ();
						transform.DOLocalMove (pos, moveTime);
					} else {
						// SetUpdate(true) runs the UI tween on unscaled time, so it still moves
						// when the time scale is zero.
						transform.DOLocalMove (pos, moveTime).SetUpdate (true);
					}
				} else {
					if (transform is RectTransform) {
						transform.localPosition = pos;
					} else {
						transform.SetLocalPosition (pos);
					}
				}
			} else {
				if (transform is RectTransform) {
					transform.localPosition = pos;
				} else {
					transform.SetLocalPosition (pos);
				}
			}
		}
	}
    public void SetSize(int i)
    {
        size = i;
        // Size 3 gives scale 1; size 2 gives a trail 1 wide that lasts 0.75 s.
        transform.localScale = Vector3.one * size / 3;
		var trail = GetComponent<TrailRenderer> ();
		if (trail) {
			trail.startWidth = size * 0.5f;
			trail.time = 0.25f + size * 0.25f;
		}
    }
	public void Reset(){
		transform.DOKill ();
		_road = -1;
		gameObject.SetActive (true);
		dead = false;
		if (coll) {
			coll.enabled = true;
		}
	}
	void OnHit(){
		hp--;
        if (LevelBase.active.isBoss && this.tag == "Boss")
        {
            Common.EmitEvent("hit_boss", this);
            App.UI.GetWindow<UIGame>().animMaskOver.Play();
            App.Sound.PlayEffect(SoundIndex.bossHit, null);
            // shake
            Common.Shake(0.05f, 50, 2, 0.2f);
        }
		if (hp > 0) {
			// _hp is hp at Init, so with 4 max hp the first hit leaves alpha 0.75.
			float ratio = (float)hp / _hp;
			if (sprite) {
				var c = sprite.material.color;
				c.a = ratio;
				sprite.material.color = c;
			}
			var trail = GetComponent<TrailRenderer> ();
			if (trail && sprite) {
				trail.startColor = sprite.material.color;
			}
			return;
		}
		var pos = transform.GetPosition();
		var ps = GameBase.active.CreateCell<ParticleSystem>("ball_explode", pos.x, pos.y);
		App.Sound.PlayEffect(SoundIndex.Boom, null);

		ParticleSystem.MainModule main = ps.main;
		main.startColor = Type2Color(colorType);
		main.startSize = size * main.startSize.constant;

		if (this.tag == "Player") {
			gameObject.SetActive (false);
			GameBase.active.GameOver ("1");
		} else {
            if (group == 1)
            {
                Common.EmitEvent("eat_cell", this);
            }
			Destroy (gameObject);
		}
		// Flagging dead and disabling the collider stop further contacts from hitting the cell
		// again before Destroy takes effect.
		dead = true;
		coll.enabled = false;
	}

	protected override void OnColl (GameObject go, int phase, bool trigger = false)
	{
		if (dead) {
			return;
		}
		var cell = go.GetComponent<GameCell>();
		if (cell && !cell.dead) {
			// Only the group-0 side resolves a contact, so each pair is settled once.
			if (cell.group != group && group == 0) {
                bool baby = size < cell.size;
                if (!baby)
                {
                    // type++ steps through 1, 2, 3 and 4, so RG is checked alongside R, G and B;
                    // an R cell is the baby against RG because it lacks G.
                    for (ColorType type = ColorType.R; type <= ColorType.B; type++)
                    {
                        if ((colorType & type) < (cell.colorType & type))
                        {
                            baby = true;
                            break;
                        }
                    }
                }
                if (baby)
                {
                    OnHit();
                }
                else
                {
                    cell.OnHit();
                    // Against a weaker cell, a non-player group-0 cell also takes a hit, while the
                    // player only deals one.
                    if (this.tag != "Player")
                    {
                        OnHit();
                    }
                }
			}
		}
	}

	protected override void Init(){
		base.Init ();
		// With no gravity, movement comes only from Speed, which is set from initSpeed.
		if (!rigid) {
			rigid = gameObject.AddComponent<Rigidbody2D> ();
			rigid.gravityScale = 0;
		}
		Speed = initSpeed;
		var trail = GetComponent<TrailRenderer> ();
		if (trail) {
			trail.sortingOrder = -1;
		}
		_hp = hp;
	}
	protected override void Active ()
	{
		base.Active ();
		if (size == -1) {
			// Size -1 means a random size from 1 to 3, and road -1 means a random lane from 0 to
			// 2.
			size = Random.Range (1, 4);
		}
		Size = size;
		if (colorType != ColorType.None) {
			colorType = RandomColor (colorType);
			SetColor (colorType);
		}
		if (road == -1) {
			road = Random.Range (0, 3);
		}
		Road = road;

        if(this.tag != "Player")
        {
            GameBase.active.AddCell(this.gameObject);
        }
	}
	protected override void Remove ()
	{
		base.Remove ();
        if(this.tag != "Player")
        {
            GameBase.active.RemoveCell(this.gameObject);
        }
		Destroy (rigid);
	}
}
