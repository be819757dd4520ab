/*
 * Builds a four-layer portrait on this GUI node. Load creates the skin, bottom, center and top
 * sprites from one atlas, then calls UpdateView to set each layer's colour or sprite, so
 * UpdateView needs Load to have run first. Any negative index falls back to the real player's
 * saved choice.
 */
using UnityEngine;

// The player's (or a region's) dictator portrait built from AvatarParts.
public class Avatar : KGUI
{
    private KSprite _skin;
    private KSprite _top;
    private KSprite _center;
    private KSprite _bottom;

    public override void Load()
    {
        Load(-1, -1, -1, -1);
    }

    public void Load(int skin, int top, int center, int bottom)
    {
        // The layers are stacked by their z offsets, not by creation order: skin is at 0 and top
        // at -0.3.
        _skin = CreatePart("Skin", 0f);
        _bottom = CreatePart("Bottom", -0.1f);
        _center = CreatePart("Center", -0.2f);
        _top = CreatePart("Top", -0.3f);
        UpdateView(skin, top, center, bottom);
        base.Load();
    }

    private KSprite CreatePart(string name, float z)
    {
        KSprite part = new GameObject(name).AddComponent<KSprite>();
        part.transform.parent = transform;
        part.transform.localPosition = new Vector3(0f, 0f, z);
        part.Load("Atlases/Gameplay/Gameplay", "AvatarFace");
        return part;
    }

    public void UpdateView(int skin, int top, int center, int bottom)
    {
        Alpha.Player player = Alpha.Player.RealPlayer;
        skin = skin < 0 ? player.AvatarSkinColor : skin;
        top = top < 0 ? player.AvatarTop : top;
        center = center < 0 ? player.AvatarCenter : center;
        bottom = bottom < 0 ? player.AvatarBottom : bottom;
        // Out-of-range indices clamp to the array ends. With five Top entries, 99 becomes 4; a -1
        // has already been replaced by the player's value.
        _skin.Color = Palette.SkinColors[Mathf.Clamp(skin, 0, Palette.SkinColors.Length - 1)];
        _top.SpriteName = AvatarParts.Top[Mathf.Clamp(top, 0, AvatarParts.Top.Length - 1)];
        _center.SpriteName = AvatarParts.Center[Mathf.Clamp(center, 0, AvatarParts.Center.Length - 1)];
        _bottom.SpriteName = AvatarParts.Bottom[Mathf.Clamp(bottom, 0, AvatarParts.Bottom.Length - 1)];
    }
}
