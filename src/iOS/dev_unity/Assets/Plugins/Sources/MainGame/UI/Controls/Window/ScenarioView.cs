/*
 * Builds a dialog card describing one scenario and slides it in and out. The static Load factory
 * creates the GameObject and lays out a sliced background with a stacked title, art and
 * description. Scenarios with a non-negative Id then get the task text, a play button whose mode
 * depends on taskView and purchase state, and a reward card pile on the art; negative Ids get a
 * Facebook follow button instead. Every play path ends by invoking the stored _onStart action.
 * AnimateIn and AnimateOut scale and slide the view along X, and AnimateOut destroys the
 * GameObject when it finishes.
 */
using Alpha;
using System;
using UnityEngine;

public class ScenarioView : ActionObject
{
    private const Int32 TOP_BOTTON_MARGIN = 20;
    private const Int32 LEFT_RIGHT_MARGIN = 16;

    #region Childs

    private StackPanel _panel;
    private KSlicedSprite _back;
    private KText _title;
    private KSprite _art;
    private KText _description;
    private KText _task;
    private DialogButton _playButton;
    private InAppOfferButton _iapButton;

    #endregion

    /// <summary>
    /// Returns the background's size, which is set near the end of Load once the panel has been
    /// laid out.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            return _back.Size;
        }
    }

    private static Vector2 SMALL_BUTTON_SIZE = new Vector2(230, 80);

    #region Public methods

    /// <summary>
    /// _onStart is assigned after the private Load returns. This works because the handlers that
    /// read it only fire on later presses.
    /// </summary>
    public static ScenarioView Load(Scenario scenario, Action onStart, Boolean taskView = false)
    {
        ScenarioView view = new GameObject(scenario.Name).AddComponent<ScenarioView>();
        view.Load(scenario, taskView);
        view._onStart = onStart;
        return view;
    }

    #endregion

    Scenario _scenario;
    Action _onStart;

    private CardView _reward;

    #region Events

    /// <summary>
    /// Disables the play button before starting, so repeated presses cannot call _onStart twice.
    /// </summary>
    private void OnPlay(object sender, EventArgs e)
    {
        _playButton.State = KButton.States.Disabled;
        if (_onStart != null)
            _onStart();
    }

    /// <summary>
    /// Same as OnPlay, but wired only when the view is opened in task mode.
    /// </summary>
    private void OnPlayTask(object sender, EventArgs e)
    {
        _playButton.State = KButton.States.Disabled;
        if (_onStart != null)
            _onStart();
    }

    /// <summary>
    /// Marks the scenario bought before starting, so the next view of it shows the plain Start
    /// button.
    /// </summary>
    private void OnPlayWithPay(object sender, EventArgs e)
    {
        _playButton.State = KButton.States.Disabled;

        // Указать, что уровень куплен
        Player.RealPlayer.SaveScenarioBought(_scenario, true);

        if (_onStart != null)
            _onStart();
    }

    /// <summary>
    /// Handles the in-app offer result; only Accepted records the purchase and starts the scenario.
    /// </summary>
    private void OnLevelBought(GameOffer sender, GameOfferResultCode res)
    {
        if (res == GameOfferResultCode.Accepted)
        {
            Player.RealPlayer.SaveScenarioBought(_scenario, true);

            if (_onStart != null)
                _onStart();
        }
    }

    static void OnFollowFb(object sender, EventArgs e)
    {
        Help.OpenIxlariaFbPage();
    }

    /// <summary>
    /// Opens the upgrade dialog for the reward card view attached in Load.
    /// </summary>
    private void OnRewardTap(CardView view, Vector3 pos, Vector2 scrPos)
    {
        SceneController.Instance.DialogsPool.ShowDialog(
            UnitUpgradeDialog.Show(_reward, null, true)
            );
    }

    #endregion

    private void Load(Scenario scenario, Boolean taskView)
    {
        _scenario = scenario;

        #region Фон

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);

        #endregion

        #region Контент

        _panel = new GameObject("Panel").AddComponent<StackPanel>();
        _panel.transform.parent = _back.transform;
        _panel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        _panel.Offset = 40;
        _panel.ZOffset = -0.02f;
        _panel.Load();

        _title = new GameObject("Title").AddComponent<KText>();
        _title.FontPath = "Fonts/Rodchenko";
        _title.FontSize = 36;
        _title.Color = Palette.AlmostBlack;
        _title.Text = _scenario.Name.ToLower();
        _title.Load();
        _panel.AddChild(_title);

        _art = new GameObject("Art").AddComponent<KSprite>();
        _art.Load("Atlases/Scenarios/Scenarios", _scenario.Art);
        _panel.AddChild(_art);

        // This width is shared by the title, the text blocks and the background: art width plus
        // both side margins plus 60. A 400-wide art gives 492, and the description and task then
        // wrap at 80% of that, 393.6.
        Single maxWidth = _art.Size.x + LEFT_RIGHT_MARGIN * 2 + 60;
        _title.MaxWidth = maxWidth;

        _description = new GameObject("Description").AddComponent<KText>();
        _description.FontPath = "Fonts/MyriadPro";
        _description.FontSize = 30;
        _description.Color = Palette.AlmostBlack;
        _description.Text = _scenario.Description;
        _description.MaxWidth = maxWidth * 0.8f;
        _description.Load();
        _panel.AddChild(_description);

        #region Task

        // Non-negative Ids get the task, play button and reward. Negative Ids get the follow
        // button and no reward.
        if (_scenario.Id >= 0)
        {
            _task = new GameObject("Task").AddComponent<KText>();
            _task.FontPath = "Fonts/Rodchenko";
            _task.FontSize = 30;
            _task.Color = Palette.AlmostBlack;
            _task.Text = _scenario.Task;
            _task.MaxWidth = maxWidth * 0.8f;
            _task.Load();
            _panel.AddChild(_task);
            
            _playButton = new GameObject("Play").AddComponent<DialogButton>();

            // Task mode shows an ok button. Otherwise a bought scenario gets a Start button, and
            // an unbought one gets a Stars button loaded with 300 plus an optional in-app offer.
            if (taskView)
            {
                _playButton.Load("ok", DialogButton.Resource.None, -1, Palette.MoneyGreen);
                _playButton.OnPressed += OnPlayTask;
            }
            else if (Player.RealPlayer.IsScenarioBought(_scenario))
            {
                // Уровень уже куплен:
                _playButton.Load(LangLibrary.GetText("Scenario.Start"), DialogButton.Resource.None, -1, Palette.MoneyGreen);
                _playButton.OnPressed += OnPlay;
            }
            else
            {
                // Уровень не куплен:
                _playButton.Load(String.Empty, DialogButton.Resource.Stars, 300);
                _playButton.OnPressed += OnPlayWithPay;

                // Уменьшить размер
                _playButton.Size = SMALL_BUTTON_SIZE;

                // Оффер... может быть нулевым, если ID уровня <= 0 или нет оффера для этого ID
                _iapButton = InAppOfferButton.Create(_scenario.Product, null, SMALL_BUTTON_SIZE, InAppOfferFlags.Autoload);
                if (_iapButton != null)
                    _iapButton.OfferResult += OnLevelBought;
            }

            _panel.AddChild(_playButton);
        }
        else
        {
            KSlicedButton button = new GameObject("FbButton").AddComponent<KSlicedButton>();
            button.CollectionPath = "Atlases/Gameplay/Gameplay";
            button.NormalSpritePath = "Rect";
            button.FontPath = "Fonts/MyriadPro";
            button.FontSize = 30;
            button.Text = LangLibrary.GetText("Fb.Follow");
            button.NormalColor = Palette.Facebook;
            button.Load();
            button.Size = new Vector2(380, 75);
            button.Label.transform.Translate(15f, 0f, 0f);
            button.OnPressed += OnFollowFb;

            KSprite icon = new GameObject("Icon").AddComponent<KSprite>();
            icon.Load("Atlases/MainMenu/MainMenu", "Fb2");
            icon.transform.parent = button.transform;
            // Places the icon 80 in from the button's left edge and offsets it vertically by half
            // the difference between the button and icon heights.
            icon.transform.localPosition = new Vector3(button.Size.x * -0.5f + 80, (button.Size.y - icon.Size.y) * -0.5f + 1f, - 0.1f);

            _panel.AddChild(button);
        }
        _panel.Sort();

        #endregion

        #endregion

        #region Располагаем IAP

        // Runs after _panel.Sort(). The offer button takes the play button's position, then the
        // two shift 125 apart each way (half of 230 plus 10), leaving 20 between them.
        if (_iapButton != null)
        {
            _iapButton.transform.parent = _playButton.transform.parent;
            _iapButton.transform.localPosition = _playButton.transform.localPosition;
            _iapButton.transform.Translate(SMALL_BUTTON_SIZE.x * -0.5f - 10f, 0, 0);

            _playButton.transform.Translate(SMALL_BUTTON_SIZE.x * 0.5f + 10f, 0, 0);
        }

        #endregion

        // Background height is the laid-out panel height plus 120: two 20 margins plus 80.
        _back.Size = new Vector2(maxWidth, _panel.Size.y + TOP_BOTTON_MARGIN * 2 + 80);

        #region Награда

        if (_scenario.Id >= 0)
        {
            if (!Player.RealPlayer.IsScenarioCompleted(_scenario))
            {
                // Scenario.Reward is cast to an index into CardsLibrary.Cards. The card is placed
                // at (224, 25) on the art and tilted 8.4 degrees.
                _reward = new Card(CardsLibrary.Cards[(Int32)_scenario.Reward]).CreateView(true, true, 0);
                _reward.transform.parent = _art.transform;
                _reward.transform.localPosition = new Vector3(56 * 4, 25, -0.1f);
                _reward.transform.localRotation = Quaternion.Euler(0f, 0f, 8.4f);
                _reward.OnTap += OnRewardTap;

                // Five card backs form a pile behind the reward. Each step moves (-5, -7) and 0.01
                // deeper, so the fifth sits at (-25, -35) from the card.
                for (Int32 i = 0; i < 5; i++)
                {
                    KSprite back = new GameObject(i.ToString()).AddComponent<KSprite>();
                    back.Load("Atlases/Cards/Cards", "Back");
                    back.transform.parent = _reward.transform.parent;
                    back.transform.localRotation = _reward.transform.localRotation;
                    back.transform.localPosition = _reward.transform.localPosition + new Vector3(-5f, -7f, 0.01f) * (i + 1);
                }
            }
            else
            {
                // A completed scenario shows only a card back in the same spot, with no tap
                // handler.
                KSprite reward = new GameObject("Reward").AddComponent<KSprite>();
                reward.Load("Atlases/Cards/Cards", "Back");
                reward.transform.parent = _art.transform;
                reward.transform.localPosition = new Vector3(56 * 4, 25, -0.1f);
                reward.transform.localRotation = Quaternion.Euler(0f, 0f, 8.4f);
            }
        }
        else
        {
            // Without the task block, the title and panel are shifted and the background is made
            // 40 shorter.
            _title.transform.Translate(0, -40, 0);
            _panel.transform.Translate(0, 20, 0);
            _back.Size -= new Vector2(0, 40);
        }

        #endregion
    }

    public void AnimateIn(Boolean left = true, Action callback = null)
    {
        SoundManager.Instance.PlaySfx("Audio/SFX/window_open", true);

        // Starts collapsed on X, 0.8 target-screen widths right of center (left of center when
        // left is false). Over 0.5 with exponential easing it scales to 1 and moves to center,
        // then calls callback.
        transform.localScale = new Vector3(0f, 1f, 1f);

        transform.position = Help.ScreenCenter + new Vector3(Help.TargetScreenSize.x * (left ? 0.8f : -0.8f), 0f, 0f);
        RunAction(
            new ActionSequence(
                new ActionEaseExponentialInOut(
                    new ActionUnion(
                        new ActionScaleTo(1f, 0.5f), new ActionPositionTo(Help.ScreenCenter, 0.5f))),
                new ActionCallFunc(delegate
                {
                    if (callback != null)
                        callback();
                })
            ));
    }

    /// <summary>
    /// Mirrors AnimateIn: collapses X while moving 0.8 screen widths toward the side given by left.
    /// It runs callback before destroying the GameObject, so the callback still sees a live view.
    /// </summary>
    public void AnimateOut(Boolean left = true, Action callback = null)
    {
        SoundManager.Instance.PlaySfx("Audio/SFX/window_close", true);

        RunAction(
            new ActionSequence(
                new ActionEaseExponentialInOut(
                    new ActionUnion(
                        new ActionScaleTo(0f, 0.5f, Axes.X), new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * (left ? -0.8f : 0.8f), 0f, 0f), 0.5f))),
                new ActionCallFunc(delegate
                {
                    if (callback != null)
                        callback();
                    Destroy(this.gameObject);
                })
            ));
    }
}
