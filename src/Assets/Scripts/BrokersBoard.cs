/*
 * Runs a tap-and-collect money screen whose payout grows with elapsed real time, up to a capacity
 * set by the player's broker level. Load builds the widgets and starts the entrance animation.
 * Once per second Update recomputes the accrued income from the player's saved income and last-use
 * time, and grows the pile of money packs toward 40 (full). OnCollect banks the income and resets
 * the player's timer, while OnUpgrade banks the income at the old rate and switches to the next
 * level's numbers. Money still flying to the counter is kept in _moneyForSave so SaveState can
 * store it.
 */
using System;
using System.Collections.Generic;
using Alpha;
using SmartLocalization;
using UnityEngine;

public class BrokersBoard : KGUI, IGameState, IBackCatcher
{
    public static bool IsAbleToOpen
    {
        get
        {
            // Openable only after AudienceTutorialStep reaches 2, and not while WarTutorialStep is
            // 0 during a session on turn 4.
            return (Alpha.Player.RealPlayer.WarTutorialStep != 0 ||
                    GameSession.Current == null || GameSession.Current.Turns != 4) &&
                   Alpha.Player.RealPlayer.AudienceTutorialStep >= 2;
        }
    }

    /// <summary>
    /// Per-level broker numbers: Income is added per second of elapsed time and per art tap,
    /// Capacity caps the accrued income, and Upgrade is the amount shown for the next level.
    /// </summary>
    public struct Level
    {
        public int Income;
        public int Capacity;
        public int Upgrade;
    }

    private static readonly Level[] Levels = new[]
    {
        new Level { Income = 25, Capacity = 500000, Upgrade = 2000000 },
        new Level { Income = 35, Capacity = 700000, Upgrade = 3000000 },
        new Level { Income = 50, Capacity = 800000, Upgrade = 4000000 },
        new Level { Income = 60, Capacity = 900000, Upgrade = 5000000 },
        new Level { Income = 70, Capacity = 1000000, Upgrade = 6000000 },
        new Level { Income = 80, Capacity = 1300000, Upgrade = 7000000 },
        new Level { Income = 100, Capacity = 1500000, Upgrade = 9000000 },
        new Level { Income = 125, Capacity = 1700000, Upgrade = 10000000 },
        new Level { Income = 150, Capacity = 1900000, Upgrade = 11000000 },
        new Level { Income = 200, Capacity = 2000000, Upgrade = 15000000 }
    };

    /// <summary>
    /// Levels are zero-based; levels past the table extend the last row linearly. For example,
    /// level 12 gives 3 steps past the table: Income 200+150=350, Capacity
    /// 2,000,000+600,000=2,600,000, Upgrade 15,000,000+15,000,000=30,000,000.
    /// </summary>
    public static Level GetLevel(int level)
    {
        Level data;
        if (level < Levels.Length)
        {
            data = Levels[level];
        }
        else
        {
            data = Levels[Levels.Length - 1];
            // The step count starts at 1 for level 10, so the first level past the table already
            // gets one increment over the last row.
            data.Income += 50 * (level - Levels.Length + 1);
            data.Capacity += 200000 * (level - Levels.Length + 1);
            data.Upgrade += 5000000 * (level - Levels.Length + 1);
        }
        return data;
    }

    #region GUI fields

    private Level _levelData;

    private KText _title;

    private KSprite _circle;
    private KText _levelLabel;

    private KText _stats;

    private KSprite _art;

    private KSlicedButton _collectButton;
    private KSprite _collectSprite;
    private KSprite _moneyIcon;

    private KIconButton _upgradeButton;

    private KSlicedSprite _pileBack;
    private List<KSprite> _moneyPile;
    private KSprite[] _fallingBanknotes;

    #endregion //GUI fields

    /// <summary>
    /// Read once when the component is created; OnUpgrade keeps it and the player's BrokerLevel in
    /// step.
    /// </summary>
    private int _level = Alpha.Player.RealPlayer.BrokerLevel;
    private int _income;
    private int _taps;
    /// <summary>
    /// Number of art taps left before the next BrokerPresent; rerolled after each present.
    /// </summary>
    private int _tapTarget;

    /// <summary>
    /// Pile height in packs, in proportion to how full the income is, with 40 meaning full and at
    /// least 1 pack. For example, 250,000 income against a 500,000 capacity gives 40*250000/500000
    /// = 20 packs.
    /// </summary>
    private int _packs
    {
        get
        {
            int res = 40 * _income / _levelData.Capacity;
            return res < 1 ? 1 : res;
        }
    }

