/*
 * A sprite button that flips between a normal and a checked state on each press and animates every
 * change with an opacity fade and an elastic scale bounce. The animation target is built around
 * the sprite in LoadSprite, so the sprite must be loaded before State is assigned, and its actions
 * are stopped when the button is destroyed. Releasing the button plays a click sound. Color loads
 * the button on demand and then reapplies TextColor to the label.
 */
using Alpha;
using System;
using UnityEngine;

public class SettingsButton : KSpriteButton
{
    #region Public methods

    protected override void LoadSprite()
    {
        base.LoadSprite();

        // Drives the fade and scale animations; it exists only after LoadSprite has run.
        _target = new ActionTk2dBaseSpriteTarget(_sprite, false, true);
    }

    #endregion

    private ActionTk2dBaseSpriteTarget _target;

    #region Action handlers

    protected override void OnDestroy()
    {
        if (_target != null)
            _target.StopAllActions();

        base.OnDestroy();
    }

    protected override void OnPress()
    {
        // Normal goes to Checked; any other state goes back to Normal.
        State = State == States.Normal ? SettingsButtonStates.Checked : SettingsButtonStates.Normal;
    }

    public override States State
    {
        get
        {
            return base.State;
        }
        set
        {
            _state = value;
            ActionInterval action = null;

            if (_state == SettingsButtonStates.Checked)
                action = new ActionEaseExponentialOut(new ActionOpacityTo(0.5f, 0.3f));
            else
                action = new ActionEaseExponentialOut(new ActionOpacityTo(1f, 0.3f));

            // The scale jumps to 1.2 and then eases elastically back to 1 over 0.5 s, while the
            // opacity runs in parallel for 0.3 s, to 0.5 when checked or 1 otherwise.
            _target.Scale = new Vector3(1.2f, 1.2f, 1.2f);
            action = new ActionUnion(
                action, new ActionEaseElasticOut(
                    new ActionScaleTo(1f, 0.5f), (Single)(Math.PI / 4)));
            // The fixed tag lets a previous toggle animation still running be stopped first, so
            // rapid presses do not stack two animations on the sprite.
            action.Tag = 99;

            _target.StopAction(action.Tag);
            _target.RunAction(action);
        }
    }

    protected override void OnUnpress()
    {
        // Falls back to ClickDefaultSfx when no ClickSfx is assigned.
        SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx, false);
    }

    #endregion

    #region States

    public class SettingsButtonStates : States
    {
        protected SettingsButtonStates(String value)
            : base(value)
        {
        }

        public static readonly SettingsButtonStates Checked = new SettingsButtonStates("Checked");
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the color.
    /// Примечание: у этой кнопки помимо спрайта есть видимый текст, для его цвета используется TextColor
    /// </summary>
    /// <value>
    /// The color.
    /// </value>
    public override Color Color
    {
        get
        {
            if (!_isLoaded)
                Load();

            return _sprite.color;
        }
        set
        {
            if (!_isLoaded)
                Load();

            _sprite.color = value;

            // The label ignores the value being set and takes TextColor instead.
            if (Label != null)
                Label.Color = TextColor;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [text visible].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [text visible]; otherwise, <c>false</c>.
    /// </value>
    public Boolean TextVisible
    {
        get
        {
            return Label.gameObject.activeSelf;
        }
        set
        {
            Label.gameObject.SetActive(value);
        }
    }
    #endregion
}
