// Where a PolygonMesh keeps its colour: in the mesh's vertex colours or in its own material.
public enum PolygonColorMode
{
    Vertex,
    Material
}
