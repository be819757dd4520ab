/*
 * Builds the end-of-game result screen. First it folds the finished session's turns and conquered
 * regions into the player's records and pushes any new best to Facebook. It then stacks a title,
 * avatar, stat rows, rating text, a four-slot friends board and three buttons in a vertical panel.
 * The control registers with BackButtonHelper in Load and unregisters in OnDestroy, and the back
 * key takes the same restart path as the Again button. Again and Menu both go through the
 * end-session offer, may show an interstitial ad, then lock the screen and switch scenes; Load
 * ends by animating the children in, saving state and offering the rate dialog.
 */
using Alpha;
using Alpha.Model.Entities;
using Facebook.Unity;
using Hive.NativeDialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResultControl : KGUI, IBackCatcher
{
    #region IBackCatcher

    /// <summary>
    /// Returns null while IsLocked is set, so once a restart or menu switch has begun the back key
    /// has no handler. Otherwise it restarts exactly like the Again button.
    /// </summary>
    public Action OnBackButtonPressed
    {
        get
        {
            return IsLocked ? null : new Action(OnAgainButtonPressed);
        }
    }

    #endregion

    /// <summary>
    /// Static, so it keeps counting across every result screen shown while the app runs. Only Again
    /// and Menu presses in the free build without no-ads increment it.
    /// </summary>
    private static Int32 _adsCounter = 0;

    #region Childs

    private StackPanel _panel;
    private KText _title;
    private KSprite _avatarBack;
    private Avatar _avatar;
    private ResultParameter _turns;
    private ResultParameter _regions;
    private ResultParameter _money;
    private KText _mark;
    private StackPanel _friends;
    private SocialButton _shareButton;
    private KSlicedButton _againButton;
    private ContextButton _menuButton;

    #endregion

    public override void Load()
    {
        GameSession.Current.State = GameSession.States.Result;

        BackButtonHelper.Instance.Add(this);

        if (Player.RealPlayer.BestInvasion < GameSession.Current.BestInvasion)
            Player.RealPlayer.BestInvasion = GameSession.Current.BestInvasion;

        // LongestRule is raised before the Facebook check below, so a record set in this session
        // is the value compared with, and submitted as, the user's score.
        if (Player.RealPlayer.LongestRule < GameSession.Current.Turns)
            Player.RealPlayer.LongestRule = GameSession.Current.Turns;

        if (FBHelper.User != null)
        {
            if (Player.RealPlayer.LongestRule > FBHelper.User.Score)
            {
                FBHelper.User.Score = Player.RealPlayer.LongestRule;
                FBHelper.SubmitUserScore();
            }
        }

        transform.Translate(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.2f);

        #region Panel

        _panel = gameObject.AddComponent<StackPanel>();
        _panel.Offset = 20;
        _panel.Load();

        _title = new GameObject("Title").AddComponent<KText>();
        _title.FontPath = "Fonts/MyriadPro";
        _title.FontSize = 30;
        _title.Color = Palette.AlmostBlack;
        _title.Text = LangLibrary.GetText("Result.Title");
        _title.Margin = new Vector2(0, 40);
        _title.Load();
        _panel.AddChild(_title);

        _avatarBack = new GameObject("IconsBack").AddComponent<KSprite>();
        _avatarBack.Load("Atlases/Dialogs/Dialogs", "AvatarBack");
        _avatarBack.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        _panel.AddChild(_avatarBack);

        _avatar = new GameObject("Avatar").AddComponent<Avatar>();
        _avatar.transform.parent = _avatarBack.transform;
        _avatar.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        _avatar.Load();
        _avatar.transform.localScale = new Vector3(1f, 1f, 1f);

        _turns = new GameObject("Turns").AddComponent<ResultParameter>();
        _turns.Load("TurnsIconSmall", GameSession.Current.Turns.ToString(), Palette.DarkRed);
        _panel.AddChild(_turns);

        _regions = new GameObject("Regions").AddComponent<ResultParameter>();
        _regions.Load("RegionsIcon", String.Format("{0} / {1}", GameSession.Current.BestInvasion.ToString(), GameSession.Current.World.Regions.Length),
            Palette.DarkTeal);
        // Regions is parented to the panel but never added as a child, so the stack layout ignores
        // it. It is placed beside the turns row after _panel.Sort() and animated separately in
        // AnimateIn.
        _regions.transform.parent = _turns.transform.parent;

        _money = new GameObject("Money").AddComponent<ResultParameter>();
        _money.Load("MoneyIcon", GameSession.Current.MoneySpend.ToString("N0", Help.MoneyFormat), Palette.AlmostBlack);
        _panel.AddChild(_money);

        _mark = new GameObject("Mark").AddComponent<KText>();
        _mark.Text = LangLibrary.GetText(GameSession.Current.Mark);
        _mark.Color = Palette.SoftGray;
        _mark.FontPath = "Fonts/MyriadPro";
        _mark.FontSize = 30;
        // The rating text wraps at 80% of the screen width.
        _mark.MaxWidth = (Int32)(Help.ScreenSize.x * 0.8f);
        _mark.Load();
        _mark.Margin = new Vector2(0, 40);
        _panel.AddChild(_mark);

        #region Friends

        _friends = new GameObject("Friends").AddComponent<StackPanel>();
        _friends.Orientation = Orientation.Horizontal;
        _friends.Offset = 5;
        _friends.Margin = 10;
        _friends.Load();

        Boolean playerAdded = false;

        // Взять с FB лидеров
        List<FBUserData> leaders = FBHelper.Leaders;

        // Fills exactly four slots. Slot 3 shows the Facebook user, or the session turns when
        // nobody is logged in, unless the user already appeared among leaders 0-2. Missing leaders
        // get made-up scores: 30 turns gives 42 for slot 0 (30*1.33=39.9, truncated to 39, plus
        // 3), then 37 and 33 by taking 90% of the previous slot.
        for (Int32 i = 0; i < 4; i++)
        {
            FriendControl friend = new GameObject(i.ToString()).AddComponent<FriendControl>();

            if (i == 3 && !playerAdded)
            {
                if (FBHelper.User != null)
                {
                    if (FBHelper.User.Picture != null)
                        friend.Load(FBHelper.User.Picture, FBHelper.User.Score, false, false);
                    else
                        friend.Load(null, FBHelper.User.Score, true, false);
                }
                else friend.Load(null, GameSession.Current.Turns, true, i == 0);
            }
            else if (leaders == null || leaders.Count <= i) friend.Load(null, i == 0 ?
                    (Int32)(GameSession.Current.Turns * 1.33f) + 3 : (Int32)((_friends[i - 1] as FriendControl).Turns * 0.9f), false, i == 0);
            else
            {
                // Compares against FBHelper.User by reference; a match means the player is already
                // on the board, so slot 3 falls through to the leader or placeholder branches.
                if (leaders[i] == FBHelper.User)
                    playerAdded = true;

                friend.Load(leaders[i].Picture, leaders[i].Score, true, i == 0);
            }

            _friends.AddChild(friend);
        }

        _friends.Sort();
        _panel.AddChild(_friends);

        #endregion

        #region Buttons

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
            // Waiting stays set until the screenshot callback runs, which clears it after the
            // share dialog has been opened.
            _shareButton.Waiting = true;

            // Сделать скриншот
            if (String.IsNullOrEmpty(LangLibrary.GetText(GameSession.Current.Mark)))
            {
                // Without rating text the capture rect starts 20 units below the money row's
                // bottom edge. With rating text it starts at the mark's bottom edge. Both cases
                // sit 2 units in from each screen side and extend up to the title.
                _scrRect = new Rect(2, _money.transform.position.y - _money.Size.y * 0.5f - 20,
                    Help.ScreenSize.x - 4, _title.transform.position.y - _money.transform.position.y +
                        (_title.Size.y +  _money.Size.y) * 0.5f + 10);
            }
            else
            {
                _scrRect = new Rect(2, _mark.transform.position.y - _mark.Size.y * 0.5f,
                    Help.ScreenSize.x - 4, _title.transform.position.y - _mark.transform.position.y +
                        (_title.Size.y + _mark.Size.y) * 0.5f);
            }

            // The texture arrives in the callback, where GetNumeral picks the message form
            // matching the turn count before the count is formatted into it.
            SceneController.Instance.TakeScreenshot(ViewType.World, _scrRect, delegate(Texture2D tex)
            {
                // Распечатать  диалог с предложением поделиться своим счетом
                Int32 score = GameSession.Current.Turns;
                String mes = String.Format(LangLibrary.GetNumeral(score, "Share.Result"), score) + "\nhttp://www.studio.example";

                ShareDialog.Show(mes, tex);

                _shareButton.Waiting = false;
            });
        };
        _panel.AddChild(_shareButton);

        _againButton = new GameObject("AgainButton").AddComponent<KSlicedButton>();
        _againButton.NormalColor = Palette.Red;
        _againButton.TextColor = Color.black;
        _againButton.Text = LangLibrary.GetText("Result.Again");
        _againButton.FontPath = "Fonts/MyriadPro";
        _againButton.FontSize = 30;
        _againButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _againButton.NormalSpritePath = "Rect";
        _againButton.NormalColor = Palette.MoneyGreen;
        _againButton.Load();
        _againButton.Size = DialogButton.SIZE;
        _againButton.OnPressed += delegate
        {
            Help.ShowEndSessionOffer(delegate
            {
                if (AppProfile.Instance.IsFree
                    && !Player.RealPlayer.IsNoAdsPurchased)
                {
                    // Pre-increment makes every TapdaqPeriodOnResult-th qualifying press show the
                    // cross-promo. With a period of 3, presses 1 and 2 show a regular interstitial
                    // and press 3 the cross-promo.
                    if ((++_adsCounter) % GameConfigService.TapdaqPeriodOnResult == 0)
                        AdHelper.ShowCrossPromoInterstitial();
                    else
                        AdHelper.ShowInterstitial();
                }

                OnAgainButtonPressed();
            });
        };
        _panel.AddChild(_againButton);

        _menuButton = new GameObject("HomeButton").AddComponent<ContextButton>();
        _menuButton.Load("HomeIcon", "Result.Menu");
        _menuButton.OnPressed += delegate
        {
            Help.ShowEndSessionOffer(delegate
            {
                if (AppProfile.Instance.IsFree
                    && !Player.RealPlayer.IsNoAdsPurchased)
                {
                    // Uses the same static counter as the Again button, so presses of either
                    // button advance one shared cycle.
                    if ((++_adsCounter) % GameConfigService.TapdaqPeriodOnResult == 0)
                        AdHelper.ShowCrossPromoInterstitial();
                    else
                        AdHelper.ShowInterstitial();
                }

                OnMenuButtonPressed();
            });
        };
        _panel.AddChild(_menuButton);

        #endregion

        _panel.Sort();

        #endregion

        // Runs after _panel.Sort(). Regions takes the turns row's position, then the two are
        // pushed apart by half of each other's width plus 20, so they sit side by side on one row.
        _regions.transform.localPosition = _turns.transform.localPosition;
        _regions.transform.Translate(_turns.Size.x * 0.5f + 20, 0f, 0f);
        _turns.transform.Translate(_regions.Size.x * -0.5f - 20, 0f, 0f);

        base.Load();
        AnimateIn();

        AppDelegate.SaveStates();
        RateDialog.Show();
    }

    private Rect _scrRect;

    #region Events

    private void OnAgainButtonPressed()
    {
        // Locking first makes OnBackButtonPressed return null, so the back key cannot start a
        // second scene switch.
        IsLocked = true;

        Gameplay.Instance.transform.Translate(0, 0, -10);
        QuestControl.Instance.ShowButton(true);
        Help.ResetGame(true);

        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new VerticalSceneTranslator(0f));
    }

    private void OnMenuButtonPressed()
    {
        IsLocked = true;

        SoundManager.Instance.PlayMusic("Audio/BGM/menu_theme");
        QuestControl.Instance.ShowButton(true);
        Help.ResetGame(false);

        // The key is chosen from GameSession.Current before the next line clears it: a scenario
        // game deletes "scenario", any other deletes "session".
        StorageOld.Delete(GameSession.Current.Scenario == null ? "session": "scenario");
        GameSession.Current = null;

        SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0f));
    }

    #endregion

    /// <summary>
    /// Panel children flip in 0.1 apart, starting at 0.1. The delay keeps growing across both
    /// loops, so the friends follow the last panel child. Regions sits outside the panel and uses a
    /// fixed 0.3 delay.
    /// </summary>
    private void AnimateIn()
    {
        Single delay = 0;

        for (Int32 i = 0; i < _panel.ChildsCount; i++)
            Animations.HorizontalFlipIn(_panel[i], delay += 0.1f, null, _panel[i].Scale.x);

        Animations.HorizontalFlipIn(_regions, 0.3f);

        // Анимировать друзей
        for (Int32 i = 0; i < _friends.ChildsCount; i++)
            (_friends[i] as FriendControl).AnimateIn(delay += 0.1f);
    }

    protected override void OnDestroy()
    {
        // Pairs with the Add call made in Load.
        BackButtonHelper.Instance.Free(this);

        base.OnDestroy();
    }
}
