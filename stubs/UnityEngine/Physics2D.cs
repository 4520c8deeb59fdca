// Stand-in for the Unity engine: 2D colliders as axis-aligned boxes, trigger contacts, raycasts,
// rigidbody motion and particle hits, written from the scripts that call them and shared/ENGINE.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public bool isTrigger;

        internal Rect Bounds
        {
            get
            {
                // The box ignores the transform's rotation and scale, while Unity's BoxCollider2D
                // turns and scales with it.
                Vector3 p = transform.position;
                return new Rect(p.x + offset.x - size.x / 2, p.y + offset.y - size.y / 2, size.x, size.y);
            }
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<T> Active<T>() where T : Component =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).Where(c => !(c is Behaviour b) || b.enabled);

        /// <summary>With a zero direction, hits the first enabled collider that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored for every value, while Unity casts along it.
            var hit = Active<Collider2D>().FirstOrDefault(c =>
            {
                Rect b = c.Bounds;
                return origin.x >= b.xMin && origin.x <= b.xMax && origin.y >= b.yMin && origin.y <= b.yMax;
            });
            return new RaycastHit2D { collider = hit };
        }

        internal static void Step(float dt)
        {
            // Kinematic bodies fall under gravity here too, while Unity applies gravity only to
            // Dynamic bodies.
            foreach (var rb in Active<Rigidbody2D>().Where(r => r.bodyType != RigidbodyType2D.Static).ToList())
            {
                rb.velocity += Vector2.down * (9.81f * rb.gravityScale * dt);
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }

            // Each collider's box is read once a step, sorted by its left edge for the sweep.
            var boxes = Active<Collider2D>().Select(c => (collider: c, bounds: c.Bounds)).OrderBy(box => box.bounds.xMin).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                var (first, a) = boxes[i];
                for (int j = i + 1; j < boxes.Count && boxes[j].bounds.xMin <= a.xMax; j++)
                {
                    var (second, b) = boxes[j];
                    if (b.yMin > a.yMax || a.yMin > b.yMax || !(first.isTrigger || second.isTrigger)) continue;
                    var pair = first.id < second.id ? (first, second) : (second, first);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            }
            // Only pairs that begin touching get a message, while Unity also sends OnTriggerStay2D
            // and OnTriggerExit2D.
            touching = now;
            foreach (var (a, b) in entered)
            {
                Host.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                Host.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
            }

            foreach (var ps in Active<ParticleSystem>().Where(p => p.isEmitting).ToList())
            {
                Vector3 p = ps.transform.position;
                Transform root = ps.transform.root;
                var below = boxes.Where(box => box.collider.transform.root != root && box.bounds.xMin <= p.x && box.bounds.xMax >= p.x && box.bounds.yMax <= p.y)
                    .OrderByDescending(box => box.bounds.yMax).FirstOrDefault().collider;
                if (below != null) Host.SendToObject(below.gameObject, "OnParticleCollision", ps.gameObject);
            }
        }
    }

    public class ParticleSystem : Component
    {
        bool playing, emitting = true;

        public bool isEmitting => playing && emitting;
        public EmissionModule emission => new EmissionModule { system = this };
        public void Play() => playing = true;

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }
}
