// Stand-in for the Unity engine's 2D physics: bodies moved by their velocity, overlapping boxes sent as collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Gravity is not simulated (the game's bodies use gravityScale 0).
    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 v;
        bool sleeping;
        public float gravityScale = 1;
        public Vector2 velocity { get { return v; } set { v = value; sleeping = false; } }
        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.p)
                {
                    var r = t.go.GetComponent<Rigidbody2D>();
                    if (!(r is null)) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public static partial class Engine
    {
        // touching pairs (lower instance id first) and whether each is a trigger contact
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static void Physics2DStep()
        {
            foreach (Rigidbody2D b in Object.FindObjectsOfType<Rigidbody2D>())
                if (!b.IsSleeping()) b.transform.position += (Vector3)(b.velocity * Time.fixedDeltaTime);
            BoxCollider2D[] cs = Object.FindObjectsOfType<BoxCollider2D>();
            Rigidbody2D[] bodies = cs.Select(c => c.Body).ToArray();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    BoxCollider2D a = cs[i], b = cs[j];
                    if (ReferenceEquals(bodies[i], bodies[j]) || !Overlap(a, b)) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    // Non-trigger contacts only send messages here: nothing stops or separates the
                    // bodies, unlike Unity's 2D solver.
                    now[(a, b)] = contacts.TryGetValue((a, b), out bool trigger) ? trigger : a.isTrigger || b.isTrigger;
                }
            var old = contacts;
            contacts = now;
            foreach (var kv in now) Contact(kv.Key, kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
            // A pair ended by a destroy sends no Exit.
            foreach (var kv in old) if (!now.ContainsKey(kv.Key) && kv.Key.Item1.go.Live && kv.Key.Item2.go.Live) Contact(kv.Key, kv.Value, "Exit");
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 ca = a.transform.TransformPoint(a.offset), cb = b.transform.TransformPoint(b.offset);
            Vector2 ea = Extents(a), eb = Extents(b);
            // Both boxes stay aligned with the world axes here; Unity's BoxCollider2D turns with
            // its transform's rotation.
            return Math.Abs(ca.x - cb.x) < ea.x + eb.x && Math.Abs(ca.y - cb.y) < ea.y + eb.y;
        }

        static Vector2 Extents(BoxCollider2D c)
        {
            Vector3 s = c.transform.lossyScale;
            return new Vector2(Math.Abs(c.size.x * s.x), Math.Abs(c.size.y * s.y)) / 2;
        }

        static void Contact((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            Hit(pair.Item1, pair.Item2, trigger, phase);
            Hit(pair.Item2, pair.Item1, trigger, phase);
        }

        // To every component of the collider's object, enabled or not, as the engine does.
        static void Hit(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!self.go.Live || !self.go.activeInHierarchy) return;
            var args = new object[] { trigger ? other : (object)new Collision2D { gameObject = other.go } };
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            foreach (Component c in self.go.comps.ToArray()) Send(c, name, args);
        }
    }
}
