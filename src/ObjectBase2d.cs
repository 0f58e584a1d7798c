/*
 * Caches the sprite, collider and body in Init and turns Unity's six 2D collision and trigger
 * callbacks into one OnColl call that subclasses override.
 */
using UnityEngine;

/// <summary>
/// 2D object with a sprite, collider and body; collision and trigger messages reach OnColl with
/// phase 0 enter, 1 stay, 2 exit.
/// </summary>
public class ObjectBase2d : BaseScript
{
    public Vector2 initSpeed;

    protected SpriteRenderer sprite;
    protected Collider2D coll;
    protected Rigidbody2D rigid;
    Vector2 assignedSpeed;

    public Vector2 AssignedSpeed { get { return assignedSpeed; } }

    public Vector2 Speed
    {
        // Stores the assigned value and sets the body's velocity. Init must have found a
        // Rigidbody2D first. Later physics changes to the velocity do not update AssignedSpeed.
        set { assignedSpeed = value; rigid.velocity = value; }
    }

    protected override void Init()
    {
        base.Init();
        sprite = GetComponent<SpriteRenderer>();
        coll = GetComponent<Collider2D>();
        rigid = GetComponent<Rigidbody2D>();
    }

    protected virtual void OnColl(GameObject go, int phase, bool trigger = false)
    {
    }

    void OnCollisionEnter2D(Collision2D c) { OnColl(c.gameObject, 0); }
    void OnCollisionStay2D(Collision2D c) { OnColl(c.gameObject, 1); }
    void OnCollisionExit2D(Collision2D c) { OnColl(c.gameObject, 2); }
    void OnTriggerEnter2D(Collider2D c) { OnColl(c.gameObject, 0, true); }
    void OnTriggerStay2D(Collider2D c) { OnColl(c.gameObject, 1, true); }
    void OnTriggerExit2D(Collider2D c) { OnColl(c.gameObject, 2, true); }
}
