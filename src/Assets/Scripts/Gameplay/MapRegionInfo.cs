/*
 * Shows one map region in a popup built by Load: a background with Close and Visit buttons, the
 * region name, a copy of its map pin, a mayor or security badge, the last income, building status
 * and a six-row faction reputation table. Load must run before any animation, because AnimateIn
 * and AnimateOut read the pin, the background and _pinEndPosition it sets up. When more than one
 * region is owned, the arrows call SwitchRegion, which replaces the shared Region and MapRegion
 * fields and refreshes every widget from them. AnimateIn flies the pin and background out of the
 * region's map pin, and AnimateOut flies them back, changing its ending when Visit was pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapRegionInfo : Dialog
{
    /// <summary>
    /// Size of the content area; layout offsets below are measured from its half, so (500, 800)
    /// gives a half of (250, 400).
    /// </summary>
    Vector2 _contentSize;

    MapController _map;

    public MapRegion MapRegion;
    public Region Region;

    /// <summary>
    /// Built in Load from the world's owned regions, in world order; _activeId is the index of the
    /// region on display and is what SwitchRegion steps through.
    /// </summary>
    List<Region> _ownedRegions;
    int _activeId;

    /// <summary>
    /// Set only by the Visit button; it makes AnimateOut shrink the pin to zero and replay the map
    /// pin's SetPin.
    /// </summary>
    bool _closeAndVisit;

    KSimpleButton _btnClose;
    KSimpleButton _btnVisit;

    BuildingsStatus _buildingsStatus;
    ReportTable _reportTable;
  
    KSpriteButton _pin;
    /// <summary>
    /// World position of the pin after layout, captured at the end of Load; AnimateIn moves the pin
    /// here.
    /// </summary>
    Vector3 _pinEndPosition;

    KSlicedSprite _consulBack;
    KSprite _consul;
    KText _consulCount;

    KText _lastIncome;

    KSlicedSprite _back;
    KText _title;

    KSpriteButton _rArrow;
    KSpriteButton _lArrow;

    public void Load(MapController map, Region region)
    {
        _contentSize = new Vector2(500, 800);

        _map = map;
        // The map's view is looked up by region.ViewId, so that id must be a valid key into
        // map.Regions.
        MapRegion = map.Regions[region.ViewId];
        Region = region;

        _back = new GameObject("Back").AddComponent<KSlicedSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        _back.Load("Atlases/Gameplay/Gameplay", "DialogBack");
        _back.SetBorder(0.5f, 0.5f, 0.5f, 0.5f);
        // The background is padded beyond the content: 500x800 content gives a 534x840 background.
        _back.Size = new Vector2(_contentSize.x + 32 + 2, _contentSize.y + 40);
        _back.ActionsLocalMode = false;

        Vector2 halfSize = _contentSize / 2;
        Transform parent = _back.transform;

        ActionsLocalMode = true;

        //close button
        float bottomSpace = 80;

        _btnClose = new GameObject("Close").AddComponent<KSimpleButton>();
        _btnClose.transform.parent = parent;
        _btnClose.ActionsLocalMode = true;
        _btnClose.NormalColor = Palette.ButtonsGray;
        // Close takes the left half of an 80-high bottom strip: x = -125, y = 40 - 400 + 1 = -359;
        // Visit mirrors it at x = +125, and each is 250 wide so together they span the 500 content
        // width.
        _btnClose.Position = new Vector3((-halfSize.x * 0.5f), bottomSpace * 0.5f-halfSize.y + 1, -1);
        _btnClose.FontPath = "Fonts/MyriadPro";
        _btnClose.FontSize = 24;
        _btnClose.Text = LangLibrary.GetText("RegionInfo.Close");
        _btnClose.Load();
        _btnClose.Size = new Vector3(halfSize.x, bottomSpace);
        _btnClose.OnPressed += (sender, args) =>
            {
                // Close reports Negative, Visit reports Positive after setting _closeAndVisit, and
                // the pin reports Cancel.
                InvokeClosing(DialogResult.Negative);
            };

        _btnVisit = new GameObject("Visit").AddComponent<KSimpleButton>();
        _btnVisit.transform.parent = parent;
        _btnVisit.ActionsLocalMode = true;
        _btnVisit.Position = new Vector3((halfSize.x * 0.5f), bottomSpace * 0.5f-halfSize.y + 1, -1);
        _btnVisit.FontPath = "Fonts/MyriadPro";
        _btnVisit.FontSize = 24;
        _btnVisit.Text = LangLibrary.GetText("RegionInfo.Visit");
        _btnVisit.OnPressed += (sender, args) =>
            {
                _closeAndVisit = true;
                InvokeClosing(DialogResult.Positive);
            };
        _btnVisit.Load();
        _btnVisit.Size = new Vector3(halfSize.x, bottomSpace);

        //title
        float padding = 40;
        // With a half height of 400 the header row sits at top = 295; x starts at -210 and moves
        // right as the pin, the badge and the count are placed.
        float top = halfSize.y - 105;
        float x = padding - halfSize.x; 

        _title = new GameObject("Title").AddComponent<KText>();
        _title.transform.parent = parent;
        _title.Layer = Dialog.LAYER;
        _title.transform.localPosition = new Vector3(halfSize.x - padding, halfSize.y - 40, -4);
        _title.FontPath = "Fonts/Rodchenko";
        _title.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
        _title.FontSize = 32;
        _title.Text = Region.Name;
        _title.Color = Palette.AlmostBlack;
        _title.Load();

        _pin = new GameObject("Pin").AddComponent<KSpriteButton>();
        _pin.CollectionPath = MapRegion.PinObject.CollectionPath;
        _pin.NormalSpritePath = MapRegion.PinObject.NormalSpritePath;
        _pin.Load();
        _pin.ActionsLocalMode = false;
        // The pin is parented to the dialog rather than to _back, so the background's scale
        // animation does not scale it; it gets its own animation instead.
        _pin.transform.parent = transform;
        // The pin's centre is placed half its width past x, so its left edge sits on x.
        _pin.transform.localPosition = new Vector3(x + _pin.Size.x * 0.5f, top + 50, -1);
        _pin.OnPressed += (sender, args) =>
            {
                InvokeClosing(DialogResult.Cancel);
            };

        x += _pin.Size.x;

        _consulBack = new GameObject("Round").AddComponent<KSlicedSprite>();
        _consulBack.ActionsLocalMode = true;
        _consulBack.Load("Atlases/Gameplay/Gameplay", "DialogHint");
        _consulBack.Size = new Vector2(52, 52);
        _consulBack.transform.parent = parent;
        _consulBack.transform.localPosition = new Vector3(x + _consulBack.Size.x * 0.5f, top, -0.5f);

        _consul = new GameObject("Consul").AddComponent<KSprite>();
        _consul.ActionsLocalMode = true;
        _consul.transform.parent = _consulBack.transform;
        // The mayor sprite is anchored one unit inside the badge's lower-left corner and drawn at
        // half scale.
        _consul.transform.localPosition = new Vector3(-_consulBack.Size.x * 0.5f + 1, -_consulBack.Size.y * 0.5f+1, -0.5f);
        _consul.Load("Atlases/Gameplay/Gameplay", "Mayor");
        _consul.Sprite.scale = new Vector3(0.5f, 0.5f, 0.5f);

        x += _consul.Size.x + 15;

        _consulCount = new GameObject("ConsulCount").AddComponent<KText>();
        _consulCount.transform.parent = parent;
        _consulCount.transform.localPosition = new Vector3(x, top -2, -4);
        _consulCount.ActionsLocalMode = true;
        _consulCount.FontPath = "Fonts/Rodchenko";
        _consulCount.FontSize = 30;
        _consulCount.Color = Color.black;
        _consulCount.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _consulCount.Text = Region.MayorLeft.ToString();
        _consulCount.Load();

        // Decides whether the badge and count are shown and overrides the count text set just
        // above.
        UpdateConsulInfo();

        //income
        _lastIncome = new GameObject("LastIncome").AddComponent<KText>();
        _lastIncome.transform.parent = parent;
        _lastIncome.transform.localPosition = new Vector3(halfSize.x - padding, top -2, -4);
        _lastIncome.ActionsLocalMode = true;
        _lastIncome.FontPath = "Fonts/Rodchenko";
        _lastIncome.FontSize = 40;
        _lastIncome.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;

        UpdateIncomeValue();

        // The divider line sits 35 units below the header row.
        top -= 35;

        //----building status
        KSlicedSprite line = new GameObject("Line").AddComponent<KSlicedSprite>();
        line.transform.parent = parent;
        line.transform.localPosition = new Vector3(0, top, -1);
        line.Color = Palette.LightGray;
        line.Load("Atlases/Gameplay/Gameplay", "Rect");
        line.Size = new Vector3(_contentSize.x, 3);

        _buildingsStatus = new GameObject("BuildingsStatus").AddComponent<BuildingsStatus>();
        _buildingsStatus.ActionsLocalMode = true;
        _buildingsStatus.Load(Region, false);

        // Building status is shrunk to fit the 420 units between the paddings and is never
        // enlarged: a width of 600 gives 0.7, and a width of 300 gives 1.4, clamped to 1.
        float scale = (_contentSize.x - padding * 2) / _buildingsStatus.Size.x;
        scale = Mathf.Min(scale, 1);
        _buildingsStatus.transform.parent = parent;
        // Centred half its scaled height below top; top then drops by the full scaled height, so
        // the table starts right under it.
        _buildingsStatus.transform.localPosition = new Vector3(0,top-(_buildingsStatus.Size.y * scale) * 0.5f,-0.1f);  

        _buildingsStatus.Scale = new Vector3(scale,scale,scale);
        top -= (_buildingsStatus.Size.y * scale);

        //--- faction table
        int[] factionRep = new int[6];

        // The reputation changes are taken in GameConst.FACTIONS_ORDER order, so that array needs
        // at least six entries.
        for (int i = 0; i < 6; i++)
            factionRep[i] = Region.Factions[GameConst.FACTIONS_ORDER[i]].ReputationChanges;

        // The table is laid out at full screen width and then scaled down to the 500-wide content,
        // so scale = 500 / screen width.
        scale = _contentSize.x / Help.ScreenSize.x;

        // The space left between top and the top of the button strip is split into six rows and
        // converted back to unscaled units; for example top = 100 gives (400 + 100 - 80) / 6 = 70
        // content units per row. These are set on FactionReport itself, so they stay in effect for
        // tables rebuilt by UpdateTable.
        FactionReport.Height = ((halfSize.y + top) - _btnVisit.Size.y) / 6 / scale;
        FactionReport.Width = Help.ScreenSize.x;

        _reportTable = new GameObject("Table").AddComponent<ReportTable>();
        _reportTable.transform.parent = parent;
        _reportTable.transform.localPosition = new Vector3(0, top-(FactionReport.Height*scale) * 0.5f, -0.1f);
        _reportTable.transform.localScale = new Vector3(scale, scale, scale);
        _reportTable.Create(Region, false, factionRep);
        _reportTable.ActiveUpdates = -1;

        // If the region shown is not owned, _activeId keeps its default of 0, and the first arrow
        // press starts from the first owned region.
        _ownedRegions = new List<Region>();
        for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
        {
            if (GameSession.Current.World.Regions[i].State == Region.States.Owned)
            {
                _ownedRegions.Add(GameSession.Current.World.Regions[i]);
                if (GameSession.Current.World.Regions[i] == Region)
                    _activeId = _ownedRegions.Count - 1;
            }
        }
            
        // Arrows are created only when the world has more than one owned region, so _rArrow and
        // _lArrow may be null; the animations check for that.
        if (GameSession.Current.World.GetOwnedRegionsCount() > 1)
        {
            _rArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
            _rArrow.transform.parent = transform;
            // The arrows are placed in world space, 30 units in from each edge of the target
            // screen, and start transparent so AnimateIn can fade them in.
            _rArrow.transform.position = new Vector3(Help.TargetScreenSize.x * 0.5f - 30, 0, -0.1f);
            _rArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
            _rArrow.NormalSpritePath = "ArrowRight";
            _rArrow.Load();
            _rArrow.OnPressed += (sender, e) =>
                {
                    SwitchRegion(true);
                };
            _rArrow.Color = Palette.WhiteTransparent;

            _lArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
            _lArrow.transform.parent = transform;
            _lArrow.transform.position = new Vector3(Help.TargetScreenSize.x * -0.5f + 30, 0, -0.1f);
            _lArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
            _lArrow.NormalSpritePath = "ArrowLeft";
            _lArrow.Load();
            _lArrow.OnPressed += (sender, e) =>
                {
                    SwitchRegion(false);
                };
            _lArrow.Color = Palette.WhiteTransparent;
        }

        // Applied once after every child exists; UpdateTable has to repeat it for the table it
        // recreates.
        Alpha.RuntimeTools.SetLayer(gameObject, Dialog.LAYER, true);

        // The dialog is centred before _pinEndPosition is read, so the captured world position
        // matches the final layout.
        transform.localPosition = Help.ScreenCenter;
        _pinEndPosition = _pin.transform.position;
    }

    /// <summary>
    /// Re-shows the outgoing region's map pin, picks the next owned region with wrap-around, hides
    /// the new region's map pin (the dialog's pin stands in for it) and snaps the map to it. With
    /// three owned regions, index 2 going forward gives 0, index 0 going back gives 2, and any
    /// other case moves by one.
    /// </summary>
    void SwitchRegion(bool forward)
    {
        //reset current pin
        MapRegion.PinObject.gameObject.SetActive(true);

        //choose the next region
        _activeId = _activeId >= _ownedRegions.Count - 1 && forward ? 0 : _activeId <= 0 && !forward
            ? _ownedRegions.Count - 1 : _activeId + (forward ? 1 : -1);
        Region = _ownedRegions[_activeId];
        MapRegion = _map.Regions[Region.ViewId];

        //show new region
        MapRegion.PinObject.gameObject.SetActive(false);
        _map.SnapToRegion(MapRegion, -1f, true);

        _title.Text = Region.Name;

        UpdateIncomeValue();

        _pin.NormalSpritePath = MapRegion.PinObject.NormalSpritePath;
        // The state is reset so the pin redraws with the new region's normal sprite.
        _pin.State = KButton.States.Normal;

        UpdateConsulInfo();
        _buildingsStatus.UpdateValues(Region);
        UpdateTable();
    }

    /// <summary>
    /// Colour follows the sign: red for a loss, green with a "+" prefix for a gain, and a plain "0"
    /// in near-black when the income is zero.
    /// </summary>
    void UpdateIncomeValue()
    {
        if (Region.LastIncome < 0)
        {
            _lastIncome.Color = Palette.Red;
            _lastIncome.Text = Help.FormatMoney(Region.LastIncome);
        }
        else if (Region.LastIncome > 0)
        {
            _lastIncome.Color = Palette.MoneyGreen;
            _lastIncome.Text = "+" + Help.FormatMoney(Region.LastIncome);
        }
        else
        {
            _lastIncome.Color = Palette.AlmostBlack;
            _lastIncome.Text = "0";
        }
    }

    void UpdateConsulInfo()
    {
        // The badge shows when mayors remain, or when this is the home region and security was
        // bought. Security takes precedence: it shows the security sprite and hides the count even
        // if mayors remain.
        if (Region.MayorLeft > 0 || (Region.Id == GameSession.Current.World.Home.Id && GameSession.Current.SecurityBought))
        {
            _consulBack.gameObject.SetActive(true);
							
			if (GameSession.Current.World.Home.Id == Region.Id && GameSession.Current.SecurityBought)
			{
                _consulBack.Color = Palette.SecurityButton;
				_consul.SpriteName = "Security";
                _consulCount.gameObject.SetActive(false);
			} 
			else
			{
                _consulBack.Color = Palette.ButtonsBlue;
				_consul.SpriteName = "Mayor";
                _consulCount.gameObject.SetActive(true);
                _consulCount.Text = Region.MayorLeft.ToString();
			}
        }
        else
        {
            _consulBack.gameObject.SetActive(false);
            _consulCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the faction table for the current Region instead of updating it, keeping the old
    /// table's local position and scale; the row size comes from the FactionReport values set in
    /// Load.
    /// </summary>
    void UpdateTable()
    {
        int[] factionRep = new int[6];

        for (int i = 0; i < 6; i++)
            factionRep[i] = Region.Factions[GameConst.FACTIONS_ORDER[i]].ReputationChanges;

        Vector3 position = _reportTable.transform.localPosition;
        Vector3 scale = _reportTable.transform.localScale;

        // Unity's Destroy is deferred to the end of the frame, so the old table still exists while
        // the new one is built.
        Destroy(_reportTable.gameObject);

        _reportTable = new GameObject("Table").AddComponent<ReportTable>();
        _reportTable.transform.parent = _back.transform;
        _reportTable.transform.localPosition = position;
        _reportTable.transform.localScale = scale;
        _reportTable.Create(Region, false, factionRep);
        _reportTable.ActiveUpdates = -1;
        Alpha.RuntimeTools.SetLayer(_reportTable.gameObject, Dialog.LAYER, true);
    }

    /// <summary>
    /// The fast variants just run the full animations.
    /// </summary>
    public override void FastAnimateIn()
    {
        AnimateIn();
    }

    public override void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        AnimateOut(afterClose);
    }

    /// <summary>
    /// The pin starts at the map pin's world position and at the map's scale, so it matches the pin
    /// on the map, then grows to scale 1 while moving to _pinEndPosition over 0.5 s. The background
    /// grows from zero at the same spot to the screen centre, and base.AnimateIn runs only after
    /// that finishes. Each object keeps its own z, so depth order is unchanged.
    /// </summary>
    public override void AnimateIn()
    {
        Vector3 startPosition = MapRegion.PinObject.transform.position;
        float mapScale = MapRegion.transform.parent.localScale.y;
        MapRegion.PinObject.gameObject.SetActive(false);

        startPosition.z = _pin.transform.position.z;
        _pin.transform.position = startPosition;
        _pin.transform.localScale = new Vector3(mapScale,mapScale,mapScale);
        _pin.RunAction(new Alpha.ActionEaseExponentialInOut(
            new Alpha.ActionUnion(
                new Alpha.ActionScaleTo(1, 0.5f, Alpha.Axes.All),
                new Alpha.ActionPositionTo(_pinEndPosition, 0.5f))));

        startPosition.z = _back.transform.position.z;
        _back.transform.position = startPosition;
        _back.transform.localScale = Vector3.zero;
        _back.RunAction(
            new Alpha.ActionSequence(
                new Alpha.ActionEaseExponentialInOut(
                    new Alpha.ActionUnion(
                        new Alpha.ActionScaleTo(1, 0.5f, Alpha.Axes.All),
                        new Alpha.ActionPositionTo(Help.ScreenCenter, 0.5f))),
                new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget target)
                    {
                        base.AnimateIn();
                    })));

        if (_rArrow != null)
        {
            Animations.ApplyColor(_rArrow, Color.white);
            Animations.ApplyColor(_lArrow, Color.white);
        }
    }

    /// <summary>
    /// The pin returns to the current MapRegion's map pin, which may differ from the region the
    /// dialog opened on if the arrows were used. After a Visit it shrinks to zero instead of to the
    /// map's scale.
    /// </summary>
    public override void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
    {
        Vector3 endPosition = MapRegion.PinObject.transform.position;
        endPosition.z = _pin.transform.position.z;

        _pin.RunAction(new Alpha.ActionEaseExponentialInOut(new Alpha.ActionUnion(
            new Alpha.ActionScaleTo(_closeAndVisit ? 0 : MapRegion.transform.parent.localScale.y, 0.5f, Alpha.Axes.All),
            new Alpha.ActionPositionTo(endPosition, 0.5f))));

        endPosition.z = _back.transform.position.z;
        _back.RunAction(new Alpha.ActionSequence(
            new Alpha.ActionEaseExponentialInOut(new Alpha.ActionUnion(
                new Alpha.ActionScaleTo(Vector3.zero, 0.5f, Alpha.Axes.All),
                new Alpha.ActionPositionTo(endPosition, 0.5f))),
            new Alpha.ActionCallFunc(delegate(Alpha.IActionTarget target)
            {
                // Runs once the background has collapsed: the base closing happens, then the map
                // pin is shown again; after a Visit it starts at zero width before SetPin is
                // replayed on it.
                base.AnimateOut(afterClose);
                MapRegion.PinObject.gameObject.SetActive(true);
                if (_closeAndVisit)
                {
                    MapRegion.PinObject.gameObject.transform.localScale = new Vector3(0, 1, 1);
                    MapRegion.PinObject.SetPin(MapRegion.PinObject.Pin, true, 0.5f, true);
                }
            })));

        if (_rArrow != null)
        {
            Animations.ApplyColor(_rArrow, Palette.WhiteTransparent);
            Animations.ApplyColor(_lArrow, Palette.WhiteTransparent);
        }
    }
}
