// Stand-in for Unity's 2D physics (Collider2D, Rigidbody2D, Physics2D): box colliders, falling bodies that
// land on solid colliders, trigger and collision messages, and the circle and ray queries that the game
// calls. Not Unity's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A box of the given size around its object's position plus offset.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Every collider here is an axis-aligned box whose size and offset ignore the transform's
        /// rotation and scale, unlike Unity's BoxCollider2D, which follows both.
        /// </summary>
        public Vector2 size = new(1, 1);
        public Vector2 offset;
        internal Vector2 min => (Vector2)transform.position + offset - size * 0.5f;
        internal Vector2 max => (Vector2)transform.position + offset + size * 0.5f;
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        /// <summary>A force acts for one physics step of 0.02 s on a body of mass 1.</summary>
        public void AddForce(Vector2 force) => velocity += force * 0.02f;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f;
        static HashSet<(Collider2D, Collider2D)> touching = new(), overlapping = new();

        internal static void Forget()
        {
            touching.Clear();
            overlapping.Clear();
        }

        static bool Overlap(Collider2D a, Collider2D b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        static bool InMask(Collider2D c, int layerMask) => ((1 << c.gameObject.layer) & layerMask) != 0;

        static bool On(Collider2D c) => c && c.enabled && c.gameObject.activeInHierarchy;

        static List<Collider2D> Live() => Engine.All<Collider2D>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            var colliders = Live();
            var nowTouching = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                var frozen = body.constraints;
                body.velocity.x = frozen.HasFlag(RigidbodyConstraints2D.FreezePositionX) ? 0 : body.velocity.x;
                body.velocity.y = frozen.HasFlag(RigidbodyConstraints2D.FreezePositionY) ? 0 : body.velocity.y + Gravity * body.gravityScale * dt;
                var own = body.GetComponent<Collider2D>();
                float bottomBefore = own ? own.min.y : 0;
                body.transform.position += (Vector3)(body.velocity * dt);
                // Only a falling or resting body is stopped, and only on a collider's top, so a
                // body moving sideways or upward passes through solids, unlike Unity, which
                // resolves contacts on every side.
                if (!own || !own.enabled || own.isTrigger || body.velocity.y > 0) continue;
                // A falling body stops on top of a solid collider that it was above.
                foreach (var ground in colliders.Where(g => g.gameObject != body.gameObject && !g.isTrigger && Overlap(own, g) && bottomBefore >= g.max.y - 0.01f))
                {
                    body.transform.position += new Vector3(0, ground.max.y - own.min.y);
                    body.velocity.y = 0;
                    nowTouching.Add((own, ground));
                    if (!touching.Contains((own, ground)))
                    {
                        Engine.SendToObject(own.gameObject, "OnCollisionEnter2D", new Collision2D { collider = ground });
                        Engine.SendToObject(ground.gameObject, "OnCollisionEnter2D", new Collision2D { collider = own });
                    }
                }
            }
            touching = nowTouching;

            var nowOverlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Trigger pairs are found here whether or not either object has a Rigidbody2D,
                    // unlike Unity, which needs a body on at least one of the two to send trigger
                    // messages.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    nowOverlapping.Add((a, b));
                    if (overlapping.Contains((a, b)) || !On(a) || !On(b)) continue;
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
            // Only enter messages are sent: there is no OnCollisionStay2D, OnCollisionExit2D,
            // OnTriggerStay2D or OnTriggerExit2D, all of which Unity sends.
            overlapping = nowOverlapping;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Live().Where(c => InMask(c, layerMask) && Vector2.Distance(point, Closest(c, point)) <= radius).ToArray();

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            var found = OverlapCircleAll(point, radius, layerMask);
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        static Vector2 Closest(Collider2D c, Vector2 p) =>
            new(Math.Clamp(p.x, c.min.x, c.max.x), Math.Clamp(p.y, c.min.y, c.max.y));

        /// <summary>The nearest box that the ray enters within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = distance;
            foreach (var c in Live().Where(c => InMask(c, layerMask)))
            {
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, c.min.x, c.max.x, ref enter, ref exit)
                    && Slab(origin.y, direction.y, c.min.y, c.max.y, ref enter, ref exit) && enter <= nearest)
                {
                    nearest = enter;
                    hit = new RaycastHit2D { collider = c, point = origin + direction * enter };
                }
            }
            return hit;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0) return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
