/*
 * Shows a yes/no question dialog for a faction audience, a faction plot or the tutorial, and then
 * applies the chosen answer. LoadNew or LoadState picks the faction and question through
 * LoadQuestion, and InternalLoad builds the icon, title, two answer buttons and their texts,
 * subscribes to ConsulChangedEvent, animates in and becomes the root control. A button press first
 * runs the optional YesAction or NoAction gate. If the gate passes, the control locks itself,
 * counts achievements, flips the button, may fly a coin star, and then Answer spawns a
 * ReportControl and animates out, destroying this object. ReputationHint and ReputationIcon draw
 * the expected reputation changes under each button once the consul is active.
 */
using System;
using System.Collections.Generic;
using Alpha;
using static Alpha.Player;
using Hive.GameCenter;
using UnityEngine;

public class QuestionControl : KText, IGameState
{
    #region Constants

    /// <summary>
    /// Shared height of both answer buttons; the no button is also offset downward by the yes
    /// button's height, so the two stack without a gap.
    /// </summary>
    private const int BUTTONS_HEIGHT = 190;

    #endregion

    private KSprite _icon;
    private KText _title;
    private KSimpleButton _yesButton;
    private KSimpleButton _noButton;
    /// <summary>
    /// Captured when the component is created, so the region active at that moment serves for the
    /// jail, faction lookup and audience bookkeeping for this dialog's whole life.
    /// </summary>
    private Region _region = GameSession.Current.ActiveRegion;
    private KSprite _star;
    /// <summary>
    /// Byte.MaxValue means no star; 1 puts the coin star on the yes button and 2 on the no button.
    /// </summary>
    private byte _starPosition = Byte.MaxValue;
    private ReputationHint _yesHint;
    private ReputationHint _noHint;
    private Faction _faction;
    private Question _question;
    private bool _isActiveConsul;

    /// <summary>
    /// Gate delegates run before an answer is applied; returning false abandons the press. When
    /// several handlers are added with +=, all run and the last one's result decides.
    /// </summary>
    public Func<bool> YesAction;
    public Func<bool> NoAction;
    /// <summary>
    /// Set only by LoadState, when a restored question is a plot.
    /// </summary>
    public bool IsPlotLoaded;

    public override void Load()
    {
        // This control needs a faction or tutorial setup, so entry goes through LoadNew,
        // LoadTutorial or LoadState instead.
        throw new NotSupportedException("Loading QuestionControl without parameters doesn't supported!");
    }

    /// <summary>
    /// The faction must not be null, because LoadQuestion reads its ActiveTrouble and Id.
    /// </summary>
    public void LoadNew(Faction faction)
    {
        _faction = faction;
        LoadQuestion();
        InternalLoad();
    }

