/*
 * Shows the session's region map and routes the player from it to other screens. Load takes a
 * World, places that world's controller under this object, restores the saved pan and zoom, wires
 * tap and pin handlers for each region, and fades the map in, either at once or after a scene
 * transition ends. After the fade, a pending missile strike leads straight to a card battle;
 * otherwise input is unlocked, popup quotes start cycling, offers are shown and tutorial steps are
 * queued. Tapping an owned region either opens a dialog for a pending event, or zooms in and
 * replaces the map with the factions panel; tapping any other region asks whether to invade and,
 * if confirmed, closes the map into a battle. A static reference to the loaded map lets
 * UpdateGameplayData reach its controller, and SaveMapPosition stores the view in the session so
 * the next Load can restore it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alpha;

/// <summary>
/// Компонент игрового мира, реализующий карту регионов
/// </summary>
public class WorldMap : KGUI, IGameState
{
    /// <summary>
    /// Текущая активная карта
    /// </summary>
    private static WorldMap _activeMap = null;

    /// <summary>
    /// Обновить игровое состояние активной карты
    /// </summary>
    public static void UpdateGameplayData()
    {
        // The static reference is null when no map is loaded, and again after Close or OnDestroy,
        // so the call does nothing then.
        if (_activeMap == null)
            return;

        _activeMap._controller.UpdateGameplayData();
    }
	
    /// <summary>
    /// Игровой контроллер
    /// </summary>
    private MapController _controller;
	
    /// <summary>
    /// Сопрограмма, ожидающая окончания перехода между локализируемыми сценами
    /// </summary>
    private Coroutine _waitForLoadingComplete = null;
	
    /// <summary>
    /// Цитата для показа
    /// </summary>
    private AvatarMessage _popupMessage = null;
	
    /// <summary>
    /// Сопрограмма показа фразы в диалоге
    /// </summary>
    private Coroutine _popupMessageCoroutine = null;
	
    #region Элементы GUI
    private KSpriteButton _scenarioButton = null;
    #endregion
	
    /// <summary>
    /// Запрещена прямая загрузка карты без её текущего состояния
    /// </summary>
    public override void Load()
    {
        // The parameterized overload calls base.Load() directly, so it never reaches this
        // override.
        throw new System.NotSupportedException("Loading WorldMap without parameters doesn't supported!");
    }
	
    /// <summary>
    /// Загрузить карту мира
    /// </summary>
    public void Load(World world, bool endTurn = false, int lastAudienceRegion = -1, bool animateIn = true)
    {
        // Touch stays off for the whole load and fade; AnimateIn turns it back on only when no
        // missile strike is pending.
        SceneController.Instance.TouchEnabled = false;
		
        GameSession.Current.State = GameSession.States.Map;

        _activeMap = this;
        _controller = world.Controller;

        _controller.EnableEnvironment = true;
        _controller.EnableOilWells = true;
		
        // A zero alpha lets AnimateIn's ActionColorTo(white) fade the map in from transparent;
        // with animateIn false the colour is left as is, and the same action then ends quickly
        // with nothing visible to fade.
        if (animateIn)
            _controller.Color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // Unity destroys child objects along with their parent, so Destroy(gameObject) in Close
        // also removes the controller object while it is still parented here.
        _controller.gameObject.transform.parent = transform;

        base.Load();

        Gameplay.Instance.CentralButton.Show(CentralButton.Types.Army, CentralButton.RestoreUI);
        // These subscriptions are removed in OnDestroy; the optional sender and args parameters
        // let SaveMapPosition serve both as an event handler and as a plain call.
        Gameplay.Instance.CentralButton.OnPressed += SaveMapPosition;
        Gameplay.Instance.Consul.OnPressed += SaveMapPosition;

        // Восстановление положения и масштаба карты
        if (GameSession.Current.MapScale.x > 0.0f)
        {
            // A positive x scale means a view was saved earlier; a new session still has a zero
            // scale and instead snaps to the home region.
            _controller.MapContent.Position = GameSession.Current.MapPosition;
            _controller.MapContent.AnchorPoint = GameSession.Current.MapAnchorPoint;
            _controller.MapContent.Scale = GameSession.Current.MapScale;
        }
        else
            _controller.SnapToRegion(_controller.Regions[GameSession.Current.World.Home.ViewId], 1.0f, false);

        // Отображение активных регионов
        Region[] dataRegions = GameSession.Current.World.Regions;

        // Controller regions and world data regions are treated as parallel arrays, so index i in
        // one must describe the same region as index i in the other, and dataRegions must be at
        // least as long.
        for (int i = 0; i < _controller.Regions.Length; ++i)
        {
            // Each iteration copies the loop variable and both regions into its own locals, so
            // every lambda below captures its own region rather than the shared loop counter.
            int index = i;
			
            MapRegion region = _controller.Regions[index];
            Region dataRegion = dataRegions[index];

            _controller.PrepareRegion(region, dataRegion);

            // A selection fires only when the gesture reaches Ended, and regions in the
            // Unavailable state ignore taps.
            region.Tap.StateChanged += (sender, args) =>
            {
                if (region.Tap.State == TouchScript.Gestures.Gesture.GestureState.Ended)
                {
                    if (dataRegion.State != Region.States.Unavailable)
                    {
                        OnRegionSelected(region, dataRegion);
                    }
                }
            };

            // The pin opens an info dialog instead of selecting the region directly; only a
            // Positive close goes on to selection, using the dialog's own region references.
            region.PinObject.OnPressed += (sender, args) =>
            {
                MapRegionInfo info = new GameObject("RegionInfo").AddComponent<MapRegionInfo>();
                info.Load(_controller, dataRegion);
                info.OnCloseHandler += (result) =>
                {
                    if (result == DialogResult.Positive)
                        OnRegionSelected(info.MapRegion, info.Region);
                };

                SceneController.Instance.DialogsPool.ShowDialog(info);
            };
        }

        // Отображение кнопки просмотра информации о сценарии
        if (GameSession.Current.Scenario != null)
        {
            // The button exists only when the session has a scenario, so later code checks it for
            // null before use.
            _scenarioButton = new GameObject("ScenarioButton").AddComponent<KSpriteButton>();

            _scenarioButton.transform.parent = Gameplay.Instance.TopPanel.transform;
            _scenarioButton.CollectionPath = "Atlases/Gameplay/Gameplay";
            _scenarioButton.NormalSpritePath = "ScenarioTask";
            _scenarioButton.NormalColor = _scenarioButton.DisabledColor = new Color(1.0f, 1.0f, 1.0f);
            _scenarioButton.Text = string.Empty;
			
            _scenarioButton.Load();
			
            if (animateIn)
                _scenarioButton.Color = Palette.WhiteTransparent;
			
            // The button's right edge sits 10 units inside the target screen width: for a width of
            // 1024 and a 64-unit button, x = 1024 - 32 - 10 = 982. Vertically it is placed
            // relative to the top panel, and z = -10 keeps it in front.
            _scenarioButton.transform.position = new Vector3(Help.TargetScreenSize.x - _scenarioButton.Size.x * 0.5f - (10.0f),
                                                             Gameplay.Instance.TopPanel.transform.position.y - _scenarioButton.Size.y * 0.5f + (10.0f), -10.0f);

            _scenarioButton.OnPressed += (sender, e) =>
            {
                SceneController.Instance.DialogsPool.ShowDialog(ScenarioDialog.Show(GameSession.Current.Scenario));
            };
        }

        // Смена цветов захваченного и потерянного регионов
        if (GameSession.Current.MapRegionInvaded >= 0)
            _controller.SetRegionColor(_controller.Regions[GameSession.Current.MapRegionInvaded], Region.States.Available, dataRegions[GameSession.Current.MapRegionInvaded].Events);

        // A negative index means no region was invaded or lost. Otherwise the region is coloured
        // using the named state instead of the one it holds now.
        if (GameSession.Current.MapRegionLost >= 0)
            _controller.SetRegionColor(_controller.Regions[GameSession.Current.MapRegionLost], Region.States.Owned, dataRegions[GameSession.Current.MapRegionLost].Events);

        // Missiles are prepared here so that the ProcessMissiles call after the fade-in can find
        // them.
        _controller.PrepareMissiles();

        Gameplay.Instance.RootControl = this;
		
        // Если идёт переход между сценами, появление откладывается до его окончания, иначе - выполняется сразу
        if (SceneTranslatorManager.Instance.TransitionInProgress)
            _waitForLoadingComplete = StartCoroutine(WaitForLoadingComplete());
        else
            AnimateIn();
		
        // Обработка окончания хода в конце загрузки, чтобы не пришлось перезагружать один и тот же контент
        if (endTurn)
            Gameplay.Instance.EndTurn(lastAudienceRegion);
    }
	
    /// <summary>
    /// Сопрограмма, ожидающая окончания перехода между локализируемыми сценами
    /// </summary>
    IEnumerator WaitForLoadingComplete()
    {
        // Checks once per frame until the transition manager reports that it has finished.
        while (SceneTranslatorManager.Instance.TransitionInProgress)
            yield return null;

        // Clearing the handle before AnimateIn stops OnDestroy from stopping a coroutine that has
        // already finished.
        _waitForLoadingComplete = null;

        AnimateIn();
    }

    /// <summary>
    /// Деактивация контроллера
    /// </summary>
    protected override void OnDestroy()
    {
        // The reference is cleared only if it still points here, so destroying an old map after a
        // newer Load leaves the newer map reachable.
        if (_activeMap == this)
            _activeMap = null;

        Gameplay.Instance.CentralButton.OnPressed -= SaveMapPosition;
        Gameplay.Instance.Consul.OnPressed -= SaveMapPosition;
		
        // Stopping the wait keeps AnimateIn from running on a destroyed map if the transition
        // outlasts it.
        if (_waitForLoadingComplete != null)
            StopCoroutine(_waitForLoadingComplete);
		
        base.OnDestroy();
    }

    /// <summary>
    /// Нажатие на регион
    /// </summary>
    void OnRegionSelected(MapRegion mapRegion, Region dataRegion)
    {
        // Stays locked on every path that leaves the map; it is unlocked only when an event dialog
        // is shown instead, or when the invasion is declined.
        IsLocked = true;

        // Any region tap ends the map tutorial hand, including while the audience tutorial is
        // still below step 2.
        if (Player.RealPlayer.MapTutorialEnabled || Player.RealPlayer.AudienceTutorialStep < 2)
        {
            TutorialHand.DestroyHand();
            Player.RealPlayer.MapTutorialEnabled = false;
        }

        // Выделение активного региона
        GameSession.Current.ActiveRegion = dataRegion;
        // Saved before any zoom, so coming back restores the view the player had chosen, not the
        // zoomed-in one.
        SaveMapPosition();

        if (dataRegion.State == Region.States.Owned)
        {
            // Set when at least one event dialog is shown; in that case the tap only resolves
            // events and does not open the audience.
            bool skip = false;

            // Every PopularPassion or WarStarted event in the list opens its own dialog; removal
            // happens later in the callbacks, not during this loop.
            for (int i = 0; i < dataRegion.Events.Count; ++i)
            {
                // Принятие предложения насчёт популистских идей
                if (dataRegion.Events[i].Type == RegionEvent.Types.PopularPassion)
                {
                    // The event object is captured so the callback removes that exact entry even
                    // if other entries have shifted position by then.
                    RegionEvent ev = dataRegion.Events[i];
                    SceneController.Instance.DialogsPool.ShowDialog(Dialogs.PopularPassion(dataRegion.Factions[dataRegion.Events[i].Faction], delegate(DialogResult result)
                    {
                        switch (result)
                        {
                            case DialogResult.Positive:
                                // Accepting adds 1 to the region's reputation through six pattern
                                // entries, and declining subtracts 1. Cancel returns before the
                                // cleanup, so the event stays and appears again on the next tap.
                                Help.ApplyReputationPattern(dataRegion, new int[] { 1, 1, 1, 1, 1, 1 }, false);
                                Player.RealPlayer.PopularPassionsAccepted += 1;
                                AchievementProgress.IncreaseBy("TrueLeader");
                                break;

                            case DialogResult.Negative:
                                Help.ApplyReputationPattern(dataRegion, new int[] { -1, -1, -1, -1, -1, -1 }, false);
                                Player.RealPlayer.PopularPassionsDeclined += 1;
                                break;

                            case DialogResult.Cancel:
                                return;
                        }

                        // Runs only for accept or decline: it resets the faction's passion, drops
                        // the event and refreshes faction events and map data.
                        dataRegion.Factions[ev.Faction].PopularPassion = 0;
                        dataRegion.Events.Remove(ev);

                        Gameplay.Instance.UpdateFactionsEvents(dataRegion);
                        _controller.UpdateGameplayData();
                    }));

                    skip = true;
                }
                // Подтверждение начала войны в регионе
                else if (dataRegion.Events[i].Type == RegionEvent.Types.WarStarted)
                {
                    RegionEvent ev = dataRegion.Events[i];
                    SceneController.Instance.DialogsPool.ShowDialog(Dialogs.StartWar(dataRegion.Factions[dataRegion.Events[i].Faction], delegate (DialogResult result)
                    {
                        // The event is removed whatever the answer. A Positive answer then clears
                        // only the WarStarted marker; any other answer sets the faction's
                        // reputation to 5, clears its trouble, removes both the WarStarted and War
                        // events, and counts a crushed revolt.
                        dataRegion.Events.Remove(ev);

                        if (result == DialogResult.Positive)
                        {
                            // Начало конфликта
                            dataRegion.RemoveEvent(RegionEvent.Types.WarStarted, ev.Faction);
                        }

                        else
                        {
                            // Сопротивление фракции подавлено
                            dataRegion.Factions[ev.Faction].Reputation = 5;
                            dataRegion.Factions[ev.Faction].ActiveTrouble = null;

                            dataRegion.RemoveEvent(RegionEvent.Types.WarStarted, ev.Faction);
                            dataRegion.RemoveEvent(RegionEvent.Types.War, ev.Faction);

                            Player.RealPlayer.RevoltsCrushed += 1;
                        }

                        _controller.UpdateGameplayData();
                    }));

                    skip = true;
                }
            }

            // Unlocking here keeps the map usable after the event dialogs.
            if (skip)
            {
                IsLocked = false;
                return;
            }

            DestroyScenarioButton();

            // Input stays off during the zoom, because the map object is destroyed once the zoom
            // ends.
            Input.multiTouchEnabled = false;
            SceneController.Instance.TouchEnabled = false;

            Gameplay.Instance.HideVungleButton();
            Events.Instance.Raise(new ConsulStateEvent(false, KButton.States.Disabled));

            SoundManager.Instance.PlaySfx("Audio/SFX/window_open", false);
			
            _controller.HideGameplayData();

            // After a 0.8 s zoom into the region, the callback builds the factions panel at screen
            // centre with z -0.5, loads it, and destroys this map. The popup hiding and button
            // change below run at once, before the zoom finishes.
            _controller.RunAction(new ActionSequence(_controller.ActionZoomIntoRegion(mapRegion, 0.8f),
                                                     new ActionCallFunc(delegate(IActionTarget target)
            {
                    AudienceFactions panel = new GameObject("FractionsPanel").AddComponent<AudienceFactions>();
                    
                    panel.transform.parent = Gameplay.Instance.transform;
                    panel.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.5f);
                    
                    panel.Load();
                    
                    Destroy(gameObject);
            })));
			
            HidePopupMessages();
			
            Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map);
        }
        else
        {
            // For a region that is not owned, a Positive answer starts a battle, which closes the
            // map; any other answer unlocks the map again.
            SceneController.Instance.DialogsPool.ShowDialog(InvadeRegionDialog.Show(dataRegion, delegate(DialogResult result)
            {
                if (result == DialogResult.Positive)
                {
                    // Загрузка сцены боя колодами
                    StartCardBattle(dataRegion);
                }
                else
                    IsLocked = false;
            }));
        }
    }
	
    /// <summary>
    /// Убрать кнопку квеста
    /// </summary>
    void DestroyScenarioButton()
    {
        if (_scenarioButton != null)
        {
            // A zero duration makes the fade effectively immediate before the button's object is
            // destroyed.
            Animations.ApplyColor(_scenarioButton, Palette.WhiteTransparent, 0.0f,
                delegate()
                {
                    Destroy(_scenarioButton.gameObject);
                });
        }
    }

    /// <summary>
    /// Сохранить положение и размер карты в состоянии сессии
    /// </summary>
    public void SaveMapPosition(object sender = null, System.EventArgs eventArgs = null)
    {
        // Load restores these three values whenever the stored x scale is positive.
        GameSession.Current.MapPosition = _controller.MapContent.Position;
        GameSession.Current.MapAnchorPoint = _controller.MapContent.AnchorPoint;
        GameSession.Current.MapScale = _controller.MapContent.Scale;
    }

    #region Обработка спецсобытий
    /// <summary>
    /// Запустить режим боя карточными отрядами
    /// </summary>
    public void StartCardBattle(Region dataRegion, Missile missile = null, Region sourceRegion = null)
    {
        // Saved before Close so that returning from the battle restores the current view.
        SaveMapPosition();
		
        // The callback runs only after Close has faded out and destroyed the map. The second
        // LoadBattle argument is true exactly when a missile caused the battle, and in that case
        // the missile is removed from HitMissiles.
        Close(delegate()
        {
            GameObject armyObject = new GameObject("Army");

            ArmyHall army = armyObject.AddComponent<ArmyHall>();
            army.transform.parent = Gameplay.Instance.transform;
            army.transform.position = Help.ScreenCenter;

            army.LoadBattle(dataRegion, (missile != null), sourceRegion);

            // Удаление ракеты, если бой вызван её ударом
            if (missile != null)
                GameSession.Current.HitMissiles.Remove(missile);
        });
    }

    /// <summary>
    /// Обработка удара появившихся ракет
    /// </summary>
    /// <returns><c>true</c> При удаче, <c>false</c> - если ракет нет</returns>
    bool ProcessMissiles()
    {
        // Returns null when no missile is due. In that case AnimateIn goes on and unlocks input;
        // otherwise touch stays disabled until the battle takes over.
        MapMissile missileObject = _controller.ProcessMissiles();
        if (missileObject == null)
            return false;
		
        SceneController.Instance.TouchEnabled = false;
		
        Missile m = missileObject.MissileData;
        // The missile's Target and Origin values index both the controller's regions and the
        // world's data regions.
        _controller.SnapToRegion(_controller.Regions[m.Target], 1.0f, true);
		
        // Timeline: a 0.8 s delay, then a 0.6 s flight while the missile fades out during the last
        // 0.3 s, so both end at 1.4 s. The battle starts at that point, and the missile object is
        // destroyed last.
        missileObject.RunAction(new ActionSequence(new ActionDelay(0.8f),
                                                   new ActionUnion(new ActionEaseSinIn(new MapMissile.ActionFactorTo(1.0f, 0.6f)), new ActionSequence(new ActionDelay(0.3f), new ActionEaseSinOut(new MapMissile.ActionOpacityTo(0.0f, 0.3f)))),
                                                   new ActionCallFunc(at => StartCardBattle(GameSession.Current.World.Regions[m.Target], m, GameSession.Current.World.Regions[m.Origin])),
                                                   new ActionDestroy(missileObject.gameObject)));
		
        return true;
    }
    #endregion
    #region Внешняя часть
    /// <summary>
    /// Плавное появление элементов карты
    /// </summary>
    void AnimateIn()
    {
        // Cached once; the deferred callback below reads and clears flags on this same player.
        Player player = Player.RealPlayer;

        // Zero duration restores the button to opaque at once, instead of fading it along with the
        // map.
        if (_scenarioButton != null)
            Animations.ApplyColor(_scenarioButton, Color.white, 0.0f);

        // Everything inside the callback waits until the 0.5 s fade to opaque white has finished.
        _controller.RunAction(new ActionSequence(new ActionEaseSinInOut(new ActionColorTo(Color.white, 0.5f)),
                                                 new ActionCallFunc(delegate(IActionTarget target)
            {
                // If ProcessMissiles starts a strike, the callback returns before re-enabling
                // input, popups, offers and tutorials, because the map is about to close into a
                // battle.
                _controller.UpdateGameplayData();
				
                // Подождать обработку появившихся ракет. В случае наличия ракет элементы игровой карты останутся неактивны
                if (ProcessMissiles())
                    return;
				
                Input.multiTouchEnabled = true;
                SceneController.Instance.TouchEnabled = true;

                ShowPopupMessages();
                ShowOfferIfNecessary();

                // The scan below runs only when at least one of the four region tutorials is still
                // pending.
                if (player.RegionWarningTutorialEnabled || player.CataclysmTutorialEnabled || player.EpidemicTutorialEnabled || player.RebellionTutorialEnabled)
                {
                    MapRegion warn = null;
                    MapRegion cat = null;
                    MapRegion epi = null;
                    MapRegion war = null;

                    // Each variable keeps the lowest-index match: a pin other than None or Info
                    // for warn, and the Disaster, Epidemic or War icon bit for the others.
                    for (int i = 0; i < _controller.Regions.Length; ++i)
                    {
                        MapRegion region = _controller.Regions[i];

                        if (warn == null && region.PinObject.Pin != MapRegionPins.None && region.PinObject.Pin != MapRegionPins.Info)
                            warn = region;

                        if (cat == null && (region.IconsObject.Icons & RegionIcons.Disaster) > 0)
                            cat = region;

                        if (epi == null && (region.IconsObject.Icons & RegionIcons.Epidemic) > 0)
                            epi = region;

                        if (war == null && (region.IconsObject.Icons & RegionIcons.War) > 0)
                            war = region;
                    }
				
                    // A tutorial flag is cleared only when a matching region exists and its step
                    // is queued, so a tutorial with no matching region waits for a later visit.
                    if (warn != null && player.RegionWarningTutorialEnabled)
                    {
                        player.RegionWarningTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(6, delegate
                        {
                            _controller.SnapToRegion(warn, 1.0f, true);
                        });
                    }
				
                    if (cat != null && player.CataclysmTutorialEnabled)
                    {
                        player.CataclysmTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(48, delegate
                        {
                            _controller.SnapToRegion(cat, 1.0f, true);
                        });
                    }
				
                    if (epi != null && player.EpidemicTutorialEnabled)
                    {
                        player.EpidemicTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(49, delegate
                        {
                            _controller.SnapToRegion(epi, 1.0f, true);
                        });
                    }
				
                    if (war != null && player.RebellionTutorialEnabled)
                    {
                        player.RebellionTutorialEnabled = false;
                        TutorialControl.Instance.AddStep(53, delegate
                        {
                            _controller.SnapToRegion(war, 1.0f, true);
                        });
                        // Step 54 follows step 53 and has no map action of its own.
                        TutorialControl.Instance.AddStep(54);
                    }
                }

                // Steps 1 to 5 are queued in order; only the last one points the hand at region
                // 0's pin.
                if (player.MapTutorialEnabled)
                {
                    TutorialControl.Instance.AddStep(1);
                    TutorialControl.Instance.AddStep(2);
                    TutorialControl.Instance.AddStep(3);
                    TutorialControl.Instance.AddStep(4);
                    TutorialControl.Instance.AddStep(5, () => ShowTutorialHand(_controller.Regions[0].PinObject.transform.position));
                }

                if (player.AudienceTutorialStep == 1)
                {
                    // The hand is placed with an offset of (-10, -50) from region 0's pin.
                    ShowTutorialHand(Help.Translate(_controller.Regions[0].PinObject.transform.position, -10, -50));
                }

                // The war tutorial starts only when money is over 100000, its step is 0, the turn
                // count is exactly 4 and no scenario is active. It locks every region except index
                // 1 and points at that region's pin with an offset of (30, -70).
                if (GameSession.Current.Money > 100000 && player.WarTutorialStep == 0 && GameSession.Current.Turns == 4 && GameSession.Current.Scenario == null)
                {
                    SetControlsEnabled(false);
                    SetMapRegionsEnabled(false, 1);
				
                    _controller.SnapToRegion(_controller.Regions[1], -1.0f, true);
				
                    TutorialControl.Instance.AddStep(21, delegate
                    {
                        ShowTutorialHand(Help.Translate(_controller.Regions[1].PinObject.transform.position, 30, -70));
                    });
                }
				
                // Keeps the central button disabled while the war tutorial runs, matching the rule
                // in SetControlsEnabled.
                if (player.WarTutorialEnabled)
                    Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
            })));

        // Runs at once, not after the fade: while the audience tutorial is below step 2, only
        // region 0 can be tapped.
        if (player.AudienceTutorialStep < 2)
        {
            SetControlsEnabled(false);
            SetMapRegionsEnabled(false, 0);
        }
    }
	
    /// <summary>
    /// Деактивация интерфейса управления
    /// </summary>
    public void SetControlsEnabled(bool enabled)
    {
        _controller.MapContent.MapGesture.enabled = enabled;
        // The central button also stays disabled during the war tutorial, and the consul button
        // stays disabled while BrokersBoard cannot open, even when enabled is true.
        Gameplay.Instance.CentralButton.State = enabled && !Player.RealPlayer.WarTutorialEnabled ? KButton.States.Normal : KButton.States.Disabled;
        Gameplay.Instance.Consul.State = enabled && BrokersBoard.IsAbleToOpen ? KButton.States.Normal : KButton.States.Disabled;
		
        Help.QuestControlButtonVisible(enabled);
    }
	
    /// <summary>
    /// Отобразить подсказку
    /// </summary>
    void ShowTutorialHand(Vector3 position)
    {
        // The consul button is disabled whenever the hand appears, and nothing here turns it back
        // on.
        Gameplay.Instance.Consul.State = KButton.States.Disabled;
        TutorialHand.ShowHand(position);
    }
	
    /// <summary>
    /// Деактивация всех регионов карты
    /// </summary>
    public void SetMapRegionsEnabled(bool enabled, int exclude = -1)
    {
        for (int i = 0; i < _controller.Regions.Length; ++i)
        {
            // The excluded index gets the opposite value: SetMapRegionsEnabled(false, 1) disables
            // every region except region 1, which is enabled. The default of -1 matches no index,
            // so then every region gets the same value.
            bool value = (i != exclude) ? enabled : !enabled;
			
            _controller.Regions[i].Tap.enabled = value;
            // Both the region's own tap and the pin's TapGesture are switched, so neither
            // selection path stays open.
            _controller.Regions[i].PinObject.gameObject.GetComponent<TouchScript.Gestures.TapGesture>().enabled = value;
        }
    }
	
    /// <summary>
    /// Закрытие карты
    /// </summary>
    /// <param name='callBack'>Функция-обработчик выполняемая после закрытия</param>
    public override void Close(System.Action callBack)
    {
        // Unlike OnDestroy, this clears the static reference unconditionally and right away, so
        // UpdateGameplayData stops reaching this map during the fade-out.
        IsLocked = true;
		
        _activeMap = null;
        Input.multiTouchEnabled = false;
		
        DestroyScenarioButton();
        Gameplay.Instance.HideVungleButton();
        _controller.HideGameplayData();
		
        // A 0.5 s fade to transparent, then Destroy and the callback. Unity defers object
        // destruction until the end of the frame, so the callback still runs.
        _controller.RunAction(new ActionSequence(new ActionEaseSinInOut(new ActionColorTo(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f)),
                                                 new ActionCallFunc(delegate(IActionTarget target)
            {
                Destroy(gameObject);
				
                // Обработка функции выхода
                if (callBack != null)
                    callBack();
            })));
        
        // Popups are stopped right away rather than after the fade.
        HidePopupMessages();
    }
	
    /// <summary>
    /// Показать спецпредложение, если необходимо
    /// </summary>
    void ShowOfferIfNecessary()
    {
        // The offer appears only while it has not been dismissed and its sale time is still
        // positive; closing it in any way marks it dismissed. The ad button check runs in every
        // case.
        if (!GameSession.Current.CoinsBundleOfferDismissed)
        {
            if (GameSession.Current.GetCoinsBundleSaleTime() > 0.0f)
            {
                CoinsBundleOfferDialog bundleOffer = CoinsBundleOfferDialog.Create();
                bundleOffer.OnCloseHandler += delegate(DialogResult res)
                {
                    GameSession.Current.CoinsBundleOfferDismissed = true;
                };

                SceneController.Instance.DialogsPool.ShowDialog(bundleOffer);
            }
        }

        Gameplay.Instance.ShowVungleButtonIfAble();
    }
	
    /// <summary>
    /// Показать случайную фразу с указанной задержкой
    /// </summary>
    IEnumerator PopupMessageCoroutine(float delay)
    {
        // Подождать указанное время перед показом сообщения
        if (delay > 0.0f)
            yield return new WaitForSeconds(delay);
		
        // Ждём окончания туториала
        while (Player.RealPlayer.WarTutorialEnabled)
            yield return new WaitForSeconds(delay);
		
        // Собрать регионы с ракетами в ожидании удара либо, если таких нет, доступные к захвату регионы с репликами
        bool threat = false;

        Region[] regions = GameSession.Current.World.Regions;
        List<Region> pool = new List<Region>();
        for (int i = 0; i < regions.Length; ++i)
        {
            // Regions with a pending missile and at least one threat line take priority; neutral
            // lines are used only when there is no threat at all.
            if (regions[i].Missile != null && regions[i].ThreatMessagesCount > 0)
            {
                pool.Add(regions[i]);
                threat = true;
            }
        }

        if (!threat)
        {
            for (int i = 0; i < regions.Length; ++i)
            {
                if (regions[i].State == Region.States.Available && regions[i].NeutralMessagesCount > 0)
                    pool.Add(regions[i]);
            }
        }
		
        // With an empty pool the coroutine ends without rescheduling, so no further popups appear
        // until ShowPopupMessages runs again.
        if (pool.Count > 0)
        {
            // Выбрать случайный регион
            Region region = pool[Help.Random.Next(pool.Count)];
		
            // Отобразить случайный диалог
            _popupMessage = null;
            // The text key joins the region Id with a random line index: region 3 with 2 threat
            // lines gives "Region3.ThreatMessage0" or "Region3.ThreatMessage1".
            if (threat)
                _popupMessage = AvatarMessage.CreatePopup(LangLibrary.GetText("Region" + region.Id + ".ThreatMessage" + Help.Random.Next(region.ThreatMessagesCount)), Color.white, new Color32(181, 0, 33, 255), region.DictatorAvatar);
            else
                _popupMessage = AvatarMessage.CreatePopup(LangLibrary.GetText("Region" + region.Id + ".NeutralMessage" + Help.Random.Next(region.NeutralMessagesCount)), Color.black, Color.white, region.DictatorAvatar);
			
            float yPos = Gameplay.Instance.TopPanel.transform.localPosition.y;
            // With the ad button present, the popup moves down by that button's height less 40.
            if (Gameplay.Instance.VungleButton != null)
                yPos -= Gameplay.Instance.VungleButton.Size.y - 40.0f;
            
            _popupMessage.transform.parent = Gameplay.Instance.TopPanel.transform.parent;
            // The x position puts the popup 11 units inside the left edge of the top panel.
            _popupMessage.transform.localPosition = new Vector3(-GameConst.GUI_TOP_PANEL_SIZE.x * 0.5f + (11.0f), yPos - _popupMessage.Size.y * 0.5f, -10.0f);
            _popupMessage.ShowPopup(delegate()
            {
                _popupMessage = null;
					
                // Each shown popup schedules the next one after Next(300, 600) / 10, which is 30.0
                // to 59.9 seconds.
                _popupMessageCoroutine = StartCoroutine(PopupMessageCoroutine(Help.Random.Next(300, 600) / 10.0f));
            });
        }
    }
	
    /// <summary>
    /// Отображение случайного сообщения
    /// </summary>
    void ShowPopupMessages()
    {
        // Проверка наличия ракет в ожидании удара
        bool threat = false;
		
        Region[] regions = GameSession.Current.World.Regions;
        for (int i = 0; i < regions.Length; ++i)
        {
            if (regions[i].Missile != null)
            {
                threat = true;
                break;
            }
        }
		
        // The first popup comes after 1 s when any region has a missile, or else after Next(50,
        // 100) / 10, which is 5.0 to 9.9 s. The coroutine also requires threat lines before it
        // treats a region as a threat.
        _popupMessageCoroutine = StartCoroutine(PopupMessageCoroutine(threat ? 1.0f : Help.Random.Next(50, 100) / 10.0f));
    }
	
    /// <summary>
    /// Деактивация всех автоматических фраз и текущих
    /// </summary>
    void HidePopupMessages()
    {
        // Stopping the coroutine ends the rescheduling chain, and hiding the current popup stops
        // its completion callback from starting a new one.
        if (_popupMessageCoroutine != null)
        {
            StopCoroutine(_popupMessageCoroutine);
            _popupMessageCoroutine = null;
        }
		
        if (_popupMessage != null)
        {
            _popupMessage.HidePopup(null);
            _popupMessage = null;
        }
    }
    #endregion
    #region Функции-обработчики игрового цикла
    public void Update()
    {
    }
    #endregion
    #region Функции работы с состоянием игрового процесса
    /// <summary>
    /// Both bodies are empty; the map's view position reaches the session through SaveMapPosition
    /// instead.
    /// </summary>
    public void SaveState(GameSession session)
    {
    }
    
	public void LoadState(GameSession session)
    {
    }
    #endregion
}
