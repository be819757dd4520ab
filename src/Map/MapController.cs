/*
 * Drives the world map from the current game session. Each MapRegion child is paired by index with
 * a world region and gets a fill colour, a second colour for events, a pin, icons, an income label
 * and an optional oil well. The camera helpers pan and zoom MapContent either at once or through
 * ActionMoveContentTo, which interpolates position and scale. Markers for flying missiles are kept
 * in _missiles and synchronised with the regions' Missile fields and the session's hit list. A hit
 * missile's marker therefore survives until ProcessMissiles hands it out. Child components are
 * looked up lazily and cached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World map: the regions of the world with their colours, pins, icons and missiles
/// </summary>
public class MapController : MapObject
{
    /// <summary>
    /// Pan and zoom the map content
    /// </summary>
    class ActionMoveContentTo : Alpha.ActionInterval
    {
        private Vector2 _position;
        private Vector2 _scale;
        private Vector2 _startPosition;
        private Vector2 _startScale;

        public ActionMoveContentTo(Vector2 position, Vector2 scale, float duration) : base(duration)
        {
            _position = position;
            _scale = scale;
        }

        /// <summary>
        /// Start values are read only when the action starts, so the move begins from wherever the
        /// content is at that moment, not where it was when the action was built.
        /// </summary>
        internal override void Start(Alpha.IActionTarget target)
        {
            base.Start(target);

            MapContent content = ((MapController)_target).MapContent;
            _startPosition = content.Position;
            _startScale = content.Scale;
        }

        internal override void Update(float f)
        {
            MapContent content = ((MapController)_target).MapContent;
            // f runs from 0 to 1. At 0.5, a move from scale 1 to scale 3 shows scale 2, with the
            // position halfway as well.
            content.Scale = _startScale + (_scale - _startScale) * f;
            content.Position = _startPosition + (_position - _startPosition) * f;
        }
    }

    /// <summary>
    /// Fill colours by region state. The home region is a darker green than other owned regions,
    /// and WAR is only used as a second colour over an owned fill.
    /// </summary>
    private static readonly Color OWNED = new Color32(0, 160, 0, 255);
    private static readonly Color OWNED_HOME = new Color32(0, 120, 0, 255);
    private static readonly Color AVAILABLE = new Color32(230, 230, 230, 255);
    private static readonly Color UNAVAILABLE = new Color32(150, 150, 150, 255);
    private static readonly Color WAR = new Color32(181, 0, 33, 255);

    private MapContent _content;
    private MapRegion[] _regions;
    private GradientMesh _background;
    private bool _oilWells;
    private List<MapMissile> _missiles = new List<MapMissile>();

    public MapContent MapContent
    {
        get
        {
            // Looked up once, including inactive children. A null result is looked up again on the
            // next access.
            if (_content == null)
                _content = GetComponentInChildren<MapContent>(true);
            return _content;
        }
    }

    /// <summary>
    /// Regions of the map in the order of <see cref="World.Regions"/>
    /// </summary>
    public MapRegion[] Regions
    {
        get
        {
            // Indices must match World.Regions, because every loop pairs Regions[i] with the
            // world's regions[i]. The order is the hierarchy order of the MapRegion children.
            if (_regions == null)
                _regions = MapContent.GetComponentsInChildren<MapRegion>(true);
            return _regions;
        }
    }

    public GradientMesh Background
    {
        get
        {
            if (_background == null)
                _background = GetComponentInChildren<GradientMesh>(true);
            return _background;
        }
    }

    public bool EnableEnvironment
    {
        set
        {
            Transform env = transform.Find("Environment");
            // A map without an Environment child ignores the setting.
            if (env != null)
                env.gameObject.SetActive(value);
        }
    }

    public bool EnableOilWells
    {
        set
        {
            // The flag is stored even without a session, so a later PrepareRegion or
            // UpdateGameplayData applies it.
            _oilWells = value;
            if (GameSession.Current == null)
                return;

            for (int i = 0; i < Regions.Length && i < GameSession.Current.World.Regions.Length; ++i)
                UpdateOilWell(Regions[i], GameSession.Current.World.Regions[i]);
        }
    }

    #region Regions

    /// <summary>
    /// Show a region as it is, without animation
    /// </summary>
    public void PrepareRegion(MapRegion view, Region data)
    {
        view.Name.Text = data.Name;
        SetRegionColor(view, data.State, data.Events);
        // Shows the same data as UpdateGameplayData, but the pin and income calls get their
        // non-animated arguments, and no income or missile is shown.
        view.PinObject.SetPin(GetPin(data), false, 0.0f, true);
        view.IconsObject.Icons = GetIcons(data);
        view.IconsObject.gameObject.SetActive(true);
        view.HideLastIncome(false);
        UpdateOilWell(view, data);
    }

    /// <summary>
    /// Refresh every region from the world of the current session
    /// </summary>
    public void UpdateGameplayData()
    {
        Region[] regions = GameSession.Current.World.Regions;

        for (int i = 0; i < Regions.Length && i < regions.Length; ++i)
        {
            MapRegion view = Regions[i];
            Region data = regions[i];

            view.Name.Text = data.Name;
            SetRegionColor(view, data.State, data.Events);
            // Pins are staggered by 0.05 s per region index, so region 10 starts 0.5 s in.
            view.PinObject.SetPin(GetPin(data), true, i * 0.05f, false);
            view.IconsObject.gameObject.SetActive(true);
            view.IconsObject.Icons = GetIcons(data);

            // Only owned regions show their LastIncome.
            if (data.State == Region.States.Owned)
                view.ShowLastIncome(data.LastIncome, i);
            else
                view.HideLastIncome();

            UpdateOilWell(view, data);
        }

        // Missile markers are brought in line with the regions' Missile fields after every region
        // view has been refreshed.
        UpdateMissiles();
    }

    /// <summary>
    /// Hide pins, icons, incomes and missile labels
    /// </summary>
    public void HideGameplayData()
    {
        for (int i = 0; i < Regions.Length; ++i)
        {
            Regions[i].PinObject.Hide();
            Regions[i].IconsObject.gameObject.SetActive(false);
            Regions[i].HideLastIncome();
        }

        for (int i = 0; i < _missiles.Count; ++i)
        {
            // Only the turn labels hide; the missile sprites stay on the map.
            if (_missiles[i] != null)
                _missiles[i].TurnsVisible = false;
        }
    }

    /// <summary>
    /// Colour a region by its state and events
    /// </summary>
    public void SetRegionColor(MapRegion view, Region.States state, List<RegionEvent> events)
    {
        Color fill;
        switch (state)
        {
            case Region.States.Owned:
                // Home is found by comparing the view with Regions at the home region's ViewId.
                // Without a session, every owned region gets the normal green.
                fill = GameSession.Current != null && view == Regions[GameSession.Current.World.Home.ViewId] ? OWNED_HOME : OWNED;
                break;
            case Region.States.Available:
                fill = AVAILABLE;
                break;
            default:
                fill = UNAVAILABLE;
                break;
        }

        // The second colour starts equal to the fill, so a region without events is one flat
        // colour.
        Color second = fill;
        if (state == Region.States.Owned && events != null)
        {
            for (int i = 0; i < events.Count; ++i)
            {
                // War always wins. Cataclysm or plague apply only while no event colour is set
                // yet, so the earlier of the two in the list is kept. For example, Plague,
                // Cataclysm, War gives WAR, while Plague then Cataclysm gives the plague colour.
                if (events[i].Type == RegionEvent.Types.War)
                    second = WAR;
                else if (events[i].Type == RegionEvent.Types.Cataclysm && second == fill)
                    second = Palette.Cataclysm;
                else if (events[i].Type == RegionEvent.Types.Plague && second == fill)
                    second = Palette.Plague;
            }
        }

        view.RegionView.RegionColor1 = fill;
        view.RegionView.RegionColor2 = second;
        // Available regions get a black edge, all others a white one.
        view.RegionView.EdgeColor = state == Region.States.Available ? Color.black : Color.white;
        view.UpdateView();
    }

    static MapRegionPins GetPin(Region data)
    {
        // A region that is not owned never shows a pin.
        if (data.State != Region.States.Owned)
            return MapRegionPins.None;

        // Pins rank by enum value: the highest pin among the events wins, with Info as the floor
        // even for a region without events.
        MapRegionPins pin = MapRegionPins.Info;
        for (int i = 0; i < data.Events.Count; ++i)
        {
            MapRegionPins p;
            switch (data.Events[i].Type)
            {
                case RegionEvent.Types.War:
                case RegionEvent.Types.WarStarted:
                    p = MapRegionPins.War;
                    break;
                case RegionEvent.Types.Assassination:
                case RegionEvent.Types.Sabotage:
                case RegionEvent.Types.WarVictory:
                case RegionEvent.Types.WarDefeat:
                    p = MapRegionPins.Alert;
                    break;
                case RegionEvent.Types.PopularPassion:
                    p = MapRegionPins.Passion;
                    break;
                case RegionEvent.Types.PlotWarning:
                case RegionEvent.Types.AssassinationWarning:
                case RegionEvent.Types.OverflowWarning:
                    p = MapRegionPins.Warning;
                    break;
                default:
                    p = MapRegionPins.Info;
                    break;
            }

            if (p > pin)
                pin = p;
        }

        return pin;
    }

    static RegionIcons GetIcons(Region data)
    {
        RegionIcons icons = RegionIcons.None;

        // A Cataclysm trouble gives the disaster icon; any other trouble type gives the epidemic
        // icon.
        if (data.ActiveTrouble != null)
            icons |= data.ActiveTrouble.Type == RegionTrouble.Types.Cataclysm ? RegionIcons.Disaster : RegionIcons.Epidemic;

        for (int i = 0; i < data.Events.Count; ++i)
        {
            // Only an ongoing War event adds the war icon; WarStarted does not.
            if (data.Events[i].Type == RegionEvent.Types.War)
                icons |= RegionIcons.War;
        }

        return icons;
    }

    void UpdateOilWell(MapRegion view, Region data)
    {
        Transform well = view.transform.Find("OilWell");
        // Shown only when oil wells are enabled, the region is owned and its derrick has a level
        // above zero.
        bool show = _oilWells && data.State == Region.States.Owned && data.OilDerrick.Level > 0;

        // The sprite is created the first time it is needed and afterwards found by name and only
        // toggled, so a region gets at most one.
        if (well == null)
        {
            if (!show)
                return;

            KSprite sprite = new GameObject("OilWell").AddComponent<KSprite>();
            sprite.transform.parent = view.transform;
            // Placed 40 units below the region's rocket spot.
            sprite.transform.localPosition = new Vector3(view.RocketPlace.x, view.RocketPlace.y - 40, -0.5f);
            sprite.Load("Atlases/Gameplay/Gameplay", "OilWell");
            well = sprite.transform;
        }

        well.gameObject.SetActive(show);
    }

    #endregion
    #region Camera

    /// <summary>
    /// Centre the map on a region
    /// </summary>
    /// <param name="scale">zoom to set; negative keeps the current zoom</param>
    public void SnapToRegion(MapRegion view, float scale = -1f, bool animated = false)
    {
        // For example, scale 2 gives (2, 2), while the default -1 keeps the current
        // MapContent.Scale.
        Vector2 s = scale > 0 ? new Vector2(scale, scale) : MapContent.Scale;
        // The target position is computed for the target scale, not the current one, so pan and
        // zoom end in agreement.
        Vector2 position = MapContent.PositionFor(RegionCenter(view), Help.ScreenCenter, s);

        if (animated)
        {
            RunAction(new Alpha.ActionEaseSinInOut(new ActionMoveContentTo(position, s, 0.5f)));
        }
        else
        {
            MapContent.Scale = s;
            MapContent.Position = position;
        }
    }

    /// <summary>
    /// Action that zooms the map until the zoom square of the region fills the screen
    /// </summary>
    public Alpha.ActionInterval ActionZoomIntoRegion(MapRegion view, float duration)
    {
        // Zoom is screen width over ZoomInSize: a 1280-wide target screen and a zoom square of 320
        // give scale 4.
        float z = Help.TargetScreenSize.x / view.ZoomInSize;
        Vector2 s = new Vector2(z, z);
        Vector2 position = MapContent.PositionFor(RegionCenter(view), Help.ScreenCenter, s);

        // The action is only built here; nothing moves until the caller runs it.
        return new Alpha.ActionEaseSinIn(new ActionMoveContentTo(position, s, duration));
    }

    static Vector2 RegionCenter(MapRegion view)
    {
        // ZoomInCenter is an offset added to the region's local position, giving a point in the
        // space of the region's parent.
        return (Vector2)view.transform.localPosition + view.ZoomInCenter;
    }

    #endregion
    #region Missiles

    /// <summary>
    /// Show the missiles in flight
    /// </summary>
    public void PrepareMissiles()
    {
        // Every marker is destroyed and rebuilt from the regions' Missile fields, so after this
        // call a hit missile no longer held by a region has no marker.
        for (int i = 0; i < _missiles.Count; ++i)
        {
            if (_missiles[i] != null)
                Destroy(_missiles[i].gameObject);
        }
        _missiles.Clear();

        UpdateMissiles();
    }

    /// <summary>
    /// The map missile of the next missile that has hit, or null
    /// </summary>
    public MapMissile ProcessMissiles()
    {
        // Only the first hit missile is handled. The list is not changed here, so a repeated call
        // returns the same marker until HitMissiles changes.
        if (GameSession.Current.HitMissiles.Count == 0)
            return null;

        Missile m = GameSession.Current.HitMissiles[0];
        MapMissile missile = FindMissile(m);
        if (missile == null)
        {
            // A hit missile without a marker gets one on demand, using Origin and Target as
            // indices into the map regions.
            missile = CreateMissile(Regions[m.Origin], Regions[m.Target], m);
            _missiles.Add(missile);
        }

        return missile;
    }

    public MapMissile CreateMissile(MapRegion from, MapRegion to)
    {
        return CreateMissile(from, to, null);
    }

    MapMissile CreateMissile(MapRegion from, MapRegion to, Missile data)
    {
        MapMissile missile = new GameObject("Missile").AddComponent<MapMissile>();
        missile.transform.parent = MapContent.transform;
        missile.transform.localScale = Vector3.one;
        missile.Load(from, to, data);
        return missile;
    }

    MapMissile FindMissile(Missile data)
    {
        for (int i = 0; i < _missiles.Count; ++i)
        {
            // Matched by reference to the session's Missile object.
            if (_missiles[i] != null && _missiles[i].MissileData == data)
                return _missiles[i];
        }
        return null;
    }

    void UpdateMissiles()
    {
        if (GameSession.Current == null)
            return;

        Region[] regions = GameSession.Current.World.Regions;

        // Walks backwards so that RemoveAt does not skip the next entry.
        for (int i = _missiles.Count - 1; i >= 0; --i)
        {
            MapMissile missile = _missiles[i];
            // A marker destroyed elsewhere compares equal to null in Unity and is dropped from the
            // list.
            if (missile == null)
            {
                _missiles.RemoveAt(i);
                continue;
            }

            bool flying = false;
            for (int j = 0; j < regions.Length; ++j)
                flying |= regions[j].Missile == missile.MissileData;

            if (flying)
            {
                missile.Refresh();
                missile.TurnsVisible = true;
            }
            else if (!GameSession.Current.HitMissiles.Contains(missile.MissileData))
            {
                Destroy(missile.gameObject);
                _missiles.RemoveAt(i);
            }
        }

        // Any region missile without a marker gets a new one, so after this loop each flying
        // missile has exactly one marker.
        for (int i = 0; i < regions.Length; ++i)
        {
            Missile m = regions[i].Missile;
            if (m != null && FindMissile(m) == null)
                _missiles.Add(CreateMissile(Regions[m.Origin], Regions[m.Target], m));
        }
    }

    #endregion
}
