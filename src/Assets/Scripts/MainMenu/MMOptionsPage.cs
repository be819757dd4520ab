/*
 * Builds the main-menu settings page when the component wakes. The page has a header with an icon,
 * a back button, a horizontal carousel of language flags and an audio control. Below them is a
 * column of Facebook, restore-purchases, reset-hints and graphics-quality buttons. Awake creates
 * every widget first and then calls UpdateText, which re-reads all localized labels; each
 * language-flag press calls UpdateText again. All flags share one selector sprite, which is
 * reparented under the flag for the stored or last chosen language. The quality and Facebook
 * buttons change their text and look through a horizontal-flip animation and stay disabled until
 * the flip finishes.
 */
using Alpha;
using Facebook.Unity;
using Hive.InAppPurchases;
using SmartLocalization;
using UnityEngine;

public class MMOptionsPage : MMPage
{
    private KText _title;
    private ContextButton _backButton;
    /// <summary>
    /// Holds one flag button per language in the order given to AddChilds; the index of the flag
    /// that holds the selector sprite becomes the carousel selection.
    /// </summary>
    private CarrouselListBox _languages;
    private AudioControl _audioControl;
    private KSlicedButton _btnRestoreIap;
    private KSlicedButton _btnResetHints;
    private KSlicedButton _btnQuality;
    private KSlicedButton _btnFb;
    /// <summary>
    /// The single marker shared by every flag. Its parent transform is what records which flag is
    /// selected, and Awake reads it back to set the carousel position.
    /// </summary>
    private KSprite _selectorSprite;

    private void Awake()
    {
        // The title is created with the plain text here; UpdateText later replaces it with the
        // upper-cased version.
        _title = CreateHeader(LangLibrary.GetText("Settings.Title"));
        KSprite icon = new GameObject("PageIcon").AddComponent<KSprite>();
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel, -1f);
        icon.Load("Atlases/MainMenu/MainMenu", "Settings");

        _backButton = CreateBackButton();
        _backButton.OnPressed += (sender, e) => _mm.SwithToPage(MainMenuPages.General);

        // guiItemLevel moves down the page for the carousel and audio control. guiLayoutLevel
        // starts at 230 and grows by each button's height plus 20. With buttonSize's height of 75,
        // the buttons sit at 230, 325, 420 and 515.
        var guiItemLevel = _guiHeaderLevel - 100f;
        var guiLayoutLevel = 230f;

        // The selector starts hidden and unparented; LangButton parents it under the flag matching
        // the player's language, or under the pressed flag.
        _selectorSprite = new GameObject("CurrentLocale").AddComponent<KSprite>();
        _selectorSprite.Load("Atlases/MainMenu/MainMenu", "CurrentLocale");
        _selectorSprite.ActionsLocalMode = true;
        _selectorSprite.Visible = false;

