/*
 * Builds the turn report screen: a title, a buildings header and a table of six faction rows,
 * sized to fit between the fixed top and bottom bars. The public Load applies an Answer: it
 * credits star coins, fills each row's Changes, resets the region's reputation changes, then has
 * the table animate the values. The private Load builds the layout and is shared with LoadState,
 * which rebuilds the screen from saved per-row changes with silent bonuses. The screen registers
 * for the back button, which exits to the region map, and it destroys itself after AnimateOut.
 */
using System;
using UnityEngine;

public class ReportControl : KGUI, IGameState, IBackCatcher
{
    /// <summary>
    /// Delay passed to the header and table animations.
    /// </summary>
    private const float DELAY = 0.08f;

    /// <summary>
    /// Heights in pixels kept free above and below the rows.
    /// </summary>
    private const int BOTTOM_BAR_HEIGHT = 240, TOP_BAR_HEIGHT = 180;

    public static readonly Vector3 BONUS_OFFSET = new Vector3(27f, 0, -1.1f);

    private KText _title;

    private BuildingsStatus _header;

    private ReportTable _table;

    /// <summary>
    /// Read once, when the component is created.
    /// </summary>
    private Region _region = GameSession.Current.ActiveRegion;

    public override void Load()
    {
        // Blocks the parameterless path so an Answer or saved state must be supplied.
        throw new NotSupportedException("You can't load ReportControl without parameters!");
    }

    public void Load(Answer answer, bool isActiveConsul = false, int starGained = 0)
    {
        if (starGained > 0)
        {
            Alpha.Player.RealPlayer.StarCoins += starGained;
            AchievementProgress.IncreaseBy("Starkeeper", starGained);
        }

        Load(false);

        // For each of the six rows in FACTIONS_ORDER, Changes is 0 if the faction is jailed, or if
        // an active consul received a change of zero or less; otherwise it is the answer's value.
        // For example, a consul answer with -2 stores 0.
        for (int i = 0; i < 6; i++)
            _table[i].Changes = (isActiveConsul && answer.Reputation[GameConst.FACTIONS_ORDER[i]] <= 0) || _region.Factions[GameConst.FACTIONS_ORDER[i]].Jailed > 0 ? 0 : answer.Reputation[GameConst.FACTIONS_ORDER[i]];

        // Runs after the rows' Changes are filled and before the table animates.
        _region.ResetReputationChanges();

        _table.UpdateValues(answer,
            0.72f,
            isActiveConsul);

        Help.SaveMark(answer.Mark);
    }

    private void Load(bool silentBonuses, int[] changes = null)
    {
        GameSession.Current.State = GameSession.States.Report;
        BackButtonHelper.Instance.Add(this);

        transform.position = new Vector3(0f, 0f, -5f);

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = this.transform;
        _title.FontPath = "Fonts/Rodchenko";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
        _title.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _title.FontSize = 30;
        // The title starts fully transparent so AnimateIn can fade it in.
        _title.Color = new Color(0f, 0f, 0f, 0f);
        _title.Text = LangLibrary.GetText("Report.Title");
        _title.Load();
        _title.transform.localPosition = new Vector3(
            Help.ScreenCenter.x,
            (Help.TargetScreenMax.y - TOP_BAR_HEIGHT + _title.Size.y),
            -4f
        );

        _header = new GameObject("Header").AddComponent<BuildingsStatus>();
        _header.transform.parent = this.transform;
        _header.Load(_region, false);
        _header.transform.localPosition = new Vector3(
            Help.ScreenCenter.x,
            (Help.TargetScreenMax.y - TOP_BAR_HEIGHT - _header.Size.y * 0.5f),
            -0.1f
        );

        // Row height is the screen height left after the bars and header, split into six and
        // truncated. Both values must be set before _table.Create, because every row reads them.
        FactionReport.Height = (int)((Help.TargetScreenSize.y - BOTTOM_BAR_HEIGHT - TOP_BAR_HEIGHT - _header.Size.y) / 6f);
        FactionReport.Width = (int)Help.TargetScreenSize.x;

        _table = new GameObject("Table").AddComponent<ReportTable>();
        _table.transform.parent = this.transform;
        // Places the first row's centre half a row below the header.
        _table.transform.localPosition = new Vector3(
            Help.ScreenCenter.x,
            (Help.TargetScreenMax.y - TOP_BAR_HEIGHT - _header.Size.y - FactionReport.Height * 0.5f),
            -0.1f
        );
        _table.Create(_region, silentBonuses, changes);

        base.Load();
        AnimateIn();
        Gameplay.Instance.RootControl = this;

        SoundManager.Instance.PlaySfx("Audio/SFX/ui_stats_window_appear", false);
    }

    private void AnimateIn(Action callBack = null)
    {
        _title.RunAction(new Alpha.ActionColorTo(new Color(0f, 0f, 0f, 1f), 0.5f));
        _header.AnimateIn(DELAY);

        _table.AnimateIn(DELAY, null, 0.16f);

        // Runs only while the audience tutorial step is 0: it bumps the step, disables the consul
        // button and adds a tutorial step.
        if (Alpha.Player.RealPlayer.AudienceTutorialStep == 0)
        {
            Alpha.Player.RealPlayer.AudienceTutorialStep++;
            Gameplay.Instance.Consul.State = KButton.States.Disabled;
            TutorialControl.Instance.AddStep(13);
        }
    }

    private void AnimateOut(Action callback)
    {
        _title.RunAction(new Alpha.ActionColorTo(new Color(0f, 0f, 0f, 0f), 0.5f));
        _header.AnimateOut(DELAY);

        // The caller's callback runs after the table finishes animating out, and the screen is
        // destroyed right after.
        _table.AnimateOut(DELAY, () =>
        {
            if (callback != null) callback();
            Destroy(this.gameObject);
        }, 0.16f);
    }

    public override void Close(Action callBack)
    {
        AnimateOut(callBack);
    }

    protected override void OnDestroy()
    {
        // Unregisters from the back button handler so it no longer reaches a destroyed screen.
        BackButtonHelper.Instance.Free(this);

        base.OnDestroy();
    }

    public void SaveState(GameSession session)
    {
        // Stores each row's Changes under keys ReputationChanges0 to ReputationChanges5. LoadState
        // reads the same six keys and needs all of them present.
        for (int i = 0; i < 6; i++)
            session.AddValue("ReputationChanges" + i.ToString(), _table[i].Changes);
    }

    public void LoadState(GameSession session)
    {
        int[] changes = new int[6];

        for (int i = 0; i < 6; i++)
            changes[i] = (int)session.StateValues["ReputationChanges" + i.ToString()].Value;

        Load(true, changes);
    }

    public Action OnBackButtonPressed
    {
        get
        {
            // Returns no handler while the screen is locked or the central button is not Normal.
            // The handler locks the screen first, so repeated presses do not exit twice.
            if (IsLocked || Gameplay.Instance.CentralButton.State != KButton.States.Normal)
                return null;

            return () =>
            {
                IsLocked = true;
                Help.ExitToMap(true, _region.Id);
            };
        }
    }
}