    void InternalLoad()
    {
        GameSession.Current.State = GameSession.States.Question;

        // Transform
        transform.position = Help.ScreenCenter + new Vector3(0, 195, -2);
        // Title
        HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        VerticalAlignment = TextLabel.VerticalAlignment.Center;
        FontSize = 36;
        FontPath = "Fonts/MyriadPro";
        MaxWidth = Help.ScreenSize.x * 0.95f;
        Color = Color.black;

        // The faction is null only on the tutorial path, so the icon and title exist only for real
        // questions; AnimateIn and AnimateOut repeat this check before touching them.
        if (_faction != null)
        {
            _icon = new GameObject("Icon").AddComponent<KSprite>();
            _icon.transform.parent = transform;
            _icon.Load("Atlases/Gameplay/Gameplay", _faction.KeyName + "Small");
            _icon.transform.localPosition = new Vector3(0, 200, 0);

            _title = new GameObject("Title").AddComponent<KText>();
            _title.transform.parent = transform;
            _title.FontPath = "Fonts/MyriadPro";
            _title.FontSize = 30;
            _title.Text = _faction.Name;
            // The title starts fully transparent and AnimateIn fades it to AlmostBlack.
            _title.Color = new Color(0, 0, 0, 0);
            _title.Load();
            _title.transform.localPosition = new Vector3(0, 140, 0);

            // Remembers the last audience; the plot YesAction resets it to -1 when jailing
            // succeeds.
            _region.LastAudienceFaction = _faction.Id;
        }

        // Yes button
        _yesButton = new GameObject("YesButton").AddComponent<KSimpleButton>();
        _yesButton.transform.parent = transform;
        _yesButton.transform.localPosition = new Vector3(0, -230, 2);
        _yesButton.Size = new Vector3(Help.TargetScreenSize.x * 0.9f, BUTTONS_HEIGHT);
        _yesButton.FontPath = "Fonts/MyriadPro";
        _yesButton.FontSize = 35;
        _yesButton.OnPressed += YesButtonPressed;
        _yesButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_accept");
        _yesButton.Load();

        _noButton = new GameObject("NoButton").AddComponent<KSimpleButton>();
        _noButton.transform.parent = transform;
        _noButton.transform.localPosition = _yesButton.transform.localPosition;
        // Starts from the yes button's position and moves down by its height, so with the 190
        // height the no button sits one full button below.
        _noButton.transform.Translate(0, -_yesButton.Size.y, 0);
        _noButton.Size = new Vector3(Help.TargetScreenSize.x * 0.9f, BUTTONS_HEIGHT, 2);
        _noButton.FontPath = "Fonts/MyriadPro";
        _noButton.FontSize = 35;
        _noButton.NormalColor = Palette.DarkRed;
        _noButton.OnPressed += NoButtonPressed;
        _noButton.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_decision_deny");
        _noButton.Load();

        // Set Star position
        if (_question.Type == Question.Types.Audience)
        {
            // A position restored from a save is kept; otherwise it is rolled once, and NextDouble
            // above 0.5 gives 1 (yes), else 2 (no).
            if (_starPosition == Byte.MaxValue)
                _starPosition = Help.Random.NextDouble() > 0.5 ? (byte)1 : (byte)2;
        }
        else
        {
            // Questions that are not audiences get no star, and their negative answer's cost is
            // overridden with the bribe constant.
            _question.Negative.Cost = GameConst.FACTIONS_BRIBE_COST;
        }

        // Text
        Text = LangLibrary.GetText(_question.Text);
        // A nonzero cost adds a second line: a positive value is labelled as a cost, a negative
        // one as profit, and the absolute amount is shown, so -300 reads as a profit of 300.
        _yesButton.Text = LangLibrary.GetText(_question.Positive.Text) +
                          (_question.Positive.Cost != 0
                              ? string.Format("\n{0}: {1}",
                                  _question.Positive.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"),
                                  Help.FormatMoney(Math.Abs(_question.Positive.Cost)))
                              : string.Empty);
        _noButton.Text = LangLibrary.GetText(_question.Negative.Text) +
                         (_question.Negative.Cost != 0
                             ? string.Format("\n{0}: {1}",
                                 _question.Negative.Cost > 0 ? LangLibrary.GetText("Game.Cost") : LangLibrary.GetText("Game.Profit"),
                                 Help.FormatMoney(Math.Abs(_question.Negative.Cost)))
                             : string.Empty);

        // Runs after Text and the font settings are assigned so the label loads with them.
        base.Load();
        // Removed again in OnDestroy.
        Events.Instance.AddListener<ConsulChangedEvent>(OnConsulCalled);
        AnimateIn();
        Gameplay.Instance.RootControl = this;

        SoundManager.Instance.PlaySfx("Audio/SFX/ui_decision_window_appear", false);
    }