        _languages = new GameObject("Languages").AddComponent<CarrouselListBox>();
        _languages.transform.parent = transform;
        _languages.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiItemLevel, 0f);
        _languages.ColliderSize = new Vector2(Help.TargetScreenSize.x - 100f, 130f);
        _languages.ScaleStep = 0f;
        _languages.ScaleToAlpha = 0f;
        // The 110-unit spacing also decides below whether the flags overflow the screen and need
        // arrows.
        _languages.DistanceStep = 110f;
        _languages.ChildsZMargin = -1f;
        _languages.ScaleStep = 0.1f;
        _languages.Load();
        // The first argument is the sprite and GameObject name. The second is the language code
        // that is stored on the player and passed to LanguageManager, so Chinese uses the sprite
        // "zh" but the code "zh-CHS".
        _languages.AddChilds(
            LangButton("fr", "fr"),
            LangButton("pt", "pt"),
            LangButton("es", "es"),
            LangButton("ru", "ru"),
            LangButton("de", "de"),
            LangButton("en", "en"),
            LangButton("ja", "ja"),
            LangButton("zh", "zh-CHS"),
			LangButton("tr", "tr")
        );

        // Finds the flag that LangButton placed the selector under and centers the carousel on it.
        // If no flag matches the stored language, no selection is set and the loop ends without
        // effect.
        for (var i = 0; i < _languages.Count; i++)
        {
            if (_selectorSprite.transform.parent != _languages[i].transform)
                continue;

            _languages.SetSelection(i);
            _languages.CorrectSelection();
            break;
        }

        // With nine flags the row needs 9 × 110 = 990 units. If the target screen is narrower,
        // edge arrows are drawn as a scroll hint. Otherwise every flag fits, so carousel
        // interaction is switched off.
        if (Help.TargetScreenSize.x < _languages.DistanceStep * _languages.Count)
        {
            KSprite rArrow = new GameObject("rArrow").AddComponent<KSprite>();
            rArrow.transform.parent = transform;
            rArrow.transform.localPosition = new Vector3(Help.TargetScreenSize.x - 20f, _languages.transform.localPosition.y);
            rArrow.Load("Atlases/MainMenu/MainMenu", "Arrow");

            KSprite lArrow = new GameObject("lArrow").AddComponent<KSprite>();
            lArrow.transform.parent = transform;
            lArrow.transform.localPosition = new Vector3(20f, _languages.transform.localPosition.y);
            lArrow.Load("Atlases/MainMenu/MainMenu", "Arrow");
            // The left arrow reuses the right-pointing sprite, mirrored by a negative X scale.
            lArrow.Sprite.scale = new Vector3(-1, 1, 1);
        }
        else
        {
            _languages.UserInteractive = false;
        }

        // The audio control sits 140 units below the language row.
        guiItemLevel -= 140f;

        _audioControl = AudioControl.Create(-1f);
        _audioControl.transform.parent = transform;
        _audioControl.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiItemLevel, -1f);
        _audioControl.Load();

        var buttonSize = new Vector2(380, 75);

        _btnFb = new GameObject("FbButton").AddComponent<KSlicedButton>();
        _btnFb.transform.parent = transform;
        _btnFb.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiLayoutLevel, 0f);
        _btnFb.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnFb.NormalSpritePath = "Rect";
        _btnFb.FontPath = "Fonts/MyriadPro";
        _btnFb.FontSize = 30;
        // The label starts empty; UpdateText later sets it to Login or Logout from FB.IsLoggedIn.
        _btnFb.Text = string.Empty;
        _btnFb.NormalColor = Palette.Facebook;
        // The disabled color matches the normal one, so the button keeps its color while it is
        // disabled during a flip.
        _btnFb.DisabledColor = Palette.Facebook;
        _btnFb.Load();
        _btnFb.Size = buttonSize;
        _btnFb.OnPressed += OnFbButtonPressed;
        // The label is shifted right to leave room for the icon added below.
        _btnFb.Label.transform.Translate(15, 0, 0);

        UpdateFbStatus(false, true);

        guiLayoutLevel += _btnFb.Size.y + 20f;

        KSprite fbIcon = new GameObject("Icon").AddComponent<KSprite>();
        fbIcon.Load("Atlases/MainMenu/MainMenu", "Fb2");
        fbIcon.transform.parent = _btnFb.transform;
        // The icon is placed relative to the button's center. X is -190 + 80 = -110, and Y centers
        // the icon against the 75-unit height with a 1-unit offset.
        fbIcon.transform.localPosition = new Vector3(
            buttonSize.x * -0.5f + 80,
            (buttonSize.y - fbIcon.Size.y) * -0.5f + 1,
            -0.1f);

        _btnRestoreIap = new GameObject("RestoreButton").AddComponent<KSlicedButton>();
        _btnRestoreIap.transform.parent = transform;
        _btnRestoreIap.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiLayoutLevel, 0f);
        _btnRestoreIap.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnRestoreIap.NormalSpritePath = "Rect";
        _btnRestoreIap.FontPath = "Fonts/MyriadPro";
        _btnRestoreIap.FontSize = 30;
        _btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
        _btnRestoreIap.NormalColor = Palette.MoneyGreen;
        _btnRestoreIap.TextColor = Palette.AlmostBlack;
        _btnRestoreIap.Load();
        _btnRestoreIap.Size = buttonSize;
        _btnRestoreIap.OnPressed += OnRestoreIapPressed;

        guiLayoutLevel += _btnRestoreIap.Size.y + 20f;

        _btnResetHints = new GameObject("ResetHintsButton").AddComponent<KSlicedButton>();
        _btnResetHints.transform.parent = transform;
        _btnResetHints.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiLayoutLevel, 0f);
        _btnResetHints.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnResetHints.NormalSpritePath = "Rect";
        _btnResetHints.FontPath = "Fonts/MyriadPro";
        _btnResetHints.FontSize = 30;
        _btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
        _btnResetHints.NormalColor = Color.white;
        _btnResetHints.TextColor = Palette.AlmostBlack;
        _btnResetHints.Load();
        _btnResetHints.Size = buttonSize;
        // If a "scenario" save file exists, the player must confirm through the reset dialog, and
        // only a Negative result goes ahead. Without a save the reset runs at once. Both paths
        // reset the game, hints and tutorial, start the game and then install a fresh GameSession.
        _btnResetHints.OnPressed += (sender, e) =>
        {
            if (StorageOld.FileExists("scenario"))
            {
                SceneController.Instance.DialogsPool.ShowDialog(
                    Dialogs.ResetGame((DialogResult res) =>
                    {
                        if (res == DialogResult.Negative)
                        {
                            Help.ResetGame(false);
                            Player.RealPlayer.ResetHints();
                            Player.RealPlayer.ResetTutorial();
                            MMGeneralPage.StartGame();
                            GameSession.Current = new GameSession();
                        }
                    }));
            }
            else
            {
                Help.ResetGame(false);
                Player.RealPlayer.ResetHints();
                Player.RealPlayer.ResetTutorial();
                MMGeneralPage.StartGame();
                GameSession.Current = new GameSession();
            }
        };
        guiLayoutLevel += _btnResetHints.Size.y + 20f;

        _btnQuality = new GameObject("QualityButton").AddComponent<KSlicedButton>();
        _btnQuality.transform.parent = transform;
        _btnQuality.transform.localPosition = new Vector3(Help.ScreenCenter.x, guiLayoutLevel, 0f);
        _btnQuality.CollectionPath = "Atlases/Gameplay/Gameplay";
        _btnQuality.NormalSpritePath = "Rect";
        _btnQuality.FontPath = "Fonts/MyriadPro";
        _btnQuality.FontSize = 30;

        _btnQuality.Text = LangLibrary.GetText("Settings.Graphic");
        _btnQuality.NormalColor = Color.white;
        _btnQuality.Load();
        _btnQuality.Size = buttonSize;
        // Flips the stored graphics preference, then refreshes the button with its flip animation.
        _btnQuality.OnPressed += (sender, args) =>
        {
            Player.RealPlayer.SimpleGraphic = !Player.RealPlayer.SimpleGraphic;
            UpdateQualityButton();
        };

        // The initial look is applied without animation.
        UpdateQualityButton(false);

        // Runs last because it writes to every widget created above.
        UpdateText();
    }

    /// <summary>
    /// Shows a waiting dialog at once, then asks the purchase service to restore purchases. The
    /// result callback applies any restored items to the player and sets the dialog result to
    /// Positive on success or Negative on failure.
    /// </summary>
    private void OnRestoreIapPressed(object sender, System.EventArgs e)
    {
        var dlg = WaitingDialog.Create(null);
        SceneController.Instance.DialogsPool.ShowDialogImmediate(dlg);

        InAppPurchases.RestorePurchases((object sndr, InAppEventArgs args) =>
        {
            if (args.Succeeded)
            {
                // Restoring the no-ads product sets the player's no-ads flag.
                if (args.FindProduct(InAppProducts.NoAds.Identifier) != null)
                {
                    Player.RealPlayer.IsNoAdsPurchased = true;
                }

                // Scenarios are only scanned when a product list came back. Scenarios with no
                // Product are skipped, and each scenario whose product was restored is saved as
                // bought.
                if (args.Products != null)
                {
                    for (var i = 0; i < Scenarios.All.Length; i++)
                    {
                        var scenario = Scenarios.All[i];

                        if (scenario.Product != null && args.FindProduct(scenario.Product.Identifier) != null)
                            Player.RealPlayer.SaveScenarioBought(scenario);
                    }
                }

                dlg.SetDialogResult(DialogResult.Positive);
            }
            else dlg.SetDialogResult(DialogResult.Negative);
        });
    }

    /// <summary>
    /// Creates one flag button. Pressing it moves the selector under the flag, stores the language
    /// on the player, switches LanguageManager and relabels the page. At creation time the flag for
    /// the player's current language receives the selector directly.
    /// </summary>
    private KSpriteButton LangButton(string locale, string language)
    {
        var button = new GameObject(locale).AddComponent<KSpriteButton>();
        button.CollectionPath = "Atlases/MainMenu/MainMenu";
        button.NormalSpritePath = locale;
        button.Load();
        button.OnPressed += (object sender, System.EventArgs args) =>
        {
            _selectorSprite.Visible = true;
            _selectorSprite.StopAllActions();
            // The selector is reparented before animating, so it eases from its previous local
            // offset to the new flag's center.
            _selectorSprite.transform.parent = button.transform;
            // The selector moves to local (0, 0, 0.1) and scales to 1, both over 0.3 seconds,
            // wrapped in an elastic ease-out.
            _selectorSprite.RunAction(new ActionEaseElasticOut(new ActionUnion(new ActionPositionTo(0, 0, .1f, .3f), new ActionScaleTo(1, .3f, Axes.All)), Mathf.PI / 4f));
            Player.RealPlayer.Language = language;
            LanguageManager.Instance.ChangeLanguage(language);
            UpdateText();
        };

        // The Visible check lets only the first flag matching the stored language take the
        // selector during construction.
        if (!_selectorSprite.Visible && Player.RealPlayer.Language == language)
        {
            _selectorSprite.transform.parent = button.transform;
            // Z of 0.1 matches the target that the press animation moves to.
            _selectorSprite.transform.localPosition = new Vector3(0, 0, 0.1f);
            _selectorSprite.Visible = true;
        }

        return button;
    }

    /// <summary>
    /// Re-reads every localized string on the page and has the back button, audio control, quality
    /// button (without animation) and quest control refresh theirs. Faction names are updated only
    /// when a game session exists.
    /// </summary>
    private void UpdateText()
    {
        _title.Text = LangLibrary.GetText("Settings.Title").ToUpper();
        _btnRestoreIap.Text = LangLibrary.GetText("IAP.RestorePurchases");
        _btnResetHints.Text = LangLibrary.GetText("Settings.ResetHints");
        _btnQuality.Text = LangLibrary.GetText("Settings.Graphic");
        _btnFb.Text = FB.IsLoggedIn
            ? LangLibrary.GetText("Settings.Logout")
            : LangLibrary.GetText("Settings.Login");
        _backButton.UpdateView();
        _audioControl.UpdateText();
        UpdateQualityButton(false);
        QuestControl.Instance.UpdateLocalization(false);

        if (GameSession.Current != null)
            GameSession.Current.World.UpdateFactionNames();
    }

    private void UpdateQualityButton(bool animate = true)
    {
        // Stopping running actions keeps a new flip from overlapping one still in progress.
        _btnQuality.StopAllActions();

        // Without animation, the sprite, label color and text are applied at once. Simple graphics
        // uses a transparent sprite with white text; high graphics uses the solid rect with
        // near-black text.
        if (!animate)
        {
            if (Player.RealPlayer.SimpleGraphic)
            {
                _btnQuality.NormalSpritePath = "TransparentButton";
                _btnQuality.NormalColor = Color.white;
                _btnQuality.Label.Color = Color.white;
                _btnQuality.Text = LangLibrary.GetText("Settings.SimpleGraphic");
            }
            else
            {
                _btnQuality.NormalSpritePath = "Rect";
                _btnQuality.NormalColor = Color.white;
                _btnQuality.Label.Color = Palette.AlmostBlack;
                _btnQuality.Text = LangLibrary.GetText("Settings.HighGraphic");
            }

            _btnQuality.State = _btnQuality.State;
            return;
        }

        // The button stays disabled during the flip. The flip receives an unanimated refresh as
        // its first callback and a re-enable as its second.
        _btnQuality.State = KButton.States.Disabled;

        Animations.HorizontalFlip(_btnQuality, 0, () => { UpdateQualityButton(false); }, () =>
        {
            _btnQuality.State = KButton.States.Normal;
        });
    }

    /// <summary>
    /// With animation, the button is disabled and flipped: the first callback switches the label to
    /// Logout and the second re-enables it. Without animation the label is set directly.
    /// </summary>
    protected override void OnFbLoggedIn(bool animate)
    {
        if (animate)
        {
            _btnFb.State = KButton.States.Disabled;

            Animations.HorizontalFlip(_btnFb, 0, () =>
            {
                _btnFb.Text = LangLibrary.GetText("Settings.Logout");
            }, () => { _btnFb.State = KButton.States.Normal; });

            return;
        }

        _btnFb.Text = LangLibrary.GetText("Settings.Logout");
    }

    /// <summary>
    /// Mirrors OnFbLoggedIn, switching the label to Login instead.
    /// </summary>
    protected override void OnFbLoggedOut(bool animate)
    {
        if (animate)
        {
            _btnFb.State = KButton.States.Disabled;

            Animations.HorizontalFlip(_btnFb, 0, () =>
            {
                _btnFb.Text = LangLibrary.GetText("Settings.Login");
            }, () => { _btnFb.State = KButton.States.Normal; });

            return;
        }

        _btnFb.Text = LangLibrary.GetText("Settings.Login");
    }
}
