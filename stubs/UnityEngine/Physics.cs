// Stand-in for the engine's physics: box colliders and the trigger overlaps between them.
// Each frame before Update, boxes on active objects are taken as world-space axis-aligned bounds of
// their transformed corners; a pair that starts to overlap, with a trigger among them, sends
// OnTriggerEnter(other) to the scripts of both objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Physics.Box WorldBounds() { return default; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Physics.Box WorldBounds()
        {
            Vector3 h = size * 0.5f;
            Physics.Box b = default;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
                b.Add(transform.TransformPoint(corner), i == 0);
            }
            return b;
        }
    }

    public static partial class Physics
    {
        internal struct Box
        {
            Vector3 min, max;

            public void Add(Vector3 p, bool first)
            {
                min = first ? p : new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = first ? p : new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }

            public bool Intersects(Box o)
            {
                return min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
            }
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Engine.Resetting += () => touching = new HashSet<(Collider, Collider)>();
        }

        internal static void Step()
        {
            Collider[] live = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    if (!a.WorldBounds().Intersects(b.WorldBounds())) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    // Only OnTriggerEnter is sent, and no Rigidbody is needed; Unity needs one on
                    // a pair for trigger messages and also sends OnTriggerStay and OnTriggerExit.
                    Engine.SendMessageTo(a.gameObject, "OnTriggerEnter", b);
                    Engine.SendMessageTo(b.gameObject, "OnTriggerEnter", a);
                }
            }
            touching = now;
        }
    }
}
