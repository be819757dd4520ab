/*
 * Draws a missile marker that travels along a curved path between the rocket spots of two map
 * regions. Factor is the progress from 0 to 1. Its setter places the marker on the arc and turns
 * the rocket along the path. Refresh derives Factor from the session's current turn, measured
 * between the missile's launch and hit turns. Opacity multiplies the displayed alpha for both the
 * rocket and the turn label, and the two nested actions animate Factor and Opacity. Load must run
 * first, since Factor and the colour code need the sprite and text it creates.
 */
using UnityEngine;

/// <summary>
/// Missile flying over the map from one region to another
/// </summary>
public class MapMissile : MapObject
{
    /// <summary>
    /// Move the missile along its path
    /// </summary>
    public class ActionFactorTo : Alpha.ActionInterval
    {
        private float _startValue;
        private float _delta;

        public ActionFactorTo(float to, float duration) : base(duration)
        {
            // Holds the end value until Start, which turns it into the distance from the value at
            // that moment.
            _delta = to;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            _startValue = ((MapMissile)_target).Factor;
            _delta -= _startValue;
        }

        internal override void Update(float f)
        {
            ((MapMissile)_target).Factor = _startValue + _delta * f;
        }
    }

    /// <summary>
    /// Fade the missile and its trail
    /// </summary>
    public class ActionOpacityTo : Alpha.ActionInterval
    {
        private float _startValue;
        private float _delta;

        public ActionOpacityTo(float to, float duration) : base(duration)
        {
            _delta = to;
        }

        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            _startValue = ((MapMissile)_target).Opacity;
            _delta -= _startValue;
        }

        internal override void Update(float f)
        {
            ((MapMissile)_target).Opacity = _startValue + _delta * f;
        }
    }

    /// <summary>
    /// Height of the arc at mid-flight, as a fraction of the straight distance between the two
    /// ends.
    /// </summary>
    private const float ARC = 0.3f;

    private Missile _data;
    private Vector3 _from;
    private Vector3 _to;
    private float _factor;
    private float _opacity = 1.0f;
    private KSprite _rocket;
    private KText _turns;

    public Missile MissileData
    {
        get { return _data; }
    }

    public float Factor
    {
        get { return _factor; }
        set
        {
            _factor = value;

            Vector3 delta = _to - _from;
            // Perpendicular to the path and turned 90 degrees counter-clockwise, so the arc bows
            // to the left of the flight direction.
            Vector3 normal = new Vector3(-delta.y, delta.x, 0) * ARC;
            // Lift is 0 at both ends and 1 halfway, so a 100-unit flight peaks 30 units off the
            // straight line.
            float lift = Mathf.Sin(Mathf.PI * _factor);
            transform.localPosition = _from + delta * _factor + normal * lift;

            // The derivative of the position by Factor, so the rocket points along the curve. It
            // is parallel to the straight line at the top of the arc.
            Vector3 tangent = delta + normal * Mathf.PI * Mathf.Cos(Mathf.PI * _factor);
            _rocket.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(tangent.y, tangent.x) * Mathf.Rad2Deg);
        }
    }

    public float Opacity
    {
        get { return _opacity; }
        set
        {
            _opacity = value;
            OnColorChanged();
        }
    }

    public bool TurnsVisible
    {
        get { return _turns.gameObject.activeSelf; }
        set { _turns.gameObject.SetActive(value); }
    }

    /// <summary>
    /// Place the missile between two regions of the map
    /// </summary>
    public void Load(MapRegion from, MapRegion to, Missile data)
    {
        _data = data;
        _from = from.transform.localPosition + (Vector3)from.RocketPlace;
        _to = to.transform.localPosition + (Vector3)to.RocketPlace;
        // Both ends share z -1, so the path never changes depth.
        _from.z = _to.z = -1.0f;

        _rocket = new GameObject("Rocket").AddComponent<KSprite>();
        _rocket.transform.parent = transform;
        _rocket.transform.localPosition = Vector3.zero;
        _rocket.Load("Atlases/Gameplay/Gameplay", "Missile");

        _turns = new GameObject("Turns").AddComponent<KText>();
        _turns.transform.parent = transform;
        _turns.transform.localPosition = new Vector3(0, -30, -0.1f);
        _turns.FontPath = "Fonts/Rodchenko";
        _turns.FontSize = 22;
        _turns.Color = Color.white;
        _turns.Load();

        Refresh();
        UpdateDisplayedColor();
    }

    /// <summary>
    /// Place the missile by the turns it has flown and show the turns left until the hit
    /// </summary>
    public void Refresh()
    {
        if (_data == null)
        {
            Factor = 0;
            return;
        }

        int turns = _data.HitTurn - GameSession.Current.Turns;
        // Turns left are clamped at 0, so an overdue missile shows 0 rather than a negative count.
        _turns.Text = (turns > 0 ? turns : 0).ToString();
        // Progress is elapsed turns over total flight turns, clamped to 0..1. Launched on turn 3
        // to hit on turn 7, the missile is at 0.5 on turn 5. A hit turn at or before the launch
        // turn puts it at the target at once and avoids a division by zero.
        Factor = _data.HitTurn > _data.LaunchedTurn ? Mathf.Clamp01((GameSession.Current.Turns - _data.LaunchedTurn) / (float)(_data.HitTurn - _data.LaunchedTurn)) : 1.0f;
    }

    protected override void OnColorChanged()
    {
        // Colour can change before Load has built the children; such calls are ignored.
        if (_rocket == null)
            return;

        float a = _displayedColor.a * _opacity;
        _rocket.Color = new Color(1, 1, 1, a);
        _turns.Color = new Color(1, 1, 1, a);
    }
}
