// Stand-in for the Unity engine: 2D colliders by bounds/shape, OverlapPoint and trigger enter/exit found from overlaps each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        protected Vector2 center => transform.position;
        protected static Vector2 Vector2Scale(Vector3 s, Vector2 v) => new Vector2(s.x * v.x, s.y * v.y);
        public abstract Bounds bounds { get; }
        public virtual bool OverlapPoint(Vector2 point) => bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            // There is no offset field and rotation is ignored, so the box always sits square on
            // the transform position, unlike Unity.
            get { var s = transform.lossyScale; return new Bounds(center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        float worldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        public override Bounds bounds => new Bounds(center, new Vector3(2 * worldRadius, 2 * worldRadius, 0));
        public override bool OverlapPoint(Vector2 point) => (point - center).magnitude <= worldRadius;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        protected Vector2[] World() { var s = transform.lossyScale; var c = center; return points.Select(p => c + Vector2Scale(s, p)).ToArray(); }
        public override Bounds bounds
        {
            get
            {
                var w = World();
                float x0 = w.Min(p => p.x), x1 = w.Max(p => p.x), y0 = w.Min(p => p.y), y1 = w.Max(p => p.y);
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, transform.position.z), new Vector3(x1 - x0, y1 - y0, 0));
            }
        }
        public override bool OverlapPoint(Vector2 p)
        {
            var w = World();
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < (w[j].x - w[i].x) * (p.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public class EdgeCollider2D : PolygonCollider2D
    {
        public EdgeCollider2D() { points = new[] { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) }; }
        public override bool OverlapPoint(Vector2 point) => false;
    }

    /// <summary>
    /// Has no members; here its presence on an object or a parent only lets overlaps count for
    /// trigger messages.
    /// </summary>
    public class Rigidbody2D : Component { }

    public static class Physics2D
    {
        sealed class ByRef : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            public int GetHashCode((Collider2D, Collider2D) p) => HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2));
        }
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new ByRef());

        static IEnumerable<Collider2D> Active() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = ~0) =>
            Active().FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point));

        internal static void Clear() => touching.Clear();

        internal static void UpdateTriggers()
        {
            var cols = Active().ToArray();
            var bodies = cols.Select(c => (bool)c.attachedRigidbody).ToArray();
            var bounds = cols.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>(new ByRef());
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                    if ((cols[i].isTrigger || cols[j].isTrigger) && (bodies[i] || bodies[j]) && bounds[i].Intersects(bounds[j]))
                        now.Add((cols[i], cols[j]));
            foreach (var p in touching.Where(p => !now.Contains(p)).ToArray()) { touching.Remove(p); Notify(p, "OnTriggerExit2D"); }
            foreach (var p in now.Where(p => !touching.Contains(p)).ToArray()) { touching.Add(p); Notify(p, "OnTriggerEnter2D"); }
        }

        static void Notify((Collider2D a, Collider2D b) p, string message)
        {
            if (p.a) foreach (var mb in p.a.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, p.b);
            if (p.b) foreach (var mb in p.b.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, p.a);
        }
    }
}