    void LoadQuestion(int questionId = -1)
    {
        // The plot branch applies only while the faction's active trouble is a plot, and it also
        // attaches the plot gate handlers. A negative questionId pulls a fresh question, while any
        // other id fetches that exact question, as LoadState does.
        if (_faction.ActiveTrouble != null && _faction.ActiveTrouble.Type == FactionTrouble.Types.Plot)
        {
            _question = questionId < 0 ? QuestionsPool.PullNewQuestion(_faction.Id, Question.Types.Plot) : QuestionsPool.GetQuestionById(questionId);
            // Tries to jail the faction. On success it runs a one-time tutorial, counts
            // achievements and lets the press continue. On failure it shows a tutorial or a build
            // or upgrade dialog whose callback presses yes again, rerunning this gate, and returns
            // false meanwhile.
            YesAction += () =>
            {
                if (_region.Jail.JailFaction(_faction))
                {
                    if (RealPlayer.FactionJailedTutorialEnabled)
                    {
                        RealPlayer.FactionJailedTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(46);
                    }
                    _region.LastAudienceFaction = -1;
                    AchievementProgress.IncreaseBy("Visionary", 1);
                    AchievementProgress.IncreaseBy("Conqueror", 1);
                    return true;
                }

                if (RealPlayer.NeedJailTutorialEnabled)
                {
                    RealPlayer.NeedJailTutorialEnabled = false;
                    TutorialControl.Instance.AddStep(45, () => _yesButton.InvokePress());
                    return false;
                }

                if (_region.Jail.Level <= 0)
                {
                    // With no jail built, a Yes result sets the jail to level 1, counts Manowner
                    // outside the home region, and retries the press.
                    SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Build(_region.Jail, res =>
                    {
                        if (res == DialogResult.Yes)
                        {
                            _region.Jail.Level = 1;
                            if (_region != GameSession.Current.World.Home)
                                AchievementProgress.IncreaseBy("Manowner", 1);
                            _yesButton.InvokePress();
                        }
                    }));
                }
                else
                {
                    // After the upgrade dialog closes, the press is retried only if the jail
                    // reports a free ward, whatever the dialog result.
                    SceneController.Instance.DialogsPool.ShowDialog(BuildingUpgradeDialog.Show(_region.Jail, true, res =>
                    {
                        if (_region.Jail.IsLeftFreeWard())
                            _yesButton.InvokePress();
                    }));
                }

                return false;
            };
            // Refusing a plot counts as a bribe, whose cost InternalLoad set, and always lets the
            // answer go ahead.
            NoAction += () =>
            {
                RealPlayer.TotalBribes++;
                AchievementProgress.IncreaseBy("Visionary", 1);
                AchievementProgress.IncreaseBy("Conqueror", 1);
                return true;
            };
        }
        else
        {
            _question = questionId < 0 ? QuestionsPool.PullNewQuestion(_faction.Id) : QuestionsPool.GetQuestionById(questionId);
        }
    }

    /// <summary>
    /// Builds a fixed question with zero costs and no faction. Both answers route to CloseTutorial,
    /// and the dialog is raised 100 units after loading.
    /// </summary>
    public void LoadTutorial()
    {
        _question = new Question
        {
            Type = Question.Types.Audience,
            Text = "Tutorial.Question",
            Positive = new Answer()
            {
                Text = "Tutorial.QuestionP",
            },
            Negative = new Answer()
            {
                Text = "Tutorial.QuestionN",
            }
        };

        YesAction += CloseTutorial;
        NoAction += CloseTutorial;

        InternalLoad();
        transform.Translate(0, 100, 0);
    }

    /// <summary>
    /// Returns false so the normal answer flow never runs. Instead, tutorial step 65 disables
    /// touch, waits one second, fades the dialog out and opens the world map.
    /// </summary>
    bool CloseTutorial()
    {
        TutorialControl.Instance.AddStep(65, () =>
        {
            SceneController.Instance.TouchEnabled = false;

            RunAction(new ActionSequence(
                new ActionDelay(1),
                new ActionCallFunc(t =>
                {
                    AnimateOut(() =>
                    {
                        Gameplay.Instance.OpenWorldMap(false, -1, true);

                        RealPlayer.HomeInvasionTutorialEnabled = false;
                    });
                })));
        });

        return false;
    }

    protected override void OnDestroy()
    {
        Events.Instance.RemoveListener<ConsulChangedEvent>(OnConsulCalled);
        base.OnDestroy();
    }

    /// <summary>
    /// Events whose Left is at least the player's Consul value are ignored. Otherwise the consul
    /// counts as used for this dialog, which drives the hints, the report and the saved state.
    /// </summary>
    void OnConsulCalled(ConsulChangedEvent e)
    {
        if (e.Left >= RealPlayer.Consul)
            return;

        _isActiveConsul = true;
        ShowHints();

        // On audience tutorial step 1, re-enables the answer buttons that AnimateIn disabled and
        // moves the tutorial on.
        if (RealPlayer.AudienceTutorialStep == 1)
        {
            RealPlayer.AudienceTutorialStep++;
            _yesButton.State = KButton.States.Normal;
            _noButton.State = KButton.States.Normal;
            TutorialHand.DestroyHand();
            TutorialControl.Instance.AddStep(16);
        }
    }
    #region Star management

    /// <summary>
    /// Idempotent: it creates nothing if a star already exists or no position was chosen. The star
    /// is parented to the chosen button, near its left edge at x = -ScreenCenter.x + 75.
    /// </summary>
    void LoadStar()
    {
        if (_star != null) return;
        if (_starPosition == Byte.MaxValue) return;

        _star = new GameObject("Star").AddComponent<KSprite>();
        _star.transform.parent = _starPosition == 1 ? _yesButton.transform : _noButton.transform;
        _star.transform.localScale = new Vector3(1, 1, 1);
        _star.SortingOrder = 1;
        _star.Load("Atlases/Gameplay/Gameplay", "CoinsIcon");
        _star.transform.localPosition = new Vector3(-Help.ScreenCenter.x + 75, 0, -0.01f);
    }

    /// <summary>
    /// Without a star the callback runs at once. Otherwise the star detaches from its button when
    /// the 0.6 s flight to the coins bar starts, and on arrival the callback runs, a sound plays
    /// and the star is destroyed.
    /// </summary>
    void AnimateStar(Action callback)
    {
        LoadStar();
        if (_star == null)
        {
            if (callback != null) callback();

            return;
        }
        
        Animations.FlyToBar(_star, Gameplay.Instance.CoinsPosition, 0.6f, () => _star.transform.parent = null, () =>
        {
            if (callback != null) callback();

            SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase", false);

            Destroy(_star.gameObject);
        });
    }

    #endregion

    // Show hints with expected reputation changes
    void ShowHints()
    {
        // Each answer gets a hint 95 units above its button's centre, built from that answer's
        // Reputation array.
        _yesHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
        _yesHint.transform.parent = _yesButton.transform;
        _yesHint.transform.localPosition = new Vector3(0, 95, -2);
        _yesHint.Create(_region, _question.Positive.Reputation);
        _noHint = new GameObject("ConsulHint").AddComponent<ReputationHint>();
        _noHint.transform.parent = _noButton.transform;
        _noHint.transform.localPosition = new Vector3(0, 95, -2);
        _noHint.Create(_region, _question.Negative.Reputation);

        // Once hints are shown, the star fades in from transparent over 0.5 s.
        LoadStar();
        if (_star != null)
        {
            _star.Color = Palette.WhiteTransparent;
            _star.RunAction(new ActionColorTo(Color.white, 0.5f));
        }
    }

    void YesButtonPressed(object sender, EventArgs e)
    {
        if (YesAction != null && !YesAction()) return;

        // Locking, disabling the consul and switching touch off stop a second answer; nothing in
        // this class turns touch back on after an answer.
        IsLocked = true;
        Gameplay.Instance.Consul.State = KButton.States.Disabled;
        SceneController.Instance.TouchEnabled = false;

        // The yes answer uses the question id and the no answer uses its negation, so question 17
        // matches achievement answer id 17 or -17.
        UpdateAchievementsByAnswer(_question.Id);

        if (_faction != null && _question.Type == Question.Types.Audience)
        {
            if (_faction.Id == 2)
                AchievementProgress.IncreaseBy("Righteous", 1);
            else if (_faction.Id == 4)
                AchievementProgress.IncreaseBy("Freedom", 1);
        }

        // When the star sits on this button, the star flight runs between the flip and Answer, and
        // Answer receives star = true.
        if (_starPosition == 1)
        {
            Animations.HorizontalFlip(_yesButton, 0, () => AnimateStar(() => Answer(_question.Positive, true, true)));
        }
        else
        {
            Animations.HorizontalFlip(_yesButton, 0, () => Answer(_question.Positive, true, false));
        }
        
        // Counters update right away, before the animations finish; _faction is non-null here,
        // because the tutorial question's gate always stops the press earlier.
        if (_question.Type == Question.Types.Audience)
        {
            RealPlayer.SetAudienceCount(_faction.KeyName, RealPlayer.GetAudienceCount(_faction.KeyName) + 1);
            RealPlayer.YesAnswers++;
        }
    }

    void NoButtonPressed(object sender, EventArgs e)
    {
        if (NoAction != null && !NoAction()) return;

        IsLocked = true;
        Gameplay.Instance.Consul.State = KButton.States.Disabled;
        SceneController.Instance.TouchEnabled = false;

        UpdateAchievementsByAnswer(-_question.Id);

        if (_starPosition == 2)
        {
            Animations.HorizontalFlip(_noButton, 0, () => AnimateStar(() => Answer(_question.Negative, false, true)));
        }
        else
        {
            Animations.HorizontalFlip(_noButton, 0, () => Answer(_question.Negative, false, false));
        }
        
        if (_question.Type == Question.Types.Audience)
        {
            RealPlayer.SetAudienceCount(_faction.KeyName, RealPlayer.GetAudienceCount(_faction.KeyName) + 1);
            RealPlayer.NoAnswers++;
        }
    }

    /// <summary>
    /// Each achievement whose AnswerIds contains the id is raised by one, in its session value for
    /// one-session achievements and otherwise in its lasting value; break keeps it to one increment
    /// per achievement even if the id is listed twice.
    /// </summary>
    static void UpdateAchievementsByAnswer(int answerId)
    {
        AchievementsCollection achievements = GameCenter.Achievements;
        for (int i = 0; i < achievements.Count; i++)
        {
            Achievement ach = achievements[i] as Achievement;
            if (ach == null || ach.AnswerIds == null) continue;

            for (int j = 0; j < ach.AnswerIds.Length; j++)
            {
                if (ach.AnswerIds[j] != answerId) continue;

                if (ach.OneSession)
                    ach.SessionValue += 1;
                else
                    ach.Value += 1;

                break;
            }
        }
    }

    #region Animation

    /// <summary>
    /// Fades the text from alpha 0 to 1 over 0.5 s while the buttons flip in. Only after the fade
    /// does touch come back and the consul button get its state, and a consul that is already
    /// active immediately gets its hints.
    /// </summary>
    void AnimateIn()
    {
        Color = new Color(Color.r, Color.g, Color.b, 0);

        if (_faction != null)
        {
            _icon.RunAction(new ActionColorTo(Color.white, 0.5f));
            _title.RunAction(new ActionColorTo(Palette.AlmostBlack, 0.5f));
        }

        Animations.HorizontalFlipIn(_yesButton);
        Animations.HorizontalFlipIn(_noButton);

        RunAction(new ActionSequence(new ActionColorTo(new Color(Color.r, Color.g, Color.b, 1), 0.5f), new ActionCallFunc(arg =>
        {
            SceneController.Instance.TouchEnabled = true;
            // The consul is offered only for audience questions not yet consulted, and only once
            // the audience tutorial has started.
            if (!_isActiveConsul && _question.Type == Question.Types.Audience && Gameplay.Instance.Consul != null && RealPlayer.AudienceTutorialStep > 0)
                Gameplay.Instance.Consul.State = KButton.States.Normal;

            if (_isActiveConsul)
            {
                Gameplay.Instance.Consul.State = KButton.States.Disabled;
                ShowHints();
            }
        })));

        // The home invasion tutorial takes over, and the audience tutorial steps are skipped.
        if (RealPlayer.HomeInvasionTutorialEnabled)
        {
            TutorialControl.Instance.AddStep(64);
            return;
        }

        // Step 0 keeps the consul disabled and queues the intro steps; step 1 forces the consul to
        // be used by disabling both answers until OnConsulCalled re-enables them.
        if (RealPlayer.AudienceTutorialStep == 0)
        {
            Gameplay.Instance.Consul.State = KButton.States.Disabled;
            TutorialControl.Instance.AddStep(12);
            TutorialControl.Instance.AddStep(20);
        }
        else if (RealPlayer.AudienceTutorialStep == 1)
        {
            Gameplay.Instance.Consul.State = KButton.States.Normal;
            _yesButton.State = KButton.States.Disabled;
            _noButton.State = KButton.States.Disabled;

            Events.Instance.Raise(new ConsulChangedEvent(RealPlayer.Consul));
            TutorialControl.Instance.AddStep(15, true, Help.Translate(Gameplay.Instance.Consul.transform.position, 0, 50, 0));
        }
    }

    /// <summary>
    /// For plots, a yes answer replaces the reputation with -1 for six factions. A no answer writes
    /// into the answer's existing array, giving 0 to every faction except the plotter, which gets
    /// SAFE_ZONE minus its reputation: for example, 10 if the safe zone were 40 and the reputation
    /// 30. The loop assumes six factions.
    /// </summary>
    void Answer(Answer answer, bool positive, bool star)
    {
        if (_question.Type == Question.Types.Plot)
        {
            if (positive)
            {
                answer.Reputation = new[] { -1, -1, -1, -1, -1, -1 };
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    answer.Reputation[i] = _region.Factions[i] == _faction ? GameConst.REPUTATION_SAFE_ZONE - _faction.Reputation : 0;
                }
            }
        }

        // The answer's cost is passed to the region as its additional outcome.
        _region.AdditionalOutcome = answer.Cost;

        // Parented to this control's parent so the report outlives this control, which AnimateOut
        // destroys.
        ReportControl control = new GameObject("Report").AddComponent<ReportControl>();
        control.transform.parent = transform.parent;
        control.Load(answer, _isActiveConsul, star ? 1 : 0);
        
        if (star) GameSession.Current.CoinsFromQuestions++;

        AnalyticsHelper.Instance.LogQuestionEvent(_faction, positive);

        // After the fade, the central button becomes a disabled end-turn button.
        AnimateOut(() =>
        {
            Gameplay.Instance.CentralButton.SetType(CentralButton.Types.EndTurn, null);
            Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
        });
    }

    /// <summary>
    /// Fades everything over 0.3 s. The caller's callback and the destruction of this object run
    /// only when the no button's flip-out ends, while the consul button is disabled immediately.
    /// </summary>
    void AnimateOut(Action callBack = null)
    {
        RunAction(new ActionColorTo(new Color(Color.r, Color.g, Color.b, 0), 0.3f));

        if (_faction != null)
        {
            _icon.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.3f));
            _title.RunAction(new ActionColorTo(new Color(0, 0, 0, 0), 0.3f));
        }

        Animations.HorizontalFlipOut(_yesButton);
        Animations.HorizontalFlipOut(_noButton, 0, () =>
        {
            if (callBack != null)
                callBack();

            Destroy(gameObject);
        });

        Gameplay.Instance.Consul.State = KButton.States.Disabled;
    }

    public override void Close(Action callBack)
    {
        AnimateOut(callBack);
    }

    #endregion
    #region Save state implementation

    /// <summary>
    /// The tutorial question stores only its flag. A real question stores what LoadState needs to
    /// rebuild it: faction id, question id, consul flag and star position.
    /// </summary>
    public void SaveState(GameSession session)
    {
        if (_faction == null)
        {
            session.AddValue("TutorialQuestion", true);
            return;
        }

        session.AddValue("TutorialQuestion", false);
        session.AddValue("Faction", _faction.Id);
        session.AddValue("Question", _question.Id);
        session.AddValue("Consul", _isActiveConsul);
        session.AddValue("Star", _starPosition);
    }

    public void LoadState(GameSession session)
    {
        // Tutorial?
        if ((bool) session.StateValues["TutorialQuestion"].Value)
        {
            LoadTutorial();
            return;
        }

        // The saved faction Id is used directly as an index into the region's factions.
        _faction = _region.Factions[(int) session.StateValues["Faction"].Value];
        // Passing the saved id fetches the same question and reattaches the plot gate handlers.
        LoadQuestion((int) session.StateValues["Question"].Value);
        _isActiveConsul = (bool) session.StateValues["Consul"].Value;
        // Restored before InternalLoad so the saved star position is kept rather than rolled
        // again.
        _starPosition = (byte) session.StateValues["Star"].Value;

        InternalLoad();
        IsPlotLoaded = _question.Type == Question.Types.Plot;
    }

    #endregion
}

