/*
 * Moves the game between its top-level states: it leaves the current screen for the world map or
 * the result screen, resets the session, and checks whether a scenario has been won or lost.
 * ExitToMap, EndGame and the central button's Army press all follow the same steps. They first
 * clear Gameplay.RootControl, then close the old screen, then open the next one from the close
 * callback, or at once when no screen is open. CheckScenario's dialogs lead to EndGame. The other
 * helpers set the session mark, shift reputations, toggle the quest button, offer purchases, and
 * fade mist in and out.
 */
using Alpha;
using UnityEngine;

public static partial class Help
{
    /// <summary>
    /// RootControl is cleared before the old screen starts closing, so
    /// TutorialControl.CurrentScreen already reads null while it closes. endTurn and
    /// lastAudienceRegion go unchanged to Gameplay.OpenWorldMap.
    /// </summary>
    public static void ExitToMap(bool endTurn = false, int lastAudienceRegion = -1)
    {
        Gameplay gameplay = Gameplay.Instance;
        IGameState root = gameplay.RootControl;
        gameplay.RootControl = null;
        System.Action open = delegate
        {
            gameplay.OpenWorldMap(endTurn, lastAudienceRegion);
        };
        if (root != null)
        {
            root.Close(open);
        }
        else
        {
            open();
        }
    }

    public static void EndGame(bool lost)
    {
        Gameplay gameplay = Gameplay.Instance;
        IGameState root = gameplay.RootControl;
        gameplay.RootControl = null;
        System.Action open = delegate
        {
            // This runs only after the old screen has finished closing. The result screen is
            // parented to Gameplay, and then the GUI is hidden and effects are stopped.
            ResultControl result = new GameObject("Result").AddComponent<ResultControl>();
            result.transform.parent = gameplay.transform;
            result.Load();
            gameplay.HideGui();
            gameplay.StopAllEffects();
        };
        if (root != null)
        {
            root.Close(open);
        }
        else
        {
            open();
        }
    }

    /// <summary>
    /// The deleted save is the campaign file when there is no session or no scenario, and the
    /// scenario file otherwise. A restart starts a fresh session of the same kind, and anything
    /// else sends the player to the main menu.
    /// </summary>
    public static void ResetGame(bool restart)
    {
        GameSession old = GameSession.Current;
        Scenario scenario = old != null ? old.Scenario : null;
        StorageOld.Delete(scenario == null ? GameSession.CAMPAIGN_FILE_NAME : GameSession.SCENARIO_FILE_NAME);
        if (restart)
        {
            GameSession.Current = scenario != null ? new GameSession(scenario) : new GameSession();
        }
        else
        {
            Player.RealPlayer.CurrentState = Player.SessionState.MainMenu;
        }
    }

    /// <summary>
    /// Returns true when a defeat or win dialog was shown and false otherwise, which includes every
    /// campaign session. Defeat is checked first, so if both triggers fire the player loses.
    /// </summary>
    public static bool CheckScenario()
    {
        Scenario scenario = GameSession.Current.Scenario;
        if (scenario == null)
        {
            return false;
        }
        if (scenario.LooseTrigger != null && scenario.LooseTrigger())
        {
            SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateScenarioDefeat(delegate(DialogResult res)
            {
                EndGame(true);
            }));
            return true;
        }
        if (scenario.WinTrigger != null && scenario.WinTrigger())
        {
            // Marked won when the player takes the reward, so that a game saved with this dialog open still gives it.
            bool firstWin = !Player.RealPlayer.IsScenarioCompleted(scenario);
            SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateScenarioWin(delegate(DialogResult res)
            {
                Player.RealPlayer.SaveScenarioCompleded(scenario);
                // Repeat wins go straight to the result screen. A first win shows the reward cards
                // splash, and CardsSplash is cleared when it closes, before EndGame.
                if (!firstWin)
                {
                    EndGame(false);
                    return;
                }
                Gameplay gameplay = Gameplay.Instance;
                gameplay.CardsSplash = CardsSplashController.Create();
                gameplay.CardsSplash.transform.parent = gameplay.transform;
                gameplay.CardsSplash.Load(scenario.Reward);
                gameplay.CardsSplash.Show(true, delegate(DialogResult close)
                {
                    gameplay.CardsSplash = null;
                    EndGame(false);
                });
            }));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Null or empty marks keep the previous mark.
    /// </summary>
    public static void SaveMark(string mark)
    {
        if (!string.IsNullOrEmpty(mark))
        {
            GameSession.Current.Mark = mark;
        }
    }

