/*
 * Shows a map pin of one kind with a flip animation and raises OnPressed when it is tapped. SetPin
 * chooses the kind, builds the pin's child sprite on first use and only swaps its sprite name
 * after that. Hide flips the pin away but keeps its kind. The pin's opacity follows the alpha of
 * the displayed colour that MapObject works out from the parent map objects.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// Pin over a region of the map; a tap on it opens the region info
/// </summary>
public class MapPin : MapObject
{
    public string CollectionPath = "Atlases/Gameplay/Gameplay";
    public string NormalSpritePath = string.Empty;

    public event EventHandler OnPressed;

    private MapRegionPins _pin = MapRegionPins.None;
    private float _opacity = 1.0f;
    private KSprite _sprite;
    private TapGesture _tap;

    public MapRegionPins Pin
    {
        get { return _pin; }
    }

    public float Opacity
    {
        get { return _opacity; }
        set
        {
            _opacity = value;
            if (_sprite != null)
                _sprite.Color = new Color(1, 1, 1, _opacity);
        }
    }

    void Awake()
    {
        // An existing TapGesture on the object is reused, and one is added only when there is
        // none.
        _tap = GetComponent<TapGesture>();
        if (_tap == null)
            _tap = gameObject.AddComponent<TapGesture>();

        _tap.StateChanged += (sender, e) =>
        {
            // Only a finished tap counts, and only while a pin kind is shown and the scene accepts
            // touches.
            if (_tap.State != Gesture.GestureState.Ended || _pin == MapRegionPins.None || !Alpha.SceneController.Instance.TouchEnabled)
                return;

            if (OnPressed != null)
                OnPressed(this, EventArgs.Empty);
        };
    }

    /// <summary>
    /// Show the given pin kind
    /// </summary>
    /// <param name="animated">flip the pin in after <paramref name="delay"/></param>
    /// <param name="force">show it again even when the kind is the same</param>
    public void SetPin(MapRegionPins pin, bool animated, float delay, bool force)
    {
        // Hide leaves _pin as it was, so showing the same kind again after Hide needs force set to
        // true.
        if (pin == _pin && !force)
            return;

        _pin = pin;
        StopAllActions();

        if (pin == MapRegionPins.None)
        {
            // The flip-out plays only on an active object, and the callback then deactivates it;
            // otherwise it is deactivated at once.
            if (animated && gameObject.activeSelf)
                Animations.HorizontalFlipOut(this, delay, () => gameObject.SetActive(false));
            else
                gameObject.SetActive(false);
            return;
        }

        // The sprite name is "Pin" followed by the enum name, so Warning gives "PinWarning".
        NormalSpritePath = "Pin" + pin;
        if (_sprite == null)
        {
            _sprite = new GameObject("Sprite").AddComponent<KSprite>();
            _sprite.transform.parent = transform;
            _sprite.transform.localPosition = Vector3.zero;
            _sprite.transform.localScale = Vector3.one;
            _sprite.Load(CollectionPath, NormalSpritePath);
        }
        else
            _sprite.SpriteName = NormalSpritePath;

        // This sets the opacity again so that an opacity set before the sprite existed reaches the
        // new sprite.
        Opacity = _opacity;
        gameObject.SetActive(true);

        if (animated)
            Animations.HorizontalFlipIn(this, delay);
        else
            transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Flip the pin out, keeping its kind
    /// </summary>
    public void Hide()
    {
        if (_pin == MapRegionPins.None || !gameObject.activeSelf)
            return;

        StopAllActions();
        Animations.HorizontalFlipOut(this);
    }

    protected override void OnColorChanged()
    {
        // A parent's displayed alpha sets this pin's opacity, so fading a map object fades the
        // pins under it.
        Opacity = _displayedColor.a;
    }
}
