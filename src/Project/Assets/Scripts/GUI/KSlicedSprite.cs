/*
 * Creates a tk2d sliced sprite for the KSprite interface: Load adds it from a Resources collection
 * and copies inherited settings onto it, then Sprite, Size, Anchor and SetBorder forward to it.
 * _sprite stays null until Load runs, so those members need Load first.
 */
using UnityEngine;

public class KSlicedSprite : KSprite
{
    private tk2dSlicedSprite _sprite;

    public override tk2dBaseSprite Sprite
    {
        get
        {
            return _sprite;
        }
    }

    public override Vector2 Size
    {
        get
        {
            return _sprite.dimensions;
        }
        set
        {
            _sprite.dimensions = value;
        }
    }

    public void SetBorder(float left, float bottom, float right, float top)
    {
        _sprite.SetBorder(left, bottom, right, top);
    }

    public tk2dBaseSprite.Anchor Anchor
    {
        get
        {
            return _sprite.anchor;
        }
        set
        {
            _sprite.anchor = value;
        }
    }

    public override void Load(string collection, string sprite)
    {
        CollectionPath = collection;
        SpriteName = sprite;
        // The as-cast gives null if the asset at CollectionPath isn't a tk2dSpriteCollectionData.
        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        _sprite.SetSprite(data, SpriteName);
        // Sorting order, layer and colour are read from the inherited properties here, so values
        // set before Load are applied.
        _sprite.SortingOrder = SortingOrder;
        _sprite.gameObject.layer = Layer;
        _sprite.color = Color;
        // Each Load resets the anchor to MiddleCenter; set Anchor afterwards to change it.
        _sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        if (CalculateNormals)
        {
            var customMesh = gameObject.GetComponent<MeshFilter>().mesh;
            customMesh.RecalculateNormals();
        }

        if (MakeBoxCollider)
            gameObject.AddComponent<BoxCollider2D>();

        _isLoaded = true;
    }
}
