// Stand-in for UnityEngine's colliders (Collider, BoxCollider, Collider2D, BoxCollider2D, PolygonCollider2D); no simulation runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
    }

    public partial class BoxCollider : Collider
    {
    }

    public partial class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public partial class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

        public Vector2[] points { get { return (Vector2[])_paths[0].Clone(); } set { _paths[0] = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
    }
}