    /// <summary>
    /// Adds pattern[i] to faction i; entries beyond the shorter array are ignored. Example: pattern
    /// {2, -1} on a region with three factions raises the first by 2, lowers the second by 1 and
    /// leaves the third alone.
    /// </summary>
    public static void ApplyReputationPattern(Region region, int[] pattern, bool showChanges)
    {
        for (int i = 0; i < pattern.Length && i < region.Factions.Length; i++)
        {
            region.Factions[i].Reputation += pattern[i];
        }
    }

    public static void QuestControlButtonVisible(bool visible)
    {
        if (QuestControl.Instance == null)
        {
            return;
        }
        if (visible)
        {
            QuestControl.Instance.ShowButton(true);
        }
        else
        {
            QuestControl.Instance.HideButton(true);
        }
    }

    // Leaving the result screen in the free edition offers, in turn, the no-ads purchase and the full version
    // (each while not taken); the action runs once the offer is closed.
    public static void ShowEndSessionOffer(System.Action then)
    {
        Player player = Player.RealPlayer;
        Dialog offer = null;
        if (AppProfile.Instance.IsFree)
        {
            // The post-increment alternates the offers across calls. Index 0 offers no-ads, 1 the
            // full version, 2 no-ads again. When the due offer is already taken, nothing is shown,
            // but the counter still advances.
            int index = player.EndSessionDialogIndex++;
            if (index % 2 == 0 && !player.IsNoAdsPurchased)
            {
                offer = RemoveAdsDialog.Create();
            }
            else if (index % 2 == 1 && !player.IsMovedToFullVersion)
            {
                offer = FullVersionDialog.Create();
            }
        }
        if (offer == null)
        {
            if (then != null)
            {
                then();
            }
            return;
        }
        // Hooking then onto the dialog's callback makes it run when the offer closes.
        offer.Callback += then;
        SceneController.Instance.DialogsPool.ShowDialog(offer);
    }

    /// <summary>
    /// Shows "+amount" at from, waits 0.5 s, flies it in 0.7 s to where the counter was when this
    /// was called, then destroys it.
    /// </summary>
    public static void ShowMoneyBonus(int amount, Transform counter, Vector3 from, TextLabel.VerticalAlignment vertical, TextLabel.HorizontalAlignment horizontal)
    {
        KText text = new GameObject("MoneyBonus").AddComponent<KText>();
        text.transform.position = new Vector3(from.x, from.y, -30f);
        text.FontPath = "Fonts/Rodchenko";
        text.FontSize = 40;
        text.Color = Palette.MoneyGreen;
        text.VerticalAlignment = vertical;
        text.HorizontalAlignment = horizontal;
        text.Text = "+" + FormatMoney(amount);
        text.Load();
        text.RunAction(new ActionSequence(
            new ActionDelay(0.5f),
            new ActionEaseExponentialIn(new ActionPositionTo(new Vector3(counter.position.x, counter.position.y, -30f), 0.7f)),
            new ActionDestroy(text.gameObject)));
    }

    public static ShurikenMesh GenerateMist(Color color, Transform parent)
    {
        ShurikenMesh mist = new GameObject("Mist").AddComponent<ShurikenMesh>();
        // Without a parent, the mist is attached to Gameplay when one exists.
        if (parent == null && Gameplay.Instance != null)
        {
            parent = Gameplay.Instance.transform;
        }
        mist.transform.parent = parent;
        mist.ScreenWidth = TargetScreenMax.x;
        mist.ScreenHeight = TargetScreenMax.y;
        mist.Build(new Vector3(ScreenCenter.x, ScreenCenter.y, -8f), TargetScreenSize, color, 200f);
        // Built fully transparent, then faded up to the colour's own alpha over one second.
        mist.Color = new Color(color.r, color.g, color.b, 0f);
        mist.RunAction(new ActionOpacityTo(color.a, 1f));
        return mist;
    }

    public static void Dispel(ShurikenMesh mist)
    {
        if (mist == null)
        {
            return;
        }
        // Fades out over one second before destroying the object; a null mist is ignored.
        mist.RunAction(new ActionSequence(new ActionOpacityTo(0f, 1f), new ActionDestroy(mist.gameObject)));
    }
}
