/*
 * Builds one report row for a faction: an icon, a panel of cross sprites showing reputation, a
 * signed counter of this turn's change, and optional red warning boxes. Create first lays out
 * crosses for the value before the change (Reputation minus changes), then calls UpdateValue.
 * UpdateValue animates crosses being added or removed one at a time, and each finished cross
 * animation steps the counter through IncreseCounter or DecreseCounter. CreateCross keeps Items
 * ordered by cross position, with a lower second row that starts at index REPUTATION_MAX_LEVEL.
 * Press and release gestures flip the row to show the faction name and then flip it back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The sliced sprite itself is the row background; its Size comes from the static Width and Height.
/// </summary>
public class FactionReport : KSlicedSprite
{
    /// <summary>
    /// Gap in pixels between neighbouring crosses; top-row cross i sits at x = i * (_xSize.x +
    /// _offset).
    /// </summary>
    protected int _offset = 6;

    /// <summary>
    /// Size of one cross. It stays zero until CreateCross builds top-row cross 0 or Create falls
    /// back to Help.ReportCrossSize, so any layout computed before that uses zero.
    /// </summary>
    protected Vector2 _xSize = Vector2.zero;

    /// <summary>
    /// Upper bound that UpdateValue clamps the target reputation to.
    /// </summary>
    protected int maxSize = GameConst.REPUTATION_MAX_TWICE;

    /// <summary>
    /// Spacing used between the cross panel and the icon, between the icon and the status icon, and
    /// before the change counter.
    /// </summary>
    private const int MARGIN = 80;

    /// <summary>
    /// Row background colour while the row is flipped to show the faction name.
    /// </summary>
    protected Color flipColor = Palette.Teal;

    /// <summary>
    /// Цвет положительного изменения репутации
    /// </summary>
    protected Color positiveColor = Palette.Teal;

    /// <summary>
    /// Counter colour when its value is zero.
    /// </summary>
    protected Color normalColor = Palette.Gray;

    /// <summary>
    /// Изображение отображения репутации
    /// </summary>
    public List<KSprite> Items = new List<KSprite>();

    private KText _name;

    private BoxCollider2D _collider;

    private KSlicedSprite _wBack;

    private KText _wText;

    protected Faction _faction;

    /// <summary>
    /// Parent of every cross. It moves up half a cross height when a lower row exists and is hidden
    /// while the name shows.
    /// </summary>
    protected GameObject _xPanel;

    protected KCounterText _changesText;

    public KSprite Icon;

    /// <summary>
    /// Количество изменения репутации
    /// </summary>
    public int Changes;

    private Alpha.ActionTransformTarget _target;

    /// <summary>
    /// Created lazily on first use; the flip animations run on it, and OnDestroy stops it.
    /// </summary>
    public Alpha.ActionTransformTarget ActionTarget
    {
        get
        {
            if (_target == null)
            {
                _target = new Alpha.ActionTransformTarget(transform, true);
            }

            return _target;
        }
    }

    private Alpha.ActionTransformTarget _panelTarget;

    /// <summary>
    /// Built from _xPanel, so it is usable only after Create has made the panel.
    /// </summary>
    public Alpha.ActionTransformTarget ActionPanelTarget
    {
        get
        {
            if (_panelTarget == null)
            {
                _panelTarget = new Alpha.ActionTransformTarget(_xPanel.transform, true);
            }

            return _panelTarget;
        }
    }

    /// <summary>
    /// Shared by every row; ReportControl sets them before the table creates rows, because Create
    /// reads them for the row size.
    /// </summary>
    public static float Height, Width;

    /// <summary>
    /// Термы, цвета, полоски
    /// </summary>
    public virtual void Create(Faction faction, Color color, int changes = 0)
    {
        // _faction and Changes must be set before CreateCross and UpdateValue run, since both read
        // them.
        _faction = faction;
        Changes = changes;
        Load("Atlases/Gameplay/Gameplay", "Rect");
        Size = new Vector2(Width, Height);
        Color = color;

        Icon = new GameObject("Icon").AddComponent<KSprite>();
        Icon.transform.parent = transform;
        Icon.Load("Atlases/Gameplay/Gameplay", faction.KeyName + "Small");

        _xPanel = new GameObject("XPanel");
        _xPanel.transform.parent = transform;

        // When the starting value exceeds REPUTATION_MAX_LEVEL, the full top row is drawn black
        // and the excess goes to the lower row. For example, a starting value of MAX_LEVEL + 2
        // puts lower-row crosses at indices 0 and 1.
        if (faction.Reputation - changes > GameConst.REPUTATION_MAX_LEVEL)
        {
            for (int i = 0; i < GameConst.REPUTATION_MAX_LEVEL; i++)
                CreateCross(i, Color.black);

            for (int i = GameConst.REPUTATION_MAX_LEVEL; i < faction.Reputation - changes; i++)
            {
                // Lower-row colour depends on the absolute index: orange exactly at
                // OVERFLOW_WARNING_ZONE, red above it, green below it.
                Color c = i == GameConst.OVERFLOW_WARNING_ZONE ? Palette.Orange : 
                          (i > GameConst.OVERFLOW_WARNING_ZONE ? Palette.Red : Palette.MoneyGreen);

                CreateCross(i - GameConst.REPUTATION_MAX_LEVEL, c, isGold: true);
            }

            // Offsetting by -4.5 cross steps centres cross indices 0 to 9 on the row. The extra
            // half cross height centres the two rows vertically.
            _xPanel.transform.localPosition = new Vector3(-4.5f * (_xSize.x + _offset), _xSize.y * 0.5f, -0.1f);
        }
        else
        {
            Color c = Color.black;

            // At or below the warning level, all crosses are red. If an Attempt trouble is active,
            // the warning box shows StartedTurn + 3 - current turn; for example, started on turn
            // 10 and now turn 12 shows "1".
            if (faction.Reputation - changes <= GameConst.REPUTATION_WARNING_LEVEL)
            {
                c = Palette.Red;

                if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.Attempt)
                {
                    ReputationWarning((faction.ActiveTrouble.StartedTurn + 3 - GameSession.Current.Turns).ToString());
                }
            }
            else if (faction.Jailed > 0)
                c = Palette.MiddleGray;

            for (int i = 0; i < faction.Reputation - changes; i++)
                CreateCross(i, c);

            // With no crosses drawn, CreateCross never sets _xSize, so the default size is used to
            // keep the panel and counter positions meaningful.
            if (faction.Reputation - changes <= 0 && _xSize == Vector2.zero)
                _xSize = Help.ReportCrossSize;

            _xPanel.transform.localPosition = new Vector3(-4.5f * (_xSize.x + _offset), 0, -0.1f);
        }

        // The icon sits MARGIN to the left of the panel origin (cross 0).
        Icon.transform.localPosition = new Vector3(_xPanel.transform.localPosition.x - MARGIN, 0, -0.1f);

        // The status icon is placed a further MARGIN left of the icon, so the icon must already be
        // positioned.
        if (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.Attempt)
            CreateStatusIcon("AttemptIcon", false);

        // A jailed faction gets a jail overlay on its icon and a warning box showing its Jailed
        // count.
        if (_faction.Jailed > 0)
        {
            KSprite jail = new GameObject("Icon").AddComponent<KSprite>();
            jail.transform.parent = Icon.transform;
            jail.transform.localPosition = new Vector3(0, 0, -0.1f);
            jail.Load("Atlases/Gameplay/Gameplay", "ReportJail");

            // JustJailed is cleared here so the drop animation and sound play only once. In that
            // case the box shows Jailed - 1.
            if (_faction.JustJailed)
            {
                _faction.JustJailed = false;
                Animations.DropDown(jail, 1.0f, () => SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_in_jail", false));
                ReputationWarning((_faction.Jailed - 1).ToString());
            }
            else
                ReputationWarning(_faction.Jailed.ToString());
        }

        // Placed five cross steps plus MARGIN right of centre. It starts at 0 and is stepped by
        // each finished cross animation, so it ends at the animated change.
        _changesText = new GameObject("Changes").AddComponent<KCounterText>();
        _changesText.transform.parent = transform;
        _changesText.transform.localPosition = new Vector3(5f * (_xSize.x + _offset) + MARGIN, 0, -4f);
        _changesText.FontPath = "Fonts/Rodchenko";
        _changesText.FontSize = 40;
        _changesText.Color = normalColor;
        _changesText.Formatter = RepFormatter;
        _changesText.Value = 0;

        // Captured by both gesture handlers: press saves the counter colour before the flip turns
        // it black, and release restores it. Press saves it only while the panel is visible, so a
        // second press while flipped keeps the real colour.
        Color changesColor = Color.black;

        _collider = gameObject.AddComponent<BoxCollider2D>();
        // Reacts only when the press gesture ends, and stops any flip still running so flips never
        // overlap.
        gameObject.AddComponent<TouchScript.Gestures.PressGesture>().StateChanged += (sender, e) =>
        {
            if (e.State != TouchScript.Gestures.Gesture.GestureState.Ended) return;

            ActionTarget.StopAllActions();

            // The name label is built once, on the first press, aligned to the left edge of the
            // panel's first cross, and kept hidden until the flip callback.
            if (_name == null)
            {
                _name = new GameObject("Name").AddComponent<KText>();
                _name.transform.parent = transform;
                _name.gameObject.layer = gameObject.layer;
                _name.transform.localPosition = new Vector3(_xPanel.transform.localPosition.x - _xSize.x * 0.5f, 0, -0.1f);
                _name.transform.localScale = new Vector3(1, 1, 1);
                _name.FontPath = "Fonts/Rodchenko";
                _name.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
                _name.VerticalAlignment = TextLabel.VerticalAlignment.Center;
                _name.FontSize = 40;
                _name.Color = Color.black;
                _name.Text = _faction.Name;
                _name.Load();
                _name.gameObject.SetActive(false);
            }

            if (_xPanel.activeSelf)
                changesColor = _changesText.Color;

            // The flip callback swaps the content: the name appears, the counter turns black, the
            // background takes flipColor, and the crosses hide.
            Animations.HorizontalFlip(ActionTarget, 0, () =>
            {
                _name.gameObject.SetActive(true);
                _changesText.Color = Color.black;
                this.Color = flipColor;
                _xPanel.SetActive(false);
            });
        };
        // Release reverses the press, restoring the counter colour saved above and the background
        // colour passed to Create.
        gameObject.AddComponent<TouchScript.Gestures.ReleaseGesture>().StateChanged += (sender, e) =>
        {
            if (e.State != TouchScript.Gestures.Gesture.GestureState.Ended) return;

            ActionTarget.StopAllActions();

            Animations.HorizontalFlip(ActionTarget, 0, () =>
            {
                _changesText.Color = changesColor;
                this.Color = color;
                _xPanel.SetActive(true);
                _name.gameObject.SetActive(false);
            });
        };

        // With delta 0, UpdateValue animates from Reputation - changes to Reputation. For example,
        // Reputation 5 and changes 2 drop three more crosses.
        UpdateValue(0, changes);
    }

    /// <summary>
    /// Adds a red box 50 pixels wide on the row's right edge; because the row is centred, (Size.x -
    /// 50) / 2 right-aligns it. Each call builds a new box and overwrites _wBack and _wText, so
    /// RemoveWarning reaches only the latest one. With animate set, box and text fade in over 0.5 s
    /// from transparent.
    /// </summary>
    protected virtual void ReputationWarning(string warn, bool animate = false)
    {
        _wBack = new GameObject("Warning").AddComponent<KSlicedSprite>();
        _wBack.transform.parent = this.transform;
        _wBack.Load("Atlases/Gameplay/Gameplay", "Rect");
        _wBack.Size = new Vector2(50, this.Size.y);
        _wBack.Color = Palette.Red;
        _wBack.transform.localPosition = new Vector3((this.Size.x - _wBack.Size.x) * 0.5f, 0, -0.1f);
        _wBack.transform.localScale = new Vector3(1, 1, 1);

        _wText = new GameObject("Counter").AddComponent<KText>();
        _wText.transform.parent = _wBack.transform;
        _wText.transform.localPosition = new Vector3(0, 0, -4f);
        _wText.transform.localScale = new Vector3(1, 1, 1);
        _wText.FontPath = "Fonts/Rodchenko";
        _wText.FontSize = 40;
        _wText.Text = warn;
        _wText.Load();

        if (animate)
        {
            _wBack.Color = new Color(_wBack.Color.r, _wBack.Color.g, _wBack.Color.b, 0);
            _wText.Color = Palette.WhiteTransparent;

            _wBack.RunAction(new Alpha.ActionColorTo(Palette.Red, 0.5f));
            _wText.RunAction(new Alpha.ActionColorTo(Color.white, 0.5f));
        }
    }

    /// <summary>
    /// Does nothing if no warning was ever created. Otherwise both parts fade out over 0.5 s, then
    /// the text's sequence destroys both objects; the locals keep the deletion on these objects
    /// even if the fields are reassigned meanwhile.
    /// </summary>
    private void RemoveWarning()
    {
        if (_wBack == null) return;

        var back = _wBack;
        var text = _wText;
        _wBack.RunAction(new Alpha.ActionOpacityTo(0, 0.5f));
        _wText.RunAction(new Alpha.ActionSequence(
            new Alpha.ActionOpacityTo(0, 0.5f),
            new Alpha.ActionCallFunc((target) => { Destroy(back.gameObject); Destroy(text.gameObject); })
        ));
    }

    /// <summary>
    /// Обновление значения репутации
    /// </summary>
    /// <returns>Текущее значение</returns>
    public int UpdateValue(int delta, int changes = 0, float delay = 0, Action callback = null)
    {
        // A jailed row is frozen: the callback runs at once and the reputation is returned
        // unchanged.
        if (_faction.Jailed > 0)
        {
            if (callback != null) callback();
            return _faction.Reputation;
        }

        // oldValue is the number of crosses currently drawn; newValue is the clamped target in
        // 0..maxSize. Folding changes into delta makes delta the total count to animate. For
        // example, Reputation 5, changes 2 and delta 0 give old 3, new 5 and delta 2.
        int oldValue = _faction.Reputation - changes;
        int newValue = _faction.Reputation + delta;

        if (newValue < 0) newValue = 0;
        if (newValue > maxSize) newValue = maxSize;

        delta += changes;

        if (delta > 0)
        {
            // For the lower row, offset stretches or squeezes spacing so its first and last
            // crosses end up nine steps apart: index k sits at k * 9 steps / (n - 1), where n =
            // newValue - MAX_LEVEL.
            float oLenght = (_xSize.x + _offset) * 9f;
            float offset = (newValue < GameConst.REPUTATION_MAX_LEVEL) ? _offset : (oLenght / (newValue - GameConst.REPUTATION_MAX_LEVEL - 1) - _xSize.x);

            // The first time a lower row appears, the panel slides up half a cross height after
            // the delay, with a sound.
            if (newValue > GameConst.REPUTATION_MAX_LEVEL && Items.Count <= GameConst.REPUTATION_MAX_LEVEL)
            {
                ActionPanelTarget.RunAction(
                    new Alpha.ActionSequence(
                        new Alpha.ActionDelay(delay),
                        new Alpha.ActionCallFunc((target) => SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow_gold", false)),
                        new Alpha.ActionEaseExponentialIn(
                           new Alpha.ActionPositionBy(0, _xSize.y * 0.5f, 0, 0.2f)
                        )
                    )
                );
            }

            // Each new cross starts 0.2 s after the previous one. Only the cross marked last
            // invokes the callback, so it fires once, after the final drop.
            for (int i = oldValue; i < newValue; i++)
            {
                bool last = i == newValue - 1;

                if (i >= GameConst.REPUTATION_MAX_LEVEL)
                {
                    Color c = i == GameConst.OVERFLOW_WARNING_ZONE ? Palette.Orange : 
                              (i > GameConst.OVERFLOW_WARNING_ZONE ? Palette.Red : Palette.LightGreen);

                    var cross = CreateCross(i - GameConst.REPUTATION_MAX_LEVEL,
                                               c,
                                               0.2f * (i - oldValue), true, true);
                    if (cross == null) continue;

                    Animations.DropDown(cross, 0.2f * (i - oldValue) + delay,
                        () =>
                        {
                            IncreseCounter();

                            if (last && callback != null)
                                callback();
                        }
                    );

                    if (newValue > maxSize && i < newValue - 1)
                        cross.RunAction(new Alpha.ActionPositionBy(new Vector3(-(_xSize.x + offset) * (newValue - i - 1), 0f, 0), 0.3f));

                    // The tutorial flag is cleared at once, so this step is added only on the
                    // first lower-row gain.
                    if (Alpha.Player.RealPlayer.GreenCrossesTutorialEnabled)
                    {
                        Alpha.Player.RealPlayer.GreenCrossesTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(17);
                    }
                }
                else
                {
                    // A top-row slot that already holds a cross is redrawn red below the warning
                    // level, or black otherwise, and the old sprite fades away. A new slot gets
                    // teal.
                    Animations.DropDown(CreateCross(i, Items.Count > i ? (i < GameConst.REPUTATION_WARNING_LEVEL ? Palette.Red : Color.black) : Palette.Teal, 0.2f * (i - oldValue)),
                        0.2f * (i - oldValue) + delay,
                        () =>
                        {
                            IncreseCounter();

                            if (last && callback != null)
                                callback();
                        }
                    );
                }
            }

            // Rising out of the warning zone turns the red crosses black, removes the warning box
            // and plays a sound.
            if (oldValue <= GameConst.REPUTATION_WARNING_LEVEL && newValue > GameConst.REPUTATION_WARNING_LEVEL)
            {
                for (int i = 0; i < GameConst.REPUTATION_WARNING_LEVEL; i++)
                {
                    if (Help.IsTheSame(Items[i].Color, Palette.Red))
                        Animations.ApplyOnlyColor(Items[i], Color.black, delay);
                }

                RemoveWarning();

                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow", false);
            }
        }
        else if (delta < 0)
        {
            // Crosses are processed from the highest index down to newValue, with k counting them.
            // While the counter minus k is still positive, a cross undoes this turn's gain and is
            // destroyed; after that, crosses are only shaded. For example, with counter 2 and a
            // loss of 3, two crosses are removed and one is shaded.
            int i = oldValue - 1;
            int k = 0;

            while (i >= newValue)
            {
                bool last = i == newValue;

                if (_changesText.Value - k > 0)
                {
                    // j freezes the index, because i keeps changing before the callback runs.
                    int j = i;

                    // The delay 0.05 * (Items.Count - i) makes higher crosses go first. Each
                    // removal also removes the cross from Items, which is why the removals rely on
                    // this top-down order.
                    Animations.Void(Items[i], 0.05f * (Items.Count - i) + delay,
                        DecreseCounter,
                        () =>
                        {
                            Destroy(Items[j].gameObject);
                            Items.RemoveAt(j);

                            if (last)
                            {
                                // Once the lower row is empty again, the panel slides back down
                                // half a cross height.
                                if (oldValue > GameConst.REPUTATION_MAX_LEVEL && Items.Count <= GameConst.REPUTATION_MAX_LEVEL)
                                {
                                    ActionPanelTarget.RunAction(
                                        new Alpha.ActionSequence(
                                            new Alpha.ActionDelay(delay),
                                            new Alpha.ActionEaseExponentialIn(
                                               new Alpha.ActionPositionBy(0, _xSize.y * -0.5f, 0, 0.2f)
                                            )
                                        )
                                    );
                                }

                                if (callback != null) callback();
                            }
                        }
                    );
                }
                else
                {
                    Animations.ShadeVoid(Items[i], 0.05f * (Items.Count - i) + delay,
                        () =>
                        {
                            DecreseCounter();

                            if (last)
                            {
                                // Same slide-down as the removal branch, since a shaded final
                                // cross can also end a loss.
                                if (oldValue > GameConst.REPUTATION_MAX_LEVEL && Items.Count <= GameConst.REPUTATION_MAX_LEVEL)
                                {
                                    ActionPanelTarget.RunAction(
                                        new Alpha.ActionSequence(
                                            new Alpha.ActionDelay(delay),
                                            new Alpha.ActionEaseExponentialIn(
                                               new Alpha.ActionPositionBy(0, _xSize.y * -0.5f, 0, 0.2f)
                                            )
                                        )
                                    );
                                }

                                if (callback != null) callback();
                            }
                        }
                    );
                }

                i--;
                k++;
            }

            // Falling into the warning zone turns the remaining black crosses red in a wave from
            // the top, fades in a warning box showing "3", plays a sound, and adds the tutorial
            // steps once.
            if (oldValue > GameConst.REPUTATION_WARNING_LEVEL && newValue <= GameConst.REPUTATION_WARNING_LEVEL)
            {
                for (int j = newValue - 1; j >= 0; j--)
                {
                    if (Help.IsTheSame(Items[j].Color, Color.black))
                        Animations.ApplyColorFast(Items[j], Palette.Red, 0.05f * (newValue - j) + delay);
                }

                ReputationWarning(3.ToString(), true);

                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_fall", false);

                if (Alpha.Player.RealPlayer.RedCrossesTutorialEnabled)
                {
                    Alpha.Player.RealPlayer.RedCrossesTutorialEnabled = false;
                    TutorialControl.Instance.AddStep(18);
                    TutorialControl.Instance.AddStep(19);
                }
            }
        }
        else
        {
            // No change: nothing animates, so the callback runs immediately.
            if (callback != null) callback();
        }

        // Returns the clamped target at once, while the animations may still be running.
        return newValue;
    }

    /// <summary>
    /// Positions the status icon in world space, MARGIN left of Icon.
    /// </summary>
    protected void CreateStatusIcon(string name, bool animate = false)
    {
        KSprite attempt = new GameObject("Status").AddComponent<KSprite>();
        attempt.transform.parent = this.transform;
        attempt.transform.position = Icon.transform.position + new Vector3(-MARGIN, 0, -0.1f);
        attempt.Load("Atlases/Gameplay/Gameplay", name);
    }

    /// <summary>
    /// Увеличение значения счетчика (с проигрышем звука)
    /// </summary>
    protected void IncreseCounter()
    {
        // Colour follows the counter's value before the step: from -1 it becomes normal for zero,
        // from zero or above it becomes positive, and below -1 the current colour is kept. Changes
        // mirrors the counter so saved state matches what is shown.
        if (_changesText.Value == -1)
            _changesText.Color = normalColor;
        else if (_changesText.Value > -1)
            _changesText.Color = positiveColor;

        _changesText.Value++;
        this.Changes = _changesText.Value;

        SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear", false);
    }

    /// <summary>
    /// Shows gains with a plus sign: 3 becomes "+3", 0 stays "0", -2 stays "-2".
    /// </summary>
    private string RepFormatter(int value)
    {
        return (value > 0 ? value.ToString("+0") : value.ToString());
    }

    /// <summary>
    /// Уменьшение значения счетчика (с проигрышем звука)
    /// </summary>
    protected void DecreseCounter()
    {
        // Stepping down from 1 shows normal colour at zero; from zero or below the counter turns
        // red; from above 1 the colour is kept.
        if (_changesText.Value <= 1)
            _changesText.Color = (_changesText.Value == 1) ? normalColor : Palette.Red;

        _changesText.Value--;
        this.Changes = _changesText.Value;

        SoundManager.Instance.PlaySfx("Audio/SFX/ui_gray_x", false);
    }

    /// <summary>
    /// Создание крестика
    /// </summary>
    protected virtual KGUI CreateCross(int index, Color color, float destructionDelay = 0f, bool isGold = false, bool live = false, bool fake = false)
    {
        // Lower-row crosses sit after the top row in Items, so lower index k maps to
        // Items[MAX_LEVEL + k].
        int itemIndex = index + (isGold ? GameConst.REPUTATION_MAX_LEVEL : 0);

        KSprite cross = new GameObject("X").AddComponent<KSprite>();
        cross.transform.parent = _xPanel.transform;
        cross.Color = color;
        cross.Load("Atlases/Gameplay/Gameplay", "X");

        // A fake cross is drawn but not tracked in Items.
        if (!fake)
        {
            // An existing slot is replaced: the old sprite fades to transparent grey over
            // destructionDelay and is then destroyed.
            if (Items.Count > itemIndex)
            {
                var toDestroy = Items[itemIndex];
                Items[itemIndex] = cross;

                Animations.ApplyColorFast(toDestroy, new Color(Palette.Gray.r, Palette.Gray.g, Palette.Gray.b, 0),
                    destructionDelay,
                    () => Destroy(toDestroy.gameObject)
                );
            }
            else
                Items.Add(cross);
        }

        // _xSize is taken at top-row cross 0, before the position below is computed, so later
        // crosses use the real size.
        if (index == 0 && !isGold)
            _xSize = Help.ReportCrossSize;

        if (isGold)
        {
            // Above REPUTATION_MAX_TWICE, placed lower-row crosses are squeezed to span nine
            // steps, while a live cross starts at the ninth step slot.
            if (_faction.Reputation > GameConst.REPUTATION_MAX_TWICE)
            {
                if (!live)
                {
                    float maxLenght = (_xSize.x + _offset) * 9f;
                    float offset = maxLenght / (_faction.Reputation - GameConst.REPUTATION_MAX_LEVEL - 1) - _xSize.x;
                    cross.transform.localPosition = new Vector3(index * (_xSize.x + offset), -_xSize.y - _offset, 0);
                }
                else
                {
                    cross.transform.localPosition = new Vector3(9f * (_xSize.x + _offset), -_xSize.y - _offset, 0);
                }
            }
            else
                cross.transform.localPosition = new Vector3(index * (_xSize.x + _offset), -_xSize.y - _offset, 0);
        }
        else
            cross.transform.localPosition = new Vector3(index * (_xSize.x + _offset), 0, 0);

        // Returned so UpdateValue can animate the new cross.
        return cross;
    }

    /// <summary>
    /// Turns the gesture collider on or off; does nothing before Create has added it.
    /// </summary>
    public void SetInput(bool value)
    {
        if (_collider != null)
            _collider.enabled = value;
    }

    /// <summary>
    /// Stops any actions still queued on the row and the panel targets.
    /// </summary>
    protected override void OnDestroy()
    {
        if (_target != null)
            _target.StopAllActions();

        if (_panelTarget != null)
            _panelTarget.StopAllActions();
    }
}
