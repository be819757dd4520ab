// Stand-in for UnityEngine's colliders and rigid bodies (Collider, BoxCollider, Collider2D, BoxCollider2D, PolygonCollider2D,
// CircleCollider2D, Rigidbody(2D)) and simple Physics2D point queries; no simulation runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }

        /// <summary>Whether the world point lies inside the collider's shape (projected on the XY plane).</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector2 h = size / 2f;
                Bounds b = new Bounds(m.MultiplyPoint3x4(offset - h), Vector3.zero);
                b.Encapsulate(m.MultiplyPoint3x4(offset + h));
                b.Encapsulate(m.MultiplyPoint3x4(offset + new Vector2(h.x, -h.y)));
                b.Encapsulate(m.MultiplyPoint3x4(offset + new Vector2(-h.x, h.y)));
                return b;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            Vector2 d = (Vector2)local - offset;
            return Math.Abs(d.x) <= size.x / 2f && Math.Abs(d.y) <= size.y / 2f;
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ((Vector2)local - offset).sqrMagnitude <= radius * radius;
        }
    }

    public partial class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points { get { return (Vector2[])_paths[0].Clone(); } set { _paths[0] = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        public override Bounds bounds
        {
            get
            {
                Vector2[] all = _paths.SelectMany(p => p).ToArray();
                if (all.Length == 0) return base.bounds;
                Bounds b = new Bounds(transform.TransformPoint(all[0] + offset), Vector3.zero);
                foreach (Vector2 p in all) b.Encapsulate(transform.TransformPoint(p + offset));
                return b;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            bool inside = false;
            foreach (Vector2[] path in _paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > local.y) != (path[j].y > local.y) && local.x < (path[j].x - path[i].x) * (local.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
            return inside;
        }
    }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public void AddForce(Vector2 force) { }
        public void MovePosition(Vector2 position) { transform.position = new Vector3(position.x, position.y, transform.position.z); }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public void AddForce(Vector3 force) { }
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static partial class Physics2D
    {
        static IEnumerable<Collider2D> Live(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, -1); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return OverlapPointAll(point, layerMask).FirstOrDefault(); }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, -1); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return Live(layerMask).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, -1); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, -1); }

        /// <summary>Only a zero-length cast is answered (the point query that 2D touch picking does).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Collider2D c = OverlapPoint(origin, layerMask);
            return new RaycastHit2D { collider = c, point = origin };
        }
    }
}