#region Reputation hints

/// <summary>
/// Lays out a row of ReputationIcons, centred on this object, for the factions an answer would
/// raise.
/// </summary>
public class ReputationHint : UnityObject
{
    private List<ReputationIcon> _icons;

    /// <summary>
    /// repPattern is indexed by faction position and must be at least as long as region.Factions.
    /// Only positive entries get an icon, and even indexes are shaded.
    /// </summary>
    public void Create(Region region, int[] repPattern)
    {
        _icons = new List<ReputationIcon>();

        for (int i = 0; i < region.Factions.Length; i++)
        {
            if (repPattern[i] <= 0) continue;

            var icon = new GameObject(i.ToString()).AddComponent<ReputationIcon>();
            icon.transform.parent = transform;
            icon.transform.localPosition = new Vector3(0, 0, 0);
            icon.Load(region.Factions[i], repPattern[i], i % 2 == 0);
            _icons.Add(icon);
        }

        if (_icons.Count == 0) return;
        // Two icons shift apart by half the other's width plus 1: with size 90 they sit at +45.5
        // and -45.5, leaving a 1-unit gap.
        if (_icons.Count == 2)
        {
            _icons[0].transform.Translate((_icons[1].Size.x + 1) * 0.5f, 0, 0);
            _icons[1].transform.Translate((_icons[0].Size.x + 1) * -0.5f, 0, 0);
        }
        else
        {
            // The first icon moves right by half the row width less half its own width, and each
            // later icon steps left by the mean of the two widths plus 1. Three 90-wide icons land
            // at 91, 0 and -91, and a single icon stays at 0.
            _icons[0].transform.Translate((_icons[0].Size.x * _icons.Count + _icons.Count - 1 - _icons[0].Size.x) * 0.5f, 0, 0.1f);
            for (int i = 1; i < _icons.Count; i++)
                _icons[i].transform.localPosition = new Vector3(_icons[i - 1].transform.localPosition.x - (_icons[i - 1].Size.x + _icons[i].Size.x) * 0.5f - 1, 0, 0);
        }

        AnimateIn();
    }

