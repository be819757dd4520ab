/*
 * Builds a quad mesh centered on its GameObject, adding a MeshFilter and MeshRenderer, and lets
 * size, color and sorting order change later. Build must run before Size or Color are set, since
 * both use the mesh and renderer it creates.
 */
using System;
using UnityEngine;

public class RectMesh : UnityObject
{
	#region Fields
	private MeshRenderer _meshRenderer;
	private Mesh _mesh;
	private Vector3[] _vertices;
	
	private int _sortingOrder;	
	
	private Vector2 _size;
	#endregion
		
	#region Properties

	public virtual int SortingOrder
	{
		set
		{
			// A sorting order set before Build is kept in the field and applied once the renderer
			// exists.
			if (gameObject.GetComponent<Renderer>() != null)
			{
				gameObject.GetComponent<Renderer>().sortingOrder = value;
			}
			_sortingOrder = value;
		}
		get
		{
			return _sortingOrder;
		}
	}

	public Vector2 Size
	{
		get
		{
			return _size;
		}
		set
		{
			_size = value;
			
			// Only positions change; uv and triangles stay valid because there are still four
			// vertices.
			_mesh.vertices = GenerateVertices();
			_mesh.RecalculateBounds();
		}
	}

	public Color Color
	{
		get
		{
			return _meshRenderer.material.color;
		}
		set
		{
			_meshRenderer.material.color = value;
		}
	}
	#endregion
	
	#region Methods
	private Mesh CreateMesh(float width, float height)
	{
		_size.x = width;
		_size.y = height;		

		_mesh = new Mesh();
		_mesh.name = "Mesh";

		_vertices = GenerateVertices();
		_mesh.vertices = _vertices;

		_mesh.colors = new Color[4] { Color.white, Color.white, Color.white, Color.white };

		// UVs follow the vertex order bottom-left, top-left, top-right, bottom-right; triangles
		// 0-1-2 and 0-2-3 cover the quad.
		_mesh.uv = new Vector2[4] { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1) };
		_mesh.triangles = new int[6] { 0, 1, 2, 0, 2, 3 };

		_mesh.RecalculateBounds();
		_mesh.RecalculateNormals();

		return _mesh;
	}

	private Vector3[] GenerateVertices()
	{
		// Size (2, 1) gives corners from (-1, -0.5) to (1, 0.5).
		return new Vector3[4] { new Vector3(-Size.x / 2, -Size.y / 2, 0), new Vector3(-Size.x / 2, Size.y / 2, 0), new Vector3(Size.x / 2, Size.y / 2, 0), new Vector3(Size.x / 2, -Size.y / 2, 0) };
	}

	public virtual void Build(Vector2 size, Color color)
	{
		Build (new Material(Shader.Find("Sprites/Default")), size, color);
	}
	
	public virtual void Build(Material material, Vector2 size, System.Nullable<Color> color = null)
	{
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		mf.mesh = CreateMesh(size.x, size.y);

		_meshRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		_meshRenderer.material = material;
		if (color != null)
		{
			_meshRenderer.material.color = color.Value;
			_meshRenderer.material.mainTexture = Help.GetTexture();
		}

		_meshRenderer.sortingOrder = SortingOrder;
	}
	#endregion
}
