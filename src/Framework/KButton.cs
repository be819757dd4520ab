/*
 * Buttons go from Normal to Pressed on the press gesture and back to Normal on the release
 * gesture, which also plays the click sound; a separate tap gesture raises OnPressed through
 * InvokePress. Load optionally builds a KText label when FontPath is set and, only once, the
 * collider and the three gesture components. State and the press and unpress hooks are virtual, so
 * subclasses can draw their states or add new ones.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;

// A control that answers touches: pressed on touch-down, released on touch-up (with its click sound), OnPressed on a tap.
// It ignores touches while disabled, locked, or when SceneController has touch switched off.
public class KButton : KGUI
{
    // The button states; a class so that buttons can add their own (SettingsButton.Checked).
    public class States
    {
        private readonly string _name;

        /// <summary>
        /// Protected, so only subclasses can make new states; states are compared by reference.
        /// </summary>
        protected States(string name)
        {
            _name = name;
        }

        public static readonly States Normal = new States("Normal");
        public static readonly States Pressed = new States("Pressed");
        public static readonly States Disabled = new States("Disabled");

        public override string ToString()
        {
            return _name;
        }
    }

    /// <summary>
    /// Shared by all buttons as the fallback when ClickSfx is not set.
    /// </summary>
    public static AudioClip ClickDefaultSfx;

    protected States _state = States.Normal;
    protected BoxCollider2D collider;
    /// <summary>
    /// Kept so that a label created later in Load starts with the text already set.
    /// </summary>
    private string _text = string.Empty;
    /// <summary>
    /// Pairs a release with a press that was accepted, so a release alone does nothing.
    /// </summary>
    private bool _pressed;

    public KText Label;
    public string FontPath = string.Empty;
    public int FontSize;
    public Color TextColor = Color.white;
    public float TextOffsetX;
    public float TextOffsetY;
    public TextLabel.HorizontalAlignment TextHorizontalAnchor = TextLabel.HorizontalAlignment.Center;
    public TextLabel.VerticalAlignment TextVerticalAnchor = TextLabel.VerticalAlignment.Center;
    public AudioClip ClickSfx;

    public event EventHandler OnPressed;

    public virtual States State
    {
        get { return _state; }
        set { _state = value; }
    }

    public virtual string Text
    {
        get { return _text; }
        set
        {
            _text = value;
            if (Label != null)
                Label.Text = value;
        }
    }

    protected virtual void Awake()
    {
        _state = States.Normal;
    }

    public override void Load()
    {
        if (!string.IsNullOrEmpty(FontPath) && Label == null)
        {
            Label = new GameObject("Label").AddComponent<KText>();
            Label.transform.parent = transform;
            // The label sits at the text offset and -0.01 on z from the button, and takes the
            // button's layer and sorting order below.
            Label.transform.localPosition = new Vector3(TextOffsetX, TextOffsetY, -0.01f);
            Label.transform.localRotation = Quaternion.identity;
            Label.transform.localScale = Vector3.one;
            Label.FontPath = FontPath;
            Label.FontSize = FontSize;
            Label.Text = Text;
            Label.Color = TextColor;
            Label.HorizontalAlignment = TextHorizontalAnchor;
            Label.VerticalAlignment = TextVerticalAnchor;
            Label.Layer = Layer;
            Label.SortingOrder = SortingOrder;
            Label.Load();
        }

        // The null check keeps a second Load from adding the gestures again; an existing
        // BoxCollider2D is reused and resized to Size.
        if (collider == null)
        {
            collider = gameObject.GetComponent<BoxCollider2D>();
            if (collider == null)
                collider = gameObject.AddComponent<BoxCollider2D>();
            collider.size = Size;

            gameObject.AddComponent<PressGesture>().StateChanged += OnPressGesture;
            gameObject.AddComponent<ReleaseGesture>().StateChanged += OnReleaseGesture;
            gameObject.AddComponent<TapGesture>().StateChanged += OnTapGesture;
        }

        base.Load();
    }

    private bool AcceptsTouch
    {
        get { return State != States.Disabled && !IsLocked && Alpha.SceneController.Instance.TouchEnabled; }
    }

    private void OnPressGesture(object sender, GestureStateChangeEventArgs e)
    {
        if (e.State != Gesture.GestureState.Ended || !AcceptsTouch)
            return;
        _pressed = true;
        OnPress();
    }

    private void OnReleaseGesture(object sender, GestureStateChangeEventArgs e)
    {
        // Release does not check AcceptsTouch, so a button locked during a press still returns to
        // Normal.
        if (e.State != Gesture.GestureState.Ended || !_pressed)
            return;
        _pressed = false;
        // A button disabled during the press keeps its Disabled state and plays no sound.
        if (State != States.Disabled)
            OnUnpress();
    }

    private void OnTapGesture(object sender, GestureStateChangeEventArgs e)
    {
        // The tap is handled apart from press and release, so OnPressed does not depend on the
        // Pressed state.
        if (e.State == Gesture.GestureState.Ended && AcceptsTouch)
            InvokePress();
    }

    protected virtual void OnPress()
    {
        State = States.Pressed;
    }

    protected virtual void OnUnpress()
    {
        State = States.Normal;
        // ClickSfx takes precedence over the shared default; with neither set, nothing plays.
        AudioClip clip = ClickSfx != null ? ClickSfx : ClickDefaultSfx;
        if (clip != null)
            SoundManager.Instance.PlaySfx(clip, false);
    }

    /// <summary>
    /// Public so code can trigger the button without a touch; no touch or state check is made here.
    /// </summary>
    public virtual void InvokePress()
    {
        if (OnPressed != null)
            OnPressed(this, EventArgs.Empty);
    }
}