    public override void Load()
    {
        // Calculate initial level
        _levelData = GetLevel(_level);
        _income = GetIncome();
        _tapTarget = Help.Random.Next(GameConst.MIN_CLICK_VALUE, GameConst.MAX_CLICK_VALUE);

        // Marks the session state so that SaveState and LoadState apply to this screen.
        GameSession.Current.State = GameSession.States.BrokersBoard;

        Gameplay.Instance.RootControl = this;
        BackButtonHelper.Instance.Add(this);

        // Create GUI
        transform.position = Help.ScreenCenter;

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = transform;
        _title.transform.localPosition = new Vector3(0, 400, -2);
        _title.FontPath = "Fonts/MyriadPro";
        _title.FontSize = 34;
        _title.Text = LangLibrary.GetText("Broker.Title");
        _title.Color = Palette.AlmostBlack;
        _title.Load();

        _circle = new GameObject("LevelBack").AddComponent<KSprite>();
        _circle.transform.parent = transform;
        _circle.transform.localPosition = new Vector3(-235, 300);
        _circle.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        _circle.Color = Palette.Red;
        _circle.Load("Atlases/Gameplay/Gameplay", "Round");

        _levelLabel = new GameObject("Level").AddComponent<KText>();
        _levelLabel.transform.parent = _circle.transform;
        _levelLabel.transform.localPosition = new Vector3(0, -4, -1);
        _levelLabel.FontPath = "Fonts/Rodchenko";
        _levelLabel.FontSize = 40;
        _levelLabel.Text = (_level + 1).ToString();
        _levelLabel.Color = Color.white;
        _levelLabel.Load();

        _stats = new GameObject("Stats").AddComponent<KText>();
        _stats.transform.parent = transform;
        _stats.transform.localPosition = new Vector3(-159, 304, -2);
        _stats.FontPath = "Fonts/MyriadPro";
        _stats.FontSize = 34;
        _stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income, Help.FormatMoney(_levelData.Capacity));
        _stats.Color = Palette.AlmostBlack;
        _stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _stats.Load();

