// Stand-in for Unity's 2D physics: boxes without gravity or forces, Linecast, OverlapPointAll and
// the trigger and collision messages sent after each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A box centred on its object, scaled by the object's scale.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal Vector3 center => transform.position;
        internal Vector2 extents => new Vector2(Math.Abs(size.x * transform.lossyScale.x) / 2, Math.Abs(size.y * transform.lossyScale.y) / 2);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Boxes() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        /// <summary>The first box on a layer in the mask met going from start to end.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            Collider2D first = null;
            float nearest = float.MaxValue;
            foreach (var box in Boxes().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                float enter = 0, exit = 1;
                if (Clip(start.x, end.x - start.x, box.center.x, box.extents.x, ref enter, ref exit)
                    && Clip(start.y, end.y - start.y, box.center.y, box.extents.y, ref enter, ref exit)
                    && enter < nearest)
                {
                    nearest = enter;
                    first = box;
                }
            }
            return new RaycastHit2D { collider = first };
        }

        /// <summary>Narrows enter..exit to the part of start + t × delta that lies within extent of center.</summary>
        static bool Clip(float start, float delta, float center, float extent, ref float enter, ref float exit)
        {
            if (delta == 0)
                return Math.Abs(start - center) <= extent;
            float t1 = (center - extent - start) / delta, t2 = (center + extent - start) / delta;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Boxes().Where(c => Math.Abs(point.x - c.center.x) <= c.extents.x && Math.Abs(point.y - c.center.y) <= c.extents.y).ToArray();

        static bool Overlap(Collider2D a, Collider2D b) =>
            Math.Abs(a.center.x - b.center.x) < a.extents.x + b.extents.x && Math.Abs(a.center.y - b.center.y) < a.extents.y + b.extents.y;

        /// <summary>Enter on the first step two boxes of different objects overlap, Stay after, Exit on the first step apart.</summary>
        internal static void Step()
        {
            var boxes = Boxes();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length; j++)
                    if (boxes[i].gameObject != boxes[j].gameObject && Overlap(boxes[i], boxes[j]))
                        now.Add((boxes[i], boxes[j]));
            var before = contacts;
            contacts = now;
            foreach (var pair in now)
                Notify(pair, before.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in before.Where(p => !now.Contains(p)))
                Notify(pair, "Exit");
        }

        static void Notify((Collider2D, Collider2D) pair, string phase)
        {
            Tell(pair.Item1, pair.Item2, phase);
            Tell(pair.Item2, pair.Item1, phase);
        }

        /// <summary>OnTrigger…2D(other) when either box is a trigger, else OnCollision…2D with the other object.</summary>
        static void Tell(Collider2D self, Collider2D other, string phase)
        {
            if (self.isTrigger || other.isTrigger)
                PlayerLoop.Send(self.gameObject, "OnTrigger" + phase + "2D", other);
            else
                PlayerLoop.Send(self.gameObject, "OnCollision" + phase + "2D", new Collision2D { gameObject = other.gameObject });
        }
    }
}
