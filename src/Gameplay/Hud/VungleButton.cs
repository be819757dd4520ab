using UnityEngine;

// "Watch a video for money" button under the money counter.
public class VungleButton : KSpriteButton
{
    public override void Load()
    {
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = "VungleButton";
        base.Load();
    }
}
