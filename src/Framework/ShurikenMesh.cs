/*
 * Builds a frame mesh that covers the screen around an open centred rectangle, made of three
 * nested rectangles of four corners each and joined by two bands of quads. The inner ring's
 * corners are transparent and the rest are opaque, so vertex colours fade the inner band from
 * clear to solid.
 */
using UnityEngine;

// A soft fog over the screen edges: clear inside a centred area, the colour beyond a feathered border.
// Its Color (tint and opacity) is the material colour, so actions fade it.
public class ShurikenMesh : KGUI
{
    public float ScreenWidth;
    public float ScreenHeight;

    private MeshRenderer _renderer;

    public void Build(Vector3 center, Vector2 size, Color color, float feather)
    {
        Vector2 half = size * 0.5f;
        Vector2 feathered = half + new Vector2(feather, feather);
        // ScreenWidth and ScreenHeight are compared with half extents, so they act as half sizes,
        // and the Max keeps the outer ring outside the feathered one. Example: size (400, 300),
        // feather 50 and a 640 by 480 screen give rings (200, 150), (250, 200) and (640, 480).
        Vector2 screen = new Vector2(Mathf.Max(ScreenWidth, feathered.x), Mathf.Max(ScreenHeight, feathered.y));
        Vector2[] rings = { half, feathered, screen };

        var vertices = new Vector3[12];
        var colors = new Color[12];
        for (int ring = 0; ring < 3; ring++)
        {
            Vector2 r = rings[ring];
            vertices[ring * 4 + 0] = new Vector3(center.x - r.x, center.y - r.y, 0f);
            vertices[ring * 4 + 1] = new Vector3(center.x - r.x, center.y + r.y, 0f);
            vertices[ring * 4 + 2] = new Vector3(center.x + r.x, center.y + r.y, 0f);
            vertices[ring * 4 + 3] = new Vector3(center.x + r.x, center.y - r.y, 0f);
            for (int i = 0; i < 4; i++)
                colors[ring * 4 + i] = new Color(1f, 1f, 1f, ring == 0 ? 0f : 1f);
        }

        // Two bands of four sides, each side two triangles of three indices, make 48 indices;
        // nothing is laid inside ring 0, which leaves the centre open.
        var triangles = new int[2 * 4 * 6];
        int n = 0;
        for (int ring = 0; ring < 2; ring++)
        {
            for (int i = 0; i < 4; i++)
            {
                int a = ring * 4 + i, b = ring * 4 + (i + 1) % 4;
                int c = a + 4, d = b + 4;
                triangles[n++] = a; triangles[n++] = c; triangles[n++] = d;
                triangles[n++] = a; triangles[n++] = d; triangles[n++] = b;
            }
        }

        var mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = new Vector2[12];
        mesh.triangles = triangles;
        mesh.RecalculateBounds();

        gameObject.AddComponent<MeshFilter>().mesh = mesh;
        _renderer = gameObject.AddComponent<MeshRenderer>();
        _renderer.material = new Material(Shader.Find("Sprites/Default"));
        _renderer.sortingOrder = SortingOrder;
        _size = screen * 2f;
        // This is set after the renderer exists, so the override below reaches the material.
        Color = color;
        base.Load();
    }

    public override Color Color
    {
        get { return base.Color; }
        set
        {
            base.Color = value;
            if (_renderer != null)
                _renderer.material.color = value;
        }
    }
}
