/*
 * Drops a gift box at the screen centre in front of the gameplay view. Tapping the box adds a
 * random number of star coins between the two gift constants, plays a coin sound and flips the box
 * out, then destroys the whole present.
 */
using UnityEngine;

/// <summary>
/// Gift of the brokers board: tapping it gives a few star coins
/// </summary>
public class BrokerPresent : KGUI
{
    private KSpriteButton _box;

    public override void Load()
    {
        transform.parent = Gameplay.Instance.transform;
        transform.position = Help.ScreenCenter + new Vector3(0, 0, -8);

        _box = new GameObject("GiftBox").AddComponent<KSpriteButton>();
        _box.transform.parent = transform;
        _box.transform.localPosition = Vector3.zero;
        _box.CollectionPath = "Atlases/Gameplay/Gameplay";
        _box.NormalSpritePath = "BrokerGift";
        _box.Load();
        _box.OnPressed += (sender, e) => Open();

        base.Load();
        Animations.DropDown(_box);
    }

    void Open()
    {
        // Disabled first, so a second tap cannot pay out again while the box flips away.
        _box.State = KButton.States.Disabled;

        // The +1 makes STARS_IN_GIFT_MAX itself a possible result, because Next takes an exclusive
        // upper bound.
        Alpha.Player.RealPlayer.StarCoins += Help.Random.Next(GameConst.STARS_IN_GIFT_MIN, GameConst.STARS_IN_GIFT_MAX + 1);
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase", false);

        Animations.HorizontalFlipOut(_box, 0, () => Destroy(gameObject));
    }
}