        _art = new GameObject("Art").AddComponent<KSprite>();
        _art.transform.parent = transform;
        _art.transform.localPosition = new Vector3(50, 30, 0);
        _art.Load("Atlases/Gameplay/Gameplay", "BrokerArt");
        _art.gameObject.AddComponent<BoxCollider2D>();
        var tap = _art.gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
        tap.StateChanged += (sender, e) =>
        {
            // Gesture state changes fire several times per tap; only the finished tap counts.
            if (tap.State != TouchScript.Gestures.Gesture.GestureState.Ended) return;

            SoundManager.Instance.PlaySfx("Audio/SFX/click_shop");

            // Stops any squash still running and resets scale, so rapid taps restart the bounce
            // from scratch rather than stacking on a distorted size.
            _art.StopAllActions();
            _art.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            _art.RunAction(new ActionSequence(
                new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1.05f, 0.95f), 0.2f)),
                new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0.95f, 1.05f), 0.2f)),
                new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1.0f, 1.0f), 0.2f))
            ));

            MoneyPuff.Show(MoneyPuff.Types.Money, Help.Random.Next(3, 6), Alpha.SceneController.Instance.camera.ScreenToWorldPoint(tap.ScreenPosition), Gameplay.Instance.MoneyPositon, 0.0f, () =>
            {
                // Tap money reaches the counter only when the puff animation finishes, not at the
                // moment of the tap.
                GameSession.Current.Money += _levelData.Income;
            });

            _taps++;
            if (_taps < _tapTarget) return;

            _taps = 0;
            _tapTarget = Help.Random.Next(GameConst.MIN_CLICK_VALUE, GameConst.MAX_CLICK_VALUE);

            new GameObject("Gift").AddComponent<BrokerPresent>();
        };

        _upgradeButton = new GameObject("UpgradeButton").AddComponent<KIconButton>();
        _upgradeButton.transform.parent = transform;
        _upgradeButton.transform.localPosition = new Vector3(-235, -250);
        _upgradeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _upgradeButton.IconName = "BrokerUpdateIcon";
        _upgradeButton.NormalColor = Palette.ButtonsBlue;
        _upgradeButton.Size = new Vector2(83, 83);
        _upgradeButton.Load();
        _upgradeButton.OnPressed += OnUpgrade;

        _collectButton = new GameObject("CollectButton").AddComponent<KSlicedButton>();
        _collectButton.transform.parent = transform;
        _collectButton.transform.localPosition = new Vector3(-20, -250);
        _collectButton.CollectionPath = "Atlases/Gameplay/Gameplay";
        _collectButton.NormalSpritePath = "Rect";
        _collectButton.Text = Help.FormatMoney(_income);
        _collectButton.NormalColor = Palette.MoneyGreen;
        _collectButton.FontPath = "Fonts/Rodchenko";
        _collectButton.FontSize = 45;
        _collectButton.TextColor = Palette.AlmostBlack;
        _collectButton.Load();
        // Size is set after Load, which gives the 320-wide button that the collect sprite offset
        // below depends on.
        _collectButton.Size = new Vector2(320, 83);
        _collectButton.OnPressed += OnCollect;

        _moneyIcon = new GameObject("MoneyIcon").AddComponent<KSprite>();
        _moneyIcon.transform.parent = _collectButton.transform;
        _moneyIcon.Load("Atlases/Gameplay/Gameplay", "MoneyIcon");
        SetCollectPositions();

        _collectSprite = new GameObject("CollectBack").AddComponent<KSprite>();
        _collectSprite.transform.parent = _collectButton.transform;
        _collectSprite.Load("Atlases/Gameplay/Gameplay", "BrokerGetButton");
        // 160 is half of the 320 button width, so the sprite's left edge sits flush against the
        // button's right edge.
        _collectSprite.transform.localPosition = new Vector3(160 + _collectSprite.Size.x * 0.5f, 9, -0.1f);

        var collider = _collectButton.GetComponent<BoxCollider2D>();
        // Widens the button's hit area by the sprite width and shifts it right by half that width,
        // so a tap on the "collect" sprite also triggers OnCollect.
        collider.size += new Vector2(_collectSprite.Size.x, 0);
        collider.offset += new Vector2(_collectSprite.Size.x * 0.5f, 0);

        var collectText = new GameObject("Collect").AddComponent<KText>();
        collectText.transform.parent = _collectSprite.transform;
        collectText.transform.localPosition = new Vector3(0, -9, -1);
        collectText.FontPath = "Fonts/Rodchenko";
        collectText.FontSize = 26;
        collectText.Text = LangLibrary.GetText("Broker.Collect");
        collectText.Color = new Color(0.247f, 0.651f, 0.059f);
        collectText.Load();

        _pileBack = new GameObject("BarBack").AddComponent<KSlicedSprite>();
        _pileBack.transform.parent = transform;
        _pileBack.transform.localPosition = new Vector3(-235, -157);
        _pileBack.Load("Atlases/Gameplay/Gameplay", "BrokerBarBack");
        _pileBack.Anchor = tk2dBaseSprite.Anchor.LowerCenter;
        _pileBack.SetBorder(0.5f, 0.1f, 0.5f, 0.9f);
        _pileBack.Size = new Vector2(68, 335);

        _moneyPile = new List<KSprite>();
        var packs = _packs;
        // _packs never returns less than 1, so the pile always has a bottom pack; OnCollect relies
        // on keeping index 0.
        if (packs == 0) packs = 1;
        for (int i = 0; i < packs; ++i)
        {
            AddPack();
        }

        // A pile that is full on open shows the MAX badge immediately, not after the first tick.
        if (packs == 40)
        {
            LoadMax();
        }

        _fallingBanknotes = new KSprite[6];
        for (int i = 0; i < _fallingBanknotes.Length; ++i)
        {
            var banknote = new GameObject("bn" + i).AddComponent<KSprite>();
            banknote.transform.parent = _pileBack.transform;
            // Banknotes start 70 units apart above the top pack; Update loops them through that
            // column.
            var pos = _moneyPile[_moneyPile.Count - 1].transform.localPosition;
            pos.y += 70 * (i + 1);
            // The z of -0.41 is one step nearer than the 40th pack (-0.40), so the notes draw over
            // even a full pile.
            pos.z = -(1 + 40) * 0.01f;
            banknote.transform.localPosition = pos;
            banknote.Load("Atlases/Gameplay/Gameplay", "BrokerMoney");
            _fallingBanknotes[i] = banknote;

            if (_max != null)
            {
                banknote.gameObject.SetActive(false);
            }
        }

        Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map);

        base.Load();
        AnimateIn();
    }

    private int GetIncome()
    {
        // Whole elapsed seconds since the last collect or upgrade, times the level's per-second
        // income, plus what was banked then. For example, 100 seconds at 25 per second with
        // nothing banked gives 2,500. The result is clamped to 0..Capacity, so a clock earlier
        // than BrokerLastUse yields 0.
        var interval = (DateTime.UtcNow - Alpha.Player.RealPlayer.BrokerLastUse).TotalSeconds;
        var money = Alpha.Player.RealPlayer.BrokerIncome + (long)interval * _levelData.Income;
        if (money > _levelData.Capacity) money = _levelData.Capacity;
        if (money < 0) money = 0;
        return (int)money;
    }

    private void AddPack()
    {
        // Each pack is stacked 8 units above the previous one and drawn 0.01 nearer, with a small
        // random jitter in x and rotation.
        var index = _moneyPile.Count;
        var pack = new GameObject("pack" + index).AddComponent<KSprite>();
        pack.transform.parent = _pileBack.transform;
        pack.transform.localPosition = new Vector3(Help.Random.Next(-2, 2),
            8 * index - 2, -0.01f * (index + 1));
        pack.transform.localRotation = Quaternion.Euler(0, 0, Help.Random.Next(-2, 2));
        pack.Load("Atlases/Gameplay/Gameplay", "BrokerBarMoney");
        _moneyPile.Add(pack);
    }

    private void SetCollectPositions()
    {
        // Centres the icon and the amount text as a pair: the icon sits left of the label's half
        // width and the label is shifted right by the icon's half width, with 5 units of spacing
        // each.
        _moneyIcon.transform.localPosition = new Vector3(_collectButton.Label.Size.x * -0.5f - 5, 0, -0.01f);
        _collectButton.Label.transform.localPosition = new Vector3(_moneyIcon.Size.x * 0.5f + 5, -3, -1);
    }

    private void Update()
    {
        for (int i = 0; i < _fallingBanknotes.Length; ++i)
        {
            // Notes fall at 70 units per second. Once a note drops to within 3 units of the top
            // pack, it jumps up by 6*70 = 420, the full column height, so the six notes keep
            // cycling.
            _fallingBanknotes[i].transform.Translate(0, -70 * Time.deltaTime, 0);
            if (_fallingBanknotes[i].transform.localPosition.y <
                _moneyPile[_moneyPile.Count - 1].transform.localPosition.y + 3)
            {
                _fallingBanknotes[i].transform.Translate(0, _fallingBanknotes.Length * 70, 0);
            }

            var y = _fallingBanknotes[i].transform.localPosition.y;
            // Fades notes out near the top of the bar: fully visible up to y 315 and gone at 345.
            // For example, y 330 gives 1 - 15/30 = 0.5.
            var opacity = y >= 345 ? 0 : y <= 315 ? 1 : 1 - (y - 315) / 30;
            _fallingBanknotes[i].Color = new Color(1, 1, 1, opacity);
        }

        _tick += Time.deltaTime;

        if (_collectStroke != null)
        {
            var color = _collectStroke.Color;
            // Each one-second cycle of _tick fades the MAX stroke in over 0.8 s and out over 0.2
            // s. For example, tick 0.9 gives 1 - 0.1/0.2 = 0.5. A destroyed stroke compares equal
            // to null in Unity, so the pulse stops after TryDestroyMax.
            color.a = _tick > 1 ? 0 : _tick <= 0.8f ? _tick/ 0.8f : 1 - (_tick - 0.8f) / 0.2f;
            _collectStroke.Color = color;
        }

        // The work below runs once per elapsed second; subtracting instead of zeroing keeps the
        // fractional remainder for the stroke pulse.
        if (_tick < 1) return;
        while (_tick > 1) _tick -= 1;

        _income = GetIncome();
        _collectButton.Text = Help.FormatMoney(_income);
        SetCollectPositions();

        var packs = _packs;
        // This only grows the pile; packs are removed only by OnCollect and OnUpgrade.
        while (_moneyPile.Count < packs)
        {
            AddPack();
        }

        // Checking _max keeps the badge from being created twice, including while a flip-out
        // started by TryDestroyMax is still running.
        if (_max == null && packs == 40)
        {
            LoadMax();
            for (int i = 0; i < _fallingBanknotes.Length; ++i)
            {
                _fallingBanknotes[i].gameObject.SetActive(false);
            }
        }
    }

    private float _tick;
    private KSprite _max;
    private KSlicedSprite _collectStroke;
    private int _moneyForSave;
    private void OnCollect(object sender, EventArgs e)
    {
        // Collecting with nothing accrued leaves the timer and pile untouched.
        if (_income == 0) return;

        // The amount is held here until the puff lands, so SaveState can store money that has left
        // the board but has not yet reached the counter.
        _moneyForSave = _income;
        _income = 0;

        // Resetting the banked income and the last-use time restarts accrual from zero at this
        // moment.
        Alpha.Player.RealPlayer.BrokerLastUse = DateTime.UtcNow;
        Alpha.Player.RealPlayer.BrokerIncome = 0;

        _collectButton.Text = "0";
        SetCollectPositions();

        MoneyPuff.Show(MoneyPuff.Types.Money, 3, _moneyPile[_moneyPile.Count - 1].transform.position,
            Gameplay.Instance.MoneyPositon, 0, () =>
            {
                GameSession.Current.Money += _moneyForSave;
                _moneyForSave = 0;
            });
        SoundManager.Instance.PlaySfx("Audio/SFX/ui_buy");

        var showPuff = true;
        // Removes every pack except the bottom one, which _packs keeps as the minimum. Only every
        // other removed pack shows a puff, and its delay shrinks as the pile gets shorter.
        while (_moneyPile.Count > 1)
        {
            if (showPuff)
            {
                MoneyPuff.Show(MoneyPuff.Types.Money, 3, _moneyPile[1].transform.position, 
                    Gameplay.Instance.MoneyPositon, _moneyPile.Count * 0.01f);
            }
            showPuff = !showPuff;
            Destroy(_moneyPile[1].gameObject);
            _moneyPile.RemoveAt(1);
        }

        TryDestroyMax();
    }

    private void OnUpgrade(object sender, EventArgs e)
    {
        SceneController.Instance.DialogsPool.ShowDialog(BrokersBoardDialog.Show(_levelData, GetLevel(_level + 1), res =>
        {
            if (res != DialogResult.Ok) return;

            // Income is taken before the level changes, so money accrued so far is banked at the
            // old rate and capacity. Only time after this point earns at the new rate.
            var income = GetIncome();
            _level++;
            _levelData = GetLevel(_level);
            _levelLabel.Text = (_level + 1).ToString();
            _stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income, Help.FormatMoney(_levelData.Capacity));

            Alpha.Player.RealPlayer.BrokerLevel = _level;
            Alpha.Player.RealPlayer.BrokerIncome = income;
            Alpha.Player.RealPlayer.BrokerLastUse = DateTime.UtcNow;

            // A higher capacity can mean fewer packs for the same income. For example, 500,000 at
            // level 0 is 40 packs, while at the level 1 capacity of 700,000 it is 40*500000/700000
            // = 28 packs. Extra packs are removed from the top, and the MAX badge is cleared
            // first.
            var packs = _packs;
            if (packs < _moneyPile.Count)
            {
                TryDestroyMax();
                while(packs < _moneyPile.Count)
                {
                    Destroy(_moneyPile[_moneyPile.Count - 1].gameObject);
                    _moneyPile.RemoveAt(_moneyPile.Count - 1);
                }
            }
        }));

    }

    #region Animations

    private void LoadMax()
    {
        _max = new GameObject("MaxBack").AddComponent<KSprite>();
        _max.transform.parent = _pileBack.transform;
        // Badge sits on the top pack and is drawn 0.1 nearer so it covers the pile.
        _max.transform.localPosition = _moneyPile[_moneyPile.Count - 1].transform.localPosition +
                                       new Vector3(0, 0, -0.1f);
        _max.Load("Atlases/Gameplay/Gameplay", "BrokerMax");

        var label = new GameObject("Max").AddComponent<KText>();
        label.transform.parent = _max.transform;
        label.transform.localPosition = new Vector3(0, 42, -1);
        label.FontPath = "Fonts/Rodchenko";
        label.FontSize = 30;
        label.Color = Color.white;
        label.Text = "MAX";
        label.Load();

        _collectStroke = new GameObject("CollectStroke").AddComponent<KSlicedSprite>();
        _collectStroke.transform.parent = _collectButton.transform;
        // The button and collect sprite together extend right of the button's centre by half the
        // sprite width, so the stroke is shifted by that amount. It is 20 larger on each axis and
        // sits slightly behind, giving a 10-unit frame.
        _collectStroke.transform.localPosition = new Vector3(_collectSprite.Size.x * 0.5f, 0, 0.01f);
        _collectStroke.Color = Palette.FreeYellow;
        _collectStroke.Load("Atlases/Gameplay/Gameplay", "Rect");
        _collectStroke.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        _collectStroke.Size = new Vector2(_collectButton.Size.x + _collectSprite.Size.x + 20, _collectButton.Size.y + 20);

        Animations.HorizontalFlipIn(_max);
    }

    private void TryDestroyMax()
    {
        // _max is cleared only in the flip-out callback, so during that animation this still runs
        // and Update does not rebuild the badge.
        if (_max == null) return;

        for (int i = 0; i < _fallingBanknotes.Length; ++i)
        {
            _fallingBanknotes[i].gameObject.SetActive(true);
        }

        Destroy(_collectStroke.gameObject);
        Animations.HorizontalFlipOut(_max, 0, () =>
        {
            Destroy(_max.gameObject);
            _max = null;
        });

    }

    private void AnimateIn()
    {
        // Locks input, including the back button, until the last flip-in finishes at the 0.9 s
        // delay.
        IsLocked = true;

        _art.Color = Palette.WhiteTransparent;
        _art.RunAction(new ActionColorTo(Color.white, 0.5f));

        Animations.HorizontalFlipIn(_title);
        Animations.HorizontalFlipIn(_circle, 0.3f);
        Animations.HorizontalFlipIn(_stats, 0.5f);
        Animations.VerticalFlipIn(_pileBack, 0.5f);
        Animations.HorizontalFlipIn(_collectButton, 0.7f);
        Animations.HorizontalFlipIn(_upgradeButton, 0.9f, () => IsLocked = false);

        // The broker tutorial step is queued only on the first visit; clearing the flag stops it
        // from repeating.
        if (Alpha.Player.RealPlayer.BrokersBoardTutorialEnabled)
        {
            TutorialControl.Instance.AddStep(66);
            Alpha.Player.RealPlayer.BrokersBoardTutorialEnabled = false;
        }


        SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase");
    }

    private void AnimateOut(Action callBack = null)
    {
        IsLocked = true;

        Animations.HorizontalFlipOut(_upgradeButton);
        Animations.HorizontalFlipOut(_collectButton, 0.2f);
        Animations.VerticalFlipOut(_pileBack, 0.4f);
        Animations.HorizontalFlipOut(_stats, 0.4f);
        Animations.HorizontalFlipOut(_circle, 0.6f);
        // The art fades out after a 0.6 s delay, in step with the circle's flip.
        _art.RunAction(new ActionSequence(new ActionDelay(0.6f), new ActionColorTo(Palette.WhiteTransparent, 0.5f)));
        Animations.HorizontalFlipOut(_title, 0.8f, () =>
        {
            // The board destroys itself once the title, the last element, has flipped out; the
            // caller's callback runs after that.
            Destroy(gameObject);
            if (callBack != null)
                callBack();
        });
    }

    #endregion //Animations

    #region IGameState

    public override void Close(Action callBack)
    {
        AnimateOut(callBack);
    }

    public void SaveState(GameSession session)
    {
        // Stores the in-flight collect amount, which is zero when no collect puff is pending.
        session.AddValue("BrokerMoney", _moneyForSave);
    }

    public void LoadState(GameSession session)
    {
        // Credits the money that was still in flight when the state was saved.
        GameSession.Current.Money += (int) (session.StateValues["BrokerMoney"].Value);
    }

    #endregion //IGameState

    #region Back button handling

    protected override void OnDestroy()
    {
        // Releases the back-button registration made in Load.
        BackButtonHelper.Instance.Free(this);
        base.OnDestroy();
    }

    public Action OnBackButtonPressed
    {
        get
        {
            // While animating, the board offers no back action, so the press is ignored.
            if (IsLocked) return null;
            return () =>
            {
                // Locks at once so a second back press cannot start another exit.
                IsLocked = true;

                Help.ExitToMap(false);
            };
        }
    }

    #endregion //Back button handling
}
