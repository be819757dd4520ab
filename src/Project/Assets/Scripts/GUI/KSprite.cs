/*
 * Shows a single tk2d sprite from a named sprite collection loaded from Resources. The base class
 * stores any sorting order, layer and colour set before loading, and Load(collection, sprite)
 * copies them onto the sprite. After that, the setters push changes straight to the sprite.
 * Loading needs a collection and a sprite name, because the parameterless Load throws.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSprite")]
public class KSprite : KGUI
{
    private tk2dSprite _sprite;
    private string _spriteName;

    public string CollectionPath;
    public bool MakeBoxCollider;
    public bool CalculateNormals;

    public string SpriteName
    {
        get
        {
            return _spriteName;
        }

        set
        {
            // Changing the name after loading reloads the collection and swaps the sprite in
            // place; before loading, the name is only stored for Load.
            _spriteName = value;
            if (_isLoaded && Sprite != null)
            {
                var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                Sprite.SetSprite(data, _spriteName);
            }
        }
    }

    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }

        set
        {
            base.SortingOrder = value;
            if (_isLoaded)
                Sprite.SortingOrder = value;
        }
    }

    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
            if (_isLoaded)
                Sprite.gameObject.layer = value;
        }
    }

    public virtual tk2dBaseSprite Sprite
    {
        get
        {
            return _sprite;
        }
    }

    /// <summary>
    /// Reloads using the current CollectionPath and SpriteName, and needs the sprite that Load
    /// created.
    /// </summary>
    public void ReloadSprite()
    {
        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        Sprite.SetSprite(data, SpriteName);
    }

    public override void Load()
    {
        throw new System.NotSupportedException(gameObject.name + ": Loading KSprite without parameters doesn't supported!");
    }

    public virtual void Load(string collection, string sprite)
    {
        CollectionPath = collection;
        // The sprite doesn't exist yet here, so the setter only stores the name.
        SpriteName = sprite;
        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(data, SpriteName);
        _sprite.SortingOrder = SortingOrder;
        _sprite.gameObject.layer = Layer;
        _sprite.color = Color;

        // Normals are recalculated on the MeshFilter's mesh, so the object must have a MeshFilter
        // when this flag is set.
        if (CalculateNormals)
        {
            var customMesh = gameObject.GetComponent<MeshFilter>().mesh;
            customMesh.RecalculateNormals();
        }

        if (MakeBoxCollider)
            gameObject.AddComponent<BoxCollider2D>();

        base.Load();
    }

    /// <summary>
    /// Size comes from the sprite bounds, so it follows the sprite and its scale and can't be set.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            return Sprite.GetBounds().size;
        }
        set
        {
            throw new System.NotImplementedException("You can not set a KSprite size!");
        }
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            if (_isLoaded)
                Sprite.color = value;
        }
    }

    public KSprite Clone()
    {
        // The copy gets the same parent, local position and layer and loads the same sprite.
        // Sorting order, colour and the collider and normals flags are not carried over.
        var copy = new GameObject(gameObject.name + "Copy").AddComponent<KSprite>();
        copy.Layer = Layer;
        copy.transform.parent = transform.parent;
        copy.transform.localPosition = transform.localPosition;
        copy.Load(CollectionPath,
                           SpriteName);
        return copy;
    }
}
