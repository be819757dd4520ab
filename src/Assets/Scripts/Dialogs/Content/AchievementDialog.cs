/*
 * Builds and shows a pop-up for an earned achievement. Show creates the game object and calls
 * Load, which builds a tinted back sprite. On it sit a vertical stack of title, achievement art,
 * caption, description and share button, plus a close button near the top-right corner. AnimateIn
 * scales the back to full size, then spawns a confetti particle effect at the art, and OnDestroy
 * moves that effect to layer 0. The share button captures the dialog's content area as a
 * screenshot and hands it, with the description text, to the native share dialog.
 */
using System;
using UnityEngine;

public class AchievementDialog : BaseAnimationDialog
{
    /// <summary>
    /// Vertical margin given to the stack panel in Load.
    /// </summary>
    public const int TOP_BOTTON_MARGIN = 20;
    public const int LEFT_RIGHT_MARGIN = 16;

    #region Fields
    protected StackPanel _panel;
    private KSlicedSprite _back;
    private KText _title;
    private KSpriteButton _close;
    private KSprite _icon;
    private KText _text;
    private KText _description;
    private SocialButton _shareButton;
    private Rect _scrRect;
    private GameObject _confetti;
    #endregion Fields

    #region Overrides
    /// <summary>
    /// Returns the back sprite's size, which Load sets to the dialog width and the panel height
    /// plus 90 units, so it is only meaningful after Load.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            return _back.Size;
        }
    }

    /// <summary>
    /// Load runs first, then the optional close handler is attached and the achievement sound clip
    /// is assigned to openSfx.
    /// </summary>
    public static AchievementDialog Show(Achievement achievement, DialogHandler onClose = null)
    {
        AchievementDialog dialog = new GameObject("Achievement").AddComponent<AchievementDialog>();
        dialog.Load(achievement);
        if (onClose != null)
        {
            dialog.OnCloseHandler += onClose;
        }
        dialog.openSfx = SoundManager.Instance.GetClip("Audio/SFX/achievement");
        return dialog;
    }

    private void Load(Achievement achievement)
    {
        gameObject.layer = Layers.Dialog1;
        // Every width below comes from this. On a 1000-unit-wide screen the dialog is 900 wide and
        // the caption and description wrap at 765.
        float dialogWidth = Help.ScreenSize.x * 0.9f;
        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.gameObject.layer = Layers.Dialog1;
        _back.Color = Palette.Rate;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _panel = new GameObject("Panel").AddComponent<StackPanel>();
        _panel.transform.parent = _back.transform;
        _panel.transform.localPosition = new Vector3(0, 0, -0.1f);
        _panel.Layer = Layers.Dialog1;
        _panel.Margin = TOP_BOTTON_MARGIN;
        _panel.Offset = 40;
        _panel.ZOffset = -0.02f;
        _panel.Load();

        _title = new GameObject("Title").AddComponent<KText>();
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Color.white;
        _title.Text = LangLibrary.GetText("Achievement.NewTitle");
        _title.Load();
        _panel.AddChild(_title, -1);

        _icon = new GameObject("Art").AddComponent<KSprite>();
        _icon.Load("Atlases/Achievements/Achievements", achievement.Name);
        _panel.AddChild(_icon, -1);

        _text = new GameObject("Text").AddComponent<KText>();
        _text.FontPath = "Fonts/Rodchenko";
        _text.FontSize = 30;
        _text.Color = Color.black;
        _text.Text = LangLibrary.GetText(achievement.Caption);
        _text.MaxWidth = dialogWidth * 0.85f;
        _text.Load();
        _panel.AddChild(_text, -1);

        _description = new GameObject("Text").AddComponent<KText>();
        _description.FontPath = "Fonts/MyriadPro";
        _description.FontSize = 30;
        _description.Color = Color.white;
        // The localized description is a format string whose placeholder receives the achievement
        // count formatted as money. The share callback builds the same string again.
        _description.Text = string.Format(LangLibrary.GetText(achievement.Desctiption), Help.FormatMoney(achievement.Count));
        _description.MaxWidth = dialogWidth * 0.85f;
        _description.Load();
        _panel.AddChild(_description, -1);

        _shareButton = new GameObject("Share").AddComponent<SocialButton>();
        _shareButton.FontPath = "Fonts/MyriadPro";
        _shareButton.FontSize = 30;
        _shareButton.Text = LangLibrary.GetText("Result.Share");
        _shareButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _shareButton.NormalSpritePath = "Rect";
        _shareButton.NormalColor = Palette.Facebook;
        _shareButton.Load();
        _shareButton.Size = DialogButton.SIZE;
        _shareButton.OnPressed += delegate
        {
            // Waiting stays true until the screenshot callback has passed the texture to the share
            // dialog.
            _shareButton.Waiting = true;
            // The rect spans the central 80% of the screen minus 2 units per side: on a 1000-wide
            // screen, x is 102 and width is 796. Its bottom is 20 units below the description's
            // lower edge. The height is chosen so the top lands 20 units above the icon's upper
            // edge: bottom plus height equals icon y plus half the icon height plus 20.
            _scrRect = new Rect(Help.ScreenSize.x * 0.1f + 2, _description.transform.position.y - _description.Size.y * 0.5f - 20, Help.ScreenSize.x * 0.8f - 4, _icon.transform.position.y - _description.transform.position.y + (_icon.Size.y + _description.Size.y) * 0.5f + 40);
            Alpha.SceneController.Instance.TakeScreenshot(Alpha.ViewType.World, _scrRect, tex =>
            {
                Hive.NativeDialogs.ShareDialog.Show(string.Format(LangLibrary.GetText(achievement.Desctiption), Help.FormatMoney(achievement.Count)), tex);
                _shareButton.Waiting = false;
            });
        };
        _panel.AddChild(_shareButton, -1);

        // Sort lays out the children. The 20-unit lifts of the title and description come after
        // it, so they are applied on top of the sorted positions.
        _panel.transform.Translate(0, -10, 0);
        _panel.Sort();
        _title.transform.Translate(0, 20, 0);
        _description.transform.Translate(0, 20, 0);
        // The back is 90 units taller than the sorted panel to leave padding above and below it.
        _back.Size = new Vector2(dialogWidth, _panel.Size.y + 40 + 50);
        _close = new GameObject("CloseButton").AddComponent<KSpriteButton>();
        _close.transform.parent = _back.transform;
        _close.gameObject.layer = Layers.Dialog1;
        _close.CollectionPath = "Atlases/Gameplay/Gameplay";
        _close.NormalSpritePath = "CloseButton";
        _close.Load();
        _close.OnPressed += delegate { OnCloseHandler(DefaultCloseAnswer); };
        // Placed relative to the back's centre. With a 900-wide dialog and an 80-wide button, x is
        // 450 - 25 - 80 = 345. y is half the panel height plus 20, minus the button height.
        _close.transform.localPosition = new Vector3(dialogWidth * 0.5f - 25 - _close.Size.x, _panel.Size.y * 0.5f + 20 - _close.Size.y, -0.1f);
    }

    /// <summary>
    /// Scales the back to 1 over 0.7 seconds with exponential ease-out before anything else runs.
    /// Only then is confetti created at the icon, 3 units further along z. After a further 0.5
    /// seconds the confetti moves 25 units toward negative z.
    /// </summary>
    public override void AnimateIn()
    {
        _back.RunAction(new Alpha.ActionSequence(new Alpha.ActionFiniteTime[] {
            new Alpha.ActionEaseExponentialOut(new Alpha.ActionScaleTo(1f, 0.7f, Alpha.Axes.All)),
            new Alpha.ActionCallFunc(fu => {
                _confetti = Instantiate(Resources.Load<GameObject>("Particles/Confetti"));
                _confetti.transform.position = _icon.transform.position + new Vector3(0, 0, 3);
                Alpha.RuntimeTools.SetLayer(_confetti, Layers.Dialog1, true);
            }),
            new Alpha.ActionDelay(0.5f),
            new Alpha.ActionCallFunc(fu => {
                _confetti.transform.Translate(0, 0, -25);
            })
        }));
        base.AnimateIn();
    }

    /// <summary>
    /// The confetti is instantiated without a parent, so destroying the dialog does not destroy it.
    /// Here it and its children are moved to layer 0, Unity's Default layer.
    /// </summary>
    protected override void OnDestroy()
    {
        if (_confetti != null)
        {
            Alpha.RuntimeTools.SetLayer(_confetti, 0, true);
        }
        base.OnDestroy();
    }
    #endregion Overrides
}
