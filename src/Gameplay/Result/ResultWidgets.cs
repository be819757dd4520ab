/*
 * Two widgets built in code. FriendControl draws a framed leaderboard entry with the turns score
 * below it and a fixed size for layout. ContextButton is a sprite button with a localized caption
 * that it can read again later.
 */
using System;
using Alpha;
using UnityEngine;

// One friend (or the player) on the result screen's leaderboard: picture and turns ruled.
public class FriendControl : KGUI
{
    private KSprite _frame;
    private KText _score;
    private int _turns;

    public int Turns
    {
        get { return _turns; }
    }

    public void Load(Texture2D picture, int score, bool isPlayer, bool first)
    {
        _turns = score;
        _frame = new GameObject("Picture").AddComponent<KSprite>();
        _frame.transform.parent = transform;
        _frame.transform.localPosition = Vector3.zero;
        // The player's own entry is green even when it is first. Otherwise the first entry is gold
        // and the rest are white.
        _frame.Color = isPlayer ? Palette.MoneyGreen : (first ? Palette.Gold : Color.white);
        _frame.Load("Atlases/Dialogs/Dialogs", "AvatarBack");
        _score = new GameObject("Score").AddComponent<KText>();
        _score.transform.parent = transform;
        _score.transform.localPosition = new Vector3(0f, -60f, -0.1f);
        _score.FontPath = "Fonts/Rodchenko";
        _score.FontSize = 30;
        _score.Color = Palette.AlmostBlack;
        _score.Text = score.ToString();
        _score.Load();
        base.Load();
    }

    public override Vector2 Size
    {
        // A constant 100 by 140, whatever the picture or score text.
        get { return new Vector2(100f, 140f); }
    }

    public void AnimateIn(float delay)
    {
        // Flips in vertically after the given delay, so several entries can be staggered.
        Animations.VerticalFlipIn(this, delay);
    }
}

// A round icon button with a caption under it (result screen "Menu", main-menu pages).
public class ContextButton : KSpriteButton
{
    private KText _caption;
    private string _textKey;

    public void Load(string iconSprite, string textKey)
    {
        // The key is kept, not only the text, so UpdateView can look it up again in the current
        // language.
        _textKey = textKey;
        CollectionPath = "Atlases/Gameplay/Gameplay";
        NormalSpritePath = iconSprite;
        Load();
        _caption = new GameObject("Caption").AddComponent<KText>();
        _caption.transform.parent = transform;
        _caption.transform.localPosition = new Vector3(0f, -60f, -0.1f);
        _caption.FontPath = "Fonts/MyriadPro";
        _caption.FontSize = 26;
        _caption.Color = Palette.AlmostBlack;
        _caption.Text = LangLibrary.GetText(textKey);
        _caption.Load();
    }

    // The caption again in the current language.
    public void UpdateView()
    {
        _caption.Text = LangLibrary.GetText(_textKey);
    }
}
