using System;
using UnityEngine;

/// <summary>
/// Table of the six faction rows of a region with their reputation crosses
/// </summary>
public class ReportTable : KGUI
{
    private static readonly Color ROW_COLOR = new Color32(245, 245, 245, 255);
    private static readonly Color ROW_SHADE_COLOR = new Color32(230, 230, 230, 255);

    private FactionReport[] _rows;
    private Faction[] _factions;
    private KText[] _bonuses;

    /// <summary>
    /// Rows still animating an update; when it falls to 0 the end-turn button comes back. -1: no tracking
    /// </summary>
    public int ActiveUpdates;

    public FactionReport this[int row]
    {
        get { return _rows[row]; }
    }

    /// <summary>
    /// Build the rows in <see cref="GameConst.FACTIONS_ORDER"/>, each showing its last change
    /// </summary>
    public void Create(Region region, bool silentBonuses, int[] changes)
    {
        _rows = new FactionReport[6];
        _factions = new Faction[6];
        _bonuses = new KText[6];

        for (int i = 0; i < 6; i++)
        {
            _factions[i] = region.Factions[GameConst.FACTIONS_ORDER[i]];

            FactionReport row = new GameObject(_factions[i].KeyName).AddComponent<FactionReport>();
            row.transform.parent = transform;
            row.transform.localPosition = new Vector3(0, -i * FactionReport.Height, 0);
            row.transform.localScale = Vector3.one;
            row.Create(_factions[i], i % 2 == 0 ? ROW_COLOR : ROW_SHADE_COLOR, changes != null ? changes[i] : 0);
            row.gameObject.layer = gameObject.layer;
            _rows[i] = row;
        }

        UpdateBonuses(silentBonuses);
        base.Load();
    }

    /// <summary>
    /// Apply every row's changes to its faction with the row animation
    /// </summary>
    public void UpdateValues(Answer answer, float delay, bool consulActive)
    {
        ActiveUpdates = _rows.Length;

        for (int i = 0; i < _rows.Length; i++)
        {
            int value = _rows[i].UpdateValue(_rows[i].Changes, 0, delay, OnRowUpdated);
            // A row already at its bound (no cross to add or take) animates nothing and never calls back
            if (value == _factions[i].Reputation && _rows[i].Changes != 0 && _factions[i].Jailed <= 0)
                OnRowUpdated();
            _factions[i].Reputation = value;
        }
    }

    void OnRowUpdated()
    {
        if (ActiveUpdates <= 0 || --ActiveUpdates > 0)
            return;

        UpdateBonuses(false);

        // Кнопка окончания хода и касания включаются после того, как вопрос исчезнет
        RunAction(new Alpha.ActionSequence(new Alpha.ActionDelay(0.5f), new Alpha.ActionCallFunc(t =>
        {
            Alpha.SceneController.Instance.TouchEnabled = true;
            if (Gameplay.Instance != null && Gameplay.Instance.CentralButton != null)
                Gameplay.Instance.CentralButton.State = KButton.States.Normal;
        })));
    }

    /// <summary>
    /// Show the money that the gold crosses of each faction bring every turn
    /// </summary>
    void UpdateBonuses(bool silent)
    {
        bool added = false;

        for (int i = 0; i < _rows.Length; i++)
        {
            int bonus = (_factions[i].Reputation - GameConst.REPUTATION_MAX_LEVEL) * GameConst.GOLD_CROSS_MONEY_BONUS;

            if (bonus <= 0)
            {
                if (_bonuses[i] != null)
                    _bonuses[i].gameObject.SetActive(false);
                continue;
            }

            if (_bonuses[i] == null)
            {
                _bonuses[i] = new GameObject("Bonus").AddComponent<KText>();
                _bonuses[i].transform.parent = _rows[i].transform;
                _bonuses[i].transform.localPosition = new Vector3(FactionReport.Width * 0.5f - 120, -FactionReport.Height * 0.25f, 0) + ReportControl.BONUS_OFFSET;
                _bonuses[i].transform.localScale = Vector3.one;
                _bonuses[i].FontPath = "Fonts/Rodchenko";
                _bonuses[i].FontSize = 22;
                _bonuses[i].Color = Palette.MoneyGreen;
                _bonuses[i].Load();
                added = true;
            }

            _bonuses[i].gameObject.SetActive(true);
            _bonuses[i].Text = "+" + Help.FormatMoney(bonus);
        }

        if (added && !silent)
            SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase", false);
    }

    public void AnimateIn(float delay, System.Action callback, float step)
    {
        for (int i = 0; i < _rows.Length; i++)
            Animations.HorizontalFlipIn(_rows[i].ActionTarget, delay + step * i, i == _rows.Length - 1 ? callback : null);
    }

    public void AnimateOut(float delay, System.Action callback, float step)
    {
        for (int i = 0; i < _rows.Length; i++)
            Animations.HorizontalFlipOut(_rows[i].ActionTarget, delay + step * i, i == _rows.Length - 1 ? callback : null);
    }
}