    void AnimateIn()
    {
        // Each icon drops in after its own random delay of up to 0.5 s.
        for (int i = 0; i < _icons.Count; i++)
            Animations.DropDown(_icons[i], (float)(Help.Random.NextDouble() * 0.5));
    }
}

/// <summary>
/// Draws a faction's small icon over a coloured square, with the signed reputation change in the
/// square's lower-right corner.
/// </summary>
public class ReputationIcon : KSprite
{
    #region Constants

    public const int SIZE = 90;

    #endregion

    private KSlicedSprite _mesh;
    private KText _text;

    public override void Load()
    {
        throw new NotSupportedException("Loading ReputationIcon without parameters doesn't supported!");
    }

    public void Load(Faction faction, int reputation, bool isShade)
	{
        // Negative changes are clamped to 0.
        reputation = reputation > 0 ? reputation : 0;

		transform.Translate(0, 0, -0.1f);
        base.Load("Atlases/Gameplay/Gameplay", faction.KeyName + "Small");

		// Mesh
		_mesh = new GameObject("Back").AddComponent<KSlicedSprite>();
        _mesh.transform.parent = transform;
	    _mesh.transform.localPosition = new Vector3(0, 0, 0.1f);
		// The square is green if the resulting reputation would exceed the maximum level, red if
		// it would be at or below the warning level, and teal otherwise.
		_mesh.Color = faction.Reputation + reputation > GameConst.REPUTATION_MAX_LEVEL ? Palette.LightGreen : (faction.Reputation + reputation <= GameConst.REPUTATION_WARNING_LEVEL ? Palette.Red : Palette.Teal);
		// Shaded icons are lightened by 0.05 in each colour channel, so neighbours in the row can
		// be told apart.
		if (isShade) _mesh.Color = new Color(_mesh.Color.r + 0.05f, _mesh.Color.g + 0.05f, _mesh.Color.b + 0.05f, _mesh.Color.a);
		_mesh.Load("Atlases/Gameplay/Gameplay", "Rect"); 
		_mesh.Size = new Vector2(SIZE, SIZE);

		// Text
		_text = new GameObject("Text").AddComponent<KText>();
        _text.transform.parent = transform;
        // Anchored at (45, -45) and aligned right and top, so the number hangs from the square's
        // bottom-right corner.
        _text.transform.localPosition = new Vector3(SIZE/2, -SIZE/2, -4);
        _text.FontPath = "Fonts/Rodchenko";
        _text.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
        _text.VerticalAlignment = TextLabel.VerticalAlignment.Top;
	    _text.FontSize = 40;
		_text.Color = Color.white;
		// The "+0" format prints a sign, so 3 shows as "+3".
		_text.Text = reputation == 0 ? "0" : reputation.ToString("+0");
	}

    /// <summary>
    /// ReputationHint uses this size for its layout; it reads the mesh, so it is valid only after
    /// Load.
    /// </summary>
    public override Vector2 Size
    {
        get
        {
            return _mesh.Size;
        }
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            // The icon stays untinted and only its alpha changes, while the mesh and text keep
            // their own colours but take the same alpha, so one colour animation fades all three.
            base.Color = new Color(1, 1, 1, value.a);
            if (_mesh != null) _mesh.Color = new Color(_mesh.Color.r, _mesh.Color.g, _mesh.Color.b, value.a);
            if (_text != null) _text.Color = new Color(_text.Color.r, _text.Color.g, _text.Color.b, value.a);
        }
    }
}

#endregion
