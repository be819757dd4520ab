/*
 * Runs the main in-game scene: it builds the HUD (top counters, bottom buttons, background and
 * fade), restores the saved session state into the matching screen, and drives the turn simulation
 * over every region and faction. EndTurn changes money, reputation, troubles and missiles in
 * GameSession.Current, then calls CheckTurnConditions, which shows reward, defeat or bankruptcy
 * dialogs one at a time and re-runs itself from each dialog callback. UpdateFactionsEvents is
 * called per region from EndTurn and can call itself again after a region-wide reputation change.
 * Screen effects, music and HUD visibility are toggled by other screens through the static
 * Instance set in Awake.
 */
using Alpha;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;

public class Gameplay : UnityObject, IBackCatcher
{
	/// <summary>
	/// Music category currently playing; None means SetMusic has not chosen a track yet, which
	/// OpenWorldMap uses to start music once.
	/// </summary>
	public enum BGM
	{
		None,
		Std,
		Battle,
		War,
		Event
	}

	private KMesh _back;

	private ShurikenMesh _fade;

	/// <summary>
	/// Top-panel counters; their positions are also exposed below so other code can target money,
	/// coin and turn effects at them.
	/// </summary>
	private Counter _money;

	private Counter _coins;

	private TurnsCounter _turns;

	private KSpriteButton _menuButton;

	/// <summary>
	/// The screen currently in charge (map, army hall, question, etc.); SaveRootState asks it to
	/// save, and the back handler reads its lock flag.
	/// </summary>
	public IGameState RootControl;

	public CardsSplashController CardsSplash;

	public QuestControl QuestControl;

	public KSprite QuestButtonStar;

	public CounterButton Consul;

	public CounterButton AvatarButton;

	public CentralButton CentralButton;

	public KSlicedSprite TopPanel;

	private KSpriteButton _optionalButton;

	public BGM Bgm;

	/// <summary>
	/// Set in Awake, so it is available to other components from their Start onward.
	/// </summary>
	public static Gameplay Instance;
    /// <summary>
    /// Screen created inside LoadSave while it is being restored; Start's catch destroys it if
    /// loading throws, and the finally clears the reference once Start is done.
    /// </summary>
    private KGUI _loading;

	/// <summary>
	/// Turn of the last rewarded video; starting at -2 lets IsAbleToShowVungle pass early, from
	/// turn VUNGLE_TURNS_DELAY - 2 onward.
	/// </summary>
	public int LastVungleTurn = -2;

	public Vector3 CoinsPosition
	{
		get
		{
			return this._coins.transform.position;
		}
	}

	public Vector3 MoneyPositon
	{
		get
		{
			return this._money.transform.position;
		}
	}

	public Vector3 TurnsPositon
	{
		get
		{
			return this._turns.transform.position;
		}
	}

	public void Awake()
	{
		Gameplay.Instance = this;
	}

    /// <summary>
    /// Handler registered through BackButtonHelper in Start; it ignores the press while any dialog
    /// is open or while the root control is locked, otherwise it asks to leave the game like the
    /// menu button does.
    /// </summary>
    public System.Action OnBackButtonPressed
    {
        get
        {
            return () =>
            {
                if (SceneController.Instance.DialogsPool.Count > 0 || (this.RootControl != null && (this.RootControl as KGUI).IsLocked))
                {
                    return;
                }
                this.GoBack();
            };
        }
    }
    /// <summary>
    /// Re-entry guard for CheckTurnConditions: set while one of its blocking dialogs is open and
    /// cleared in that dialog's callback, so only one condition is handled at a time.
    /// </summary>
    private bool _turnConditionsInCheck;

	/// <summary>
	/// Builds every HUD element in code, then restores the saved session through LoadSave. If
	/// restoring throws, it destroys any half-built screen, brings the panels and background back,
	/// and opens the world map instead.
	/// </summary>
	public void Start()
	{
		// The player's session state records whether this game is a scenario or the campaign,
		// based on whether the session has a scenario.
		Alpha.Player.RealPlayer.CurrentState = GameSession.Current.Scenario != null ? Alpha.Player.SessionState.Scenario : Alpha.Player.SessionState.Campaign;
		base.gameObject.transform.position = Help.ScreenCenter;
		this._back = new GameObject("Back").AddComponent<KMesh>();
		this._back.transform.parent = base.transform;
		this._back.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, 10f);
		this._back.Load(Help.TargetScreenSize, Color.white);
		this._fade = new GameObject("Fade").AddComponent<ShurikenMesh>();
		this._fade.transform.parent = this._back.transform;
		this._fade.ScreenWidth = Help.TargetScreenMax.x;
		this._fade.ScreenHeight = Help.TargetScreenMax.y;
		this._fade.Build(this._back.transform.position, Help.TargetScreenMax * 0.7f, Palette.LightGray, 200f);
		// Moved slightly toward the camera so the fade draws over the background mesh it is
		// parented to.
		this._fade.transform.Translate(new Vector3(0f, 0f, -0.01f));
		this.TopPanel = new GameObject("TopPanel").AddComponent<KSlicedSprite>();
		this.TopPanel.transform.parent = base.transform;
		this.TopPanel.transform.position = new Vector3(Help.TargetScreenZero.x, Help.TargetScreenMax.y - GameConst.GUI_TOP - 63f, GameConst.GUI_DEPTH);
		this.TopPanel.Load("Atlases/Gameplay/Gameplay", "TopPanel");
		this.TopPanel.Anchor = tk2dBaseSprite.Anchor.LowerLeft;
		this.TopPanel.Size = GameConst.GUI_TOP_PANEL_SIZE;
		this.TopPanel.SetBorder(0.3f, 0f, 0.3f, 0f);
		this.TopPanel.ActionsLocalMode = true;
		this._money = new GameObject("Money").AddComponent<Counter>();
		this._money.transform.parent = this.TopPanel.transform;
		this._money.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.13f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -11f);
		this._money.Load<MoneyUpdater>(Palette.AlmostBlack, "MoneyIcon");
		this._coins = new GameObject("Coins").AddComponent<Counter>();
		this._coins.transform.parent = this.TopPanel.transform;
		this._coins.transform.position = new Vector3(Help.ScreenCenter.x + 40f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -11f);
		this._coins.Load<CoinsUpdater>(Palette.Gold, "CoinsIcon");
		// The collider covers the coin icon and its number; a tap that ends on it opens the black
		// market on the Tyrants tab.
		BoxCollider2D boxCollider2D = this._coins.gameObject.AddComponent<BoxCollider2D>();
		boxCollider2D.offset = new Vector2(-145f, 5f);
		boxCollider2D.size = new Vector2(400f, 80f);
		this._coins.gameObject.AddComponent<TapGesture>().StateChanged += delegate(object sender, GestureStateChangeEventArgs e)
		{
			if (e.State == Gesture.GestureState.Ended)
			{
				SceneController.Instance.DialogsPool.ShowDialog(BlackMarketDialog.Create(BlackMarketTab.Tyrants));
			}
		};
		this._turns = new GameObject("Turns").AddComponent<TurnsCounter>();
		this._turns.transform.parent = this.TopPanel.transform;
		this._turns.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.865f, Help.TargetScreenMax.y - GameConst.GUI_TOP, -11f);
		this._turns.Load();
		this._menuButton = new GameObject("MenuButton").AddComponent<KSpriteButton>();
		this._menuButton.transform.parent = base.transform;
		this._menuButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		this._menuButton.NormalSpritePath = "QuestButton";
		this._menuButton.NormalColor = Palette.Gray;
		this._menuButton.DisabledColor = Palette.Gray;
		this._menuButton.FontPath = "Fonts/MyriadPro";
		this._menuButton.FontSize = 115;
		this._menuButton.Text = "...";
		this._menuButton.Load();
		// The "..." label is shifted and turned 90 degrees, and the button is mirrored on x below,
		// so the button sits against the left screen edge.
		this._menuButton.Label.transform.Translate(-38f, 0f, -5f);
		this._menuButton.Label.transform.Rotate(0f, 0f, 90f);
		this._menuButton.transform.position = new Vector3(Help.TargetScreenZero.x + this._menuButton.Size.x * 0.5f - 20f, GameConst.GUI_BOTTOM, GameConst.GUI_DEPTH);
		this._menuButton.SetInternalScale(-1f, 1f, 1f);
		this._menuButton.OnPressed += delegate (object sender, EventArgs e)
		{
			this.GoBack();
		};
		this.Consul = new GameObject("ConsulButton").AddComponent<CounterButton>();
		this.Consul.transform.parent = base.transform;
		this.Consul.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.75f, GameConst.GUI_BOTTOM, GameConst.GUI_DEPTH);
		this.Consul.Load<ConsulUpdater>("ConsulButton");
		// During a question the button uses a consul (after confirmation: touch is turned off, one
		// consul is spent and counted, and an achievement advances) or offers to buy a pack when
		// none are left. In any other state it closes the root control and opens the brokers board
		// once the close has finished.
		this.Consul.OnPressed += delegate(object sender, EventArgs e)
		{
			if (GameSession.Current.State == GameSession.States.Question)
			{
				if (Alpha.Player.RealPlayer.Consul > 0)
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.UseConsul(delegate(DialogResult res)
					{
						if (res != DialogResult.Positive)
						{
							return;
						}
						SceneController.Instance.TouchEnabled = false;
                        Consul.State = KButton.States.Disabled;
						Alpha.Player.RealPlayer.Consul--;
						Alpha.Player.RealPlayer.ConsulUsed++;
						AchievementProgress.IncreaseBy("Brain", 1);
					}));
				}
				else
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BuyConsul(delegate(DialogResult res)
					{
						if (res != DialogResult.Positive)
						{
							return;
						}
						Alpha.Player.RealPlayer.Consul += GameConst.CONSULS_IN_PACK;
					}));
				}
				return;
			}
			this.Consul.State = KButton.States.Disabled;
            this.RootControl.Close(() =>
            {
                BrokersBoard brokersBoard = new GameObject("BrokersBoard").AddComponent<BrokersBoard>();
                brokersBoard.transform.parent = base.transform;
                brokersBoard.Load();
            });
        };
		// Created with zero x scale and then shown; it stays disabled until a ConsulStateEvent
		// from LoadSave or its fallback sets its state.
		this.Consul.transform.localScale = new Vector3(0f, 1f, 1f);
		this.Consul.Show();
		this.Consul.State = KButton.States.Disabled;
		// The avatar is loaded before its button exists and is parented to the button afterwards,
		// scaled down and placed just in front of it; closing the avatar dialog refreshes it.
		Avatar avatar = new GameObject("Avatar").AddComponent<Avatar>();
		avatar.Load(-1, -1, -1, -1);
		this.AvatarButton = new GameObject("AvatarButton").AddComponent<CounterButton>();
		this.AvatarButton.transform.parent = base.transform;
		this.AvatarButton.transform.position = new Vector3(Help.TargetScreenZero.x + Help.TargetScreenSize.x * 0.25f, GameConst.GUI_BOTTOM, GameConst.GUI_DEPTH);
		this.AvatarButton.Load("AvatarButton");
		this.AvatarButton.DisableCounter();
		this.AvatarButton.OnPressed += delegate(object sender, EventArgs e)
		{
			SceneController.Instance.DialogsPool.ShowDialog(AvatarDialog.Show(delegate(DialogResult result)
			{
				avatar.UpdateView(-1, -1, -1, -1);
			}));
		};
		this.AvatarButton.Show();
		avatar.transform.parent = this.AvatarButton.transform;
		avatar.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		avatar.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
		this.CentralButton = new GameObject("CentralButton").AddComponent<CentralButton>();
		this.CentralButton.transform.parent = base.transform;
		this.CentralButton.transform.position = new Vector3(Help.ScreenCenter.x, GameConst.GUI_BOTTOM, GameConst.GUI_DEPTH);
		this.CentralButton.Load(global::CentralButton.Types.Army);
		this.CentralButton.transform.localScale = new Vector3(0f, 1f, 1f);
		this.CentralButton.Show();
		QuestManager.Instance.RefreshQuests();
		// Music starts here directly without setting Bgm, so Bgm stays None until UpdateMusic or
		// SetMusic runs.
		FBHelper.LoadLeadersData(null);
		SoundManager.Instance.PlayMusic("Audio/BGM/map_theme");
		BackButtonHelper.Instance.Add(this);
		// A pending home-invasion tutorial forces the army screen, unless the saved session is
		// already on its result screen.
		bool tutorialStart = Alpha.Player.RealPlayer.HomeInvasionTutorialEnabled && GameSession.Current.State != GameSession.States.Result;
		try
		{
			this.LoadSave(tutorialStart);
        }
		catch (System.Exception)
		{
			Debug.LogError("Can't load old game state. Loading map instead...");
            if (_loading != null)
            {
                Destroy(_loading.gameObject);
            }
			// Undoes any HideTopPanel or HideBottomPanel the half-loaded screen may have done
			// before the map is opened.
			if (this._topPanelHided)
			{
				this.ShowTopPanel();
			}
			this.ShowBottomPanel();
			this.ShowBack(null);
			this.OpenWorldMap(false, -1, false, false);
			Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Normal));
		}
        finally
        {
            _loading = null;
        }
	}

	/// <summary>
	/// Rebuilds the screen matching GameSession.Current.State, sets the central button type and
	/// consul state for it, then either restores a pending card-unlock splash or runs the turn
	/// checks. Exceptions are left for Start to handle.
	/// </summary>
	private void LoadSave(bool tutorialStart = false)
	{
		if (tutorialStart)
		{
			GameSession.Current.State = GameSession.States.Army;
		}
		switch (GameSession.Current.State)
		{
		case GameSession.States.Map:
			// skipCards is true because a saved card splash, if any, is restored further down in
			// this method.
			this.OpenWorldMap(false, -1, false, true);
			Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Normal));
			break;
		case GameSession.States.Audience:
		{
			AudienceFactions audienceFactions = new GameObject("FractionsPanel").AddComponent<AudienceFactions>();
			audienceFactions.transform.parent = base.transform;
			audienceFactions.transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.5f);
			audienceFactions.Load();
			this.CentralButton.SetType(global::CentralButton.Types.Map, null);
			Events.Instance.Raise(new ConsulStateEvent(false, KButton.States.Disabled));
			break;
		}
		case GameSession.States.Army:
		{
			ArmyHall loading = new GameObject("Army").AddComponent<ArmyHall>();
			this._loading = loading;
			loading.transform.parent = base.transform;
			loading.transform.position = Help.ScreenCenter;
			if (tutorialStart)
			{
				loading.LoadTutorialBattle();
			}
			else
			{
				loading.LoadState(GameSession.Current);
			}
			this.CentralButton.SetType(global::CentralButton.Types.Map, null);
			break;
		}
		case GameSession.States.Question:
		{
			QuestionControl loadedControll = new GameObject("Question").AddComponent<QuestionControl>();
            this._loading = loadedControll;
            loadedControll.transform.parent = base.transform;
			loadedControll.LoadState(GameSession.Current);
			this.CentralButton.SetType(global::CentralButton.Types.Map, null);
			this.CentralButton.State = KButton.States.Disabled;
			// The consul stays disabled while the tutorial runs or when the question screen
			// reports a plot as loaded.
			Events.Instance.Raise(new ConsulStateEvent(false, (Alpha.Player.RealPlayer.HomeInvasionTutorialEnabled || loadedControll.IsPlotLoaded) ? KButton.States.Disabled : KButton.States.Normal));
			break;
		}
		case GameSession.States.Report:
		{
			ReportControl loadedControll = new GameObject("Report").AddComponent<ReportControl>();
            this._loading = loadedControll;
            loadedControll.transform.parent = base.transform;
			loadedControll.LoadState(GameSession.Current);
			this.CentralButton.SetType(global::CentralButton.Types.EndTurn, null);
			Events.Instance.Raise(new ConsulStateEvent(false, KButton.States.Disabled));
			break;
		}
		case GameSession.States.Result:
		{
			ResultControl resultControl = new GameObject("Result").AddComponent<ResultControl>();
			resultControl.transform.parent = base.transform;
			resultControl.Load();
			this.HideGui();
			break;
		}
		case GameSession.States.BrokersBoard:
		{
			BrokersBoard loading = new GameObject("BrokersBoard").AddComponent<BrokersBoard>();
			this._loading = loading;
			loading.transform.parent = base.transform;
			loading.LoadState(GameSession.Current);
			Events.Instance.Raise(new ConsulStateEvent(true, KButton.States.Disabled));
			break;
		}
		}
		// The "UnlockCards" flag is written by SaveRootState; a true value means a card splash was
		// open when the game was saved.
		if (GameSession.Current.StateValues.ContainsKey("UnlockCards") && (bool)GameSession.Current.StateValues["UnlockCards"].Value)
		{
			this.CardsSplash = CardsSplashController.Create();
			this.CardsSplash.transform.parent = base.transform;
			this.CardsSplash.LoadState(GameSession.Current);
			// _loading is still set at this point because Start clears it only after LoadSave
			// returns; an army hall is told about the new cards when the splash closes.
			ArmyHall hall = this._loading as ArmyHall;
			if (hall != null)
			{
				this.CardsSplash.Show(false, delegate(DialogResult res)
				{
					hall.OnCardsUpdated(res);
					this.CardsSplash = null;
					this.LoadCardsSplash();
				});
			}
			else if (GameSession.Current.State == GameSession.States.Map && GameSession.Current.Scenario != null)
			{
				this.CardsSplash.Show(false, delegate (DialogResult close)
				{
					Help.EndGame(false);
				});
			}
			else
			{
				this.CardsSplash.Show(false, delegate(DialogResult res)
				{
					this.CardsSplash = null;
					this.LoadCardsSplash();
				});
			}
		}
		else if (GameSession.Current.State != GameSession.States.Result)
		{
			this.CheckTurnConditions();
		}
	}

	/// <summary>
	/// Opens one card pack per call, and each splash's close callback calls this again, so packs
	/// are shown one after another until CardPacks reaches zero. A count below zero is reset to 0,
	/// and nothing happens while a splash is already open.
	/// </summary>
	public void LoadCardsSplash()
	{
		if (Alpha.Player.RealPlayer.CardPacks <= 0)
		{
			Alpha.Player.RealPlayer.CardPacks = 0;
			return;
		}
		if (this.CardsSplash != null)
		{
			return;
		}
		Alpha.Player.RealPlayer.CardPacks--;
		this.CardsSplash = CardsSplashController.Create();
		this.CardsSplash.transform.parent = base.transform;
		// The pack is spent before the splash is shown, so closing the game mid-splash keeps it
		// only through the "UnlockCards" state saved by SaveRootState.
		this.CardsSplash.Load(10);
		this.CardsSplash.Show(true, delegate(DialogResult res)
		{
			this.CardsSplash = null;
			this.LoadCardsSplash();
			ArmyHall armyHall = this.RootControl as ArmyHall;
			if (armyHall != null)
			{
				armyHall.OnCardsUpdated(DialogResult.Positive);
			}
		});
	}

	/// <summary>
	/// Creates a fresh world map from the session's world and resets the central button's turn and
	/// audience data. Quests are only checked outside scenarios, music is chosen only if none has
	/// been chosen yet, and waiting card packs are opened unless skipCards is set.
	/// </summary>
	public void OpenWorldMap(bool endTurn = false, int lastAudienceRegion = -1, bool animateIn = true, bool skipCards = false)
	{
		WorldMap worldMap = new GameObject("TheMap").AddComponent<WorldMap>();
		worldMap.transform.parent = base.transform;
		worldMap.Load(GameSession.Current.World, endTurn, lastAudienceRegion, animateIn);
		this.CentralButton.NextTurn = false;
		this.CentralButton.LastAudienceRegion = -1;
		if (GameSession.Current.Scenario == null)
		{
			QuestManager.Instance.CheckQuests();
		}
		if (this.Bgm == BGM.None)
		{
			this.UpdateMusic();
		}
		if (!skipCards)
		{
			this.LoadCardsSplash();
		}
	}

	/// <summary>
	/// Advances one turn: for each owned region it updates mayors, reputation, troubles, buildings
	/// and faction events, then settles income against upkeep; afterwards missiles land or are
	/// launched, the turn checks run, music is refreshed and the game is saved. lastAudienceRegion
	/// names the region held in audience this turn, which is spared reputation resets and decay.
	/// </summary>
	public void EndTurn(int lastAudienceRegion = -1)
	{
		GameSession.Current.Turns++;
		Alpha.Player.RealPlayer.TotalTurns++;
		GameSession.Current.ArmyRest--;
		this._turns.IncreaseEffect();
		// Owned regions are collected once, before any region can be lost this turn; the missile
		// loop below uses the same list to pick targets.
		Region[] ownedRegions = (from r in GameSession.Current.World.Regions
		where r.State == Region.States.Owned
		select r).ToArray<Region>();
		if (ownedRegions.Length == GameSession.Current.World.Regions.Length)
		{
			AchievementProgress.IncreaseBy("Invader", 1);
		}
		int regionsWithMayor = 0;
		for (int i = 0; i < ownedRegions.Length; i++)
		{
			Region region = ownedRegions[i];
			if (region.Id != lastAudienceRegion)
			{
				region.ResetReputationChanges();
			}
			// An owned region other than the audience region whose mayor has run out loses one
			// reputation point on one faction with positive reputation, chosen at random when
			// there are several. Otherwise, which includes the audience region, MayorLeft is
			// counted down by one.
			if (region.Id != lastAudienceRegion && region.MayorLeft <= 0)
			{
				Faction[] factionsWithReputation = (from f in region.Factions
				where f.Reputation > 0
				select f).ToArray<Faction>();
				if (factionsWithReputation.Length > 0)
				{
					if (factionsWithReputation.Length == 1)
					{
						factionsWithReputation[0].Reputation--;
					}
					else
					{
						factionsWithReputation[Help.Random.Next(factionsWithReputation.Length)].Reputation--;
					}
				}
			}
			else
			{
				region.MayorLeft--;
			}
			if (region.ActiveTrouble == null)
			{
				// Troubles can start from turn EVENTS_START_WITH in the campaign and from turn 0
				// in a scenario, only after the region's safe zone has passed, and then with
				// chance EVENTS_CHANCE per region per turn.
				int troublesStartTurn = (GameSession.Current.Scenario == null) ? GameConst.EVENTS_START_WITH : 0;
				if (GameSession.Current.Turns >= troublesStartTurn && region.SafeZoneUntil < GameSession.Current.Turns && Help.Random.NextDouble() < GameConst.EVENTS_CHANCE)
				{
					// Next(2) yields 0 or 1, so only the first two trouble types can be picked.
					region.ActiveTrouble = new RegionTrouble((RegionTrouble.Types)Help.Random.Next(2));
					switch (region.ActiveTrouble.Type)
					{
					case RegionTrouble.Types.Plague:
						region.AddEvent(RegionEvent.Types.Plague, -1);
						break;
					case RegionTrouble.Types.Cataclysm:
						// A cataclysm caps every faction's reputation at REPUTATION_MAX_LEVEL,
						// lowers each built building by one level, and then has the jail recheck
						// its jailed factions.
						for (int j = 0; j < region.Factions.Length; j++)
						{
							if (region.Factions[j].Reputation > GameConst.REPUTATION_MAX_LEVEL)
							{
								region.Factions[j].Reputation = GameConst.REPUTATION_MAX_LEVEL;
							}
						}
						region.AddEvent(RegionEvent.Types.Cataclysm, -1);
						Building[] builded = region.Builded;
						for (int h = 0; h < builded.Length; h++)
						{
							builded[h].Level--;
						}
						region.Jail.CheckJailedFactions(region);
						break;
					}
				}
			}
			// Runs in the same turn a trouble starts, so a new plague already hits factions this
			// turn unless its length has already run out.
			if (region.ActiveTrouble != null)
			{
				RegionTrouble activeTrouble = region.ActiveTrouble;
				switch (activeTrouble.Type)
				{
				case RegionTrouble.Types.Plague:
					if (activeTrouble.StartedTurn + GameConst.PLAGUE_LENGTH <= GameSession.Current.Turns)
					{
						region.ActiveTrouble = null;
					}
					else
					{
						// Each plague turn picks three different factions out of indices 0 to 5
						// and takes one reputation point from each; this assumes the region has at
						// least six factions.
						List<int> factionIds = new List<int>
						{
							0,
							1,
							2,
							3,
							4,
							5
						};
						int[] hitFactions = new int[3];
						for (int k = 0; k < hitFactions.Length; k++)
						{
							int index = Help.Random.Next(0, factionIds.Count);
							hitFactions[k] = factionIds[index];
							factionIds.RemoveAt(index);
						}
						for (int l = 0; l < hitFactions.Length; l++)
						{
							region.Factions[hitFactions[l]].Reputation--;
						}
					}
					break;
				case RegionTrouble.Types.Cataclysm:
					if (activeTrouble.StartedTurn + GameConst.CATACLYSM_LENGTH <= GameSession.Current.Turns)
					{
						region.ActiveTrouble = null;
						AchievementProgress.IncreaseBy("Armageddon", 1);
					}
					break;
				}
			}
			region.Jail.Update(region);
			region.AgitpropTower.Agitate(region);
			this.UpdateFactionsEvents(region);
			// income starts as the oil derrick output, which is also added to the player's oil
			// total before any bonuses.
			int income = region.OilDerrick.Mine();
			Alpha.Player.RealPlayer.MoneyFromOil += income;
			bool allAboveMax = true;
			for (int m = 0; m < 6; m++)
			{
				if (region.Factions[m].ActiveTrouble == null)
				{
					region.Factions[m].PopularPassion++;
				}
				// Each faction above REPUTATION_MAX_LEVEL adds (Reputation - REPUTATION_MAX_LEVEL)
				// × GOLD_CROSS_MONEY_BONUS; for example, two points over the cap add twice the
				// bonus. If every faction is above the cap, the Favorite achievement advances.
				if (region.Factions[m].Reputation > GameConst.REPUTATION_MAX_LEVEL)
				{
					income += (region.Factions[m].Reputation - GameConst.REPUTATION_MAX_LEVEL) * GameConst.GOLD_CROSS_MONEY_BONUS;
					Alpha.Player.RealPlayer.FactionIncome++;
				}
				else
				{
					allAboveMax = false;
				}
				if (region.Factions[m].Reputation == 19)
				{
					AchievementProgress.IncreaseBy("Adored", 1);
				}
			}
			if (allAboveMax)
			{
				AchievementProgress.IncreaseBy("Favorite", 1);
			}
			// A negative AdditionalOutcome counts as extra income (subtracting a negative adds its
			// size), while a positive one is added to upkeep below; either way it is reset to 0
			// for the next turn.
			if (region.AdditionalOutcome < 0)
			{
				income -= region.AdditionalOutcome;
			}
			// The bank only processes a positive gross income, and it does so before upkeep is
			// taken off.
			if (income > 0)
			{
				income = region.Bank.Income(income);
				Alpha.Player.RealPlayer.TotalMoneyIncome += income;
			}
			// Upkeep is the base region cost plus WAR_SPENDINGS for each faction at war and
			// JAIL_SPENDINGS for each jailed faction; the net result, which can be negative, is
			// stored as the region's LastIncome and added to the session money.
			int upkeep = GameConst.REGION_SPENDINGS;
			for (int n = 0; n < 6; n++)
			{
				if (region.Factions[n].ActiveTrouble != null && region.Factions[n].ActiveTrouble.Type == FactionTrouble.Types.War)
				{
					upkeep += GameConst.WAR_SPENDINGS;
				}
				if (region.Factions[n].Jailed > 0)
				{
					upkeep += GameConst.JAIL_SPENDINGS;
				}
			}
			if (region.AdditionalOutcome > 0)
			{
				upkeep += region.AdditionalOutcome;
			}
			region.AdditionalOutcome = 0;
			GameSession.Current.MoneySpend += upkeep;
			income -= upkeep;
			region.LastIncome = income;
			GameSession.Current.Money += income;
			if (region.MayorLeft > 0)
			{
				regionsWithMayor++;
			}
		}
		if (regionsWithMayor >= 5)
		{
			AchievementProgress.IncreaseBy("Leader", 1);
		}
		// Missiles whose hit turn has come are moved to HitMissiles, and the struck region gets
		// WAR_SAFE_ZONE turns of protection.
		for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
		{
			Region region = GameSession.Current.World.Regions[i];
			if (region.Missile != null && region.Missile.HitTurn <= GameSession.Current.Turns)
			{
				GameSession.Current.HitMissiles.Add(region.Missile);
				region.Missile = null;
				region.WarSafeZone = GameConst.WAR_SAFE_ZONE;
			}
		}
		// Only Available regions launch missiles. While a safe zone is running it counts down
		// instead; otherwise a region without a missile may launch at a random owned region from
		// the list taken earlier, or at region id 0 if none was owned.
		for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
		{
			Region region = GameSession.Current.World.Regions[i];
			if (region.State != Region.States.Available)
			{
				continue;
			}
			if (region.WarSafeZone > 0)
			{
				region.WarSafeZone--;
			}
			else if (region.Missile == null && GameSession.Current.Turns >= GameConst.MISSILE_START_WITH && Help.Random.NextDouble() <= GameConst.MISSILE_CHANCE)
			{
				int targetId = 0;
				if (ownedRegions.Length > 0)
				{
					targetId = ownedRegions[Help.Random.Next(ownedRegions.Length)].Id;
				}
				region.Missile = new Missile(region.Id, targetId);
			}
		}
		// Runs the win, loss and bankruptcy checks, which may open dialogs, before the
		// achievements, music update and save.
		this.CheckTurnConditions();
		AchievementProgress.IncreaseBy("Monarch", 1);
		AchievementProgress.IncreaseBy("Patriot", 1);
		this.UpdateMusic();
		AppDelegate.SaveStates();
	}

	/// <summary>
	/// Moves each of the region's six factions through its trouble states. Without a trouble, the
	/// first matching rule starts one: an assassination attempt after repeated jailing, a war at
	/// REPUTATION_MAX_TWICE or more, a plot at REPUTATION_WARNING_LEVEL or less, or a popular
	/// passion. With a trouble, it checks whether the trouble ends, escalates or strikes. After any
	/// region-wide reputation pattern the method calls itself and returns, so the remaining
	/// factions are handled by that new pass from index 0.
	/// </summary>
	public void UpdateFactionsEvents(Region region)
	{
		for (int i = 0; i < 6; i++)
		{
			Faction faction = region.Factions[i];
			if (faction.ActiveTrouble == null)
			{
				// The attempt needs JailedCounter of at least 2 and the faction no longer jailed;
				// passion and the counter are reset so this cannot trigger again right away.
				if (faction.JailedCounter >= 2 && faction.Jailed <= 0)
				{
					faction.PopularPassion = 0;
					faction.JailedCounter = 0;
					faction.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Attempt);
					region.AddEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
				}
				else if (faction.Reputation >= GameConst.REPUTATION_MAX_TWICE)
				{
					faction.StartWar();
					region.AddEvent(RegionEvent.Types.WarStarted, faction.Id);
					region.AddEvent(RegionEvent.Types.War, faction.Id);
				}
				else if (faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL)
				{
					faction.PopularPassion = 0;
					faction.Warnings++;
					faction.ActiveTrouble = new FactionTrouble(FactionTrouble.Types.Plot);
					region.AddEvent(RegionEvent.Types.PlotWarning, faction.Id);
				}
				else
				{
					// Passion grows by one per turn in EndTurn for factions without a trouble. At
					// 20 every other faction loses 5 passion and the event is shown; the next
					// turn, at 21, passion resets to 0, the event is removed and every faction
					// loses one reputation point.
					if (faction.PopularPassion == 20)
					{
						for (int j = 0; j < region.Factions.Length; j++)
						{
							if (region.Factions[j] != faction)
							{
								region.Factions[j].PopularPassion -= 5;
							}
						}
						region.AddEvent(RegionEvent.Types.PopularPassion, faction.Id);
					}
					else if (faction.PopularPassion == 21)
					{
						faction.PopularPassion = 0;
						region.RemoveEvent(RegionEvent.Types.PopularPassion, faction.Id);
						Help.ApplyReputationPattern(region, new[]
                        {
                            -1,-1,-1,-1,-1,-1
                        }, false);
						// The reset to 0 above keeps this faction from reaching the same branch in
						// the new pass.
						this.UpdateFactionsEvents(region);
                        return;
                    }
				}
			}
			else
			{
				FactionTrouble activeTrouble = faction.ActiveTrouble;
				if (activeTrouble.Type != FactionTrouble.Types.War)
				{
					if (activeTrouble.Type != FactionTrouble.Types.Attempt)
					{
						if (activeTrouble.Type == FactionTrouble.Types.Plot)
						{
							if (faction.Reputation > GameConst.REPUTATION_WARNING_LEVEL)
							{
								faction.ActiveTrouble = null;
								region.RemoveEvent(RegionEvent.Types.PlotWarning, faction.Id);
							}
							else if (GameSession.Current.Turns >= faction.ActiveTrouble.StartedTurn + GameConst.PLOT_LENGTH)
							{
								faction.StartWar();
								region.RemoveEvent(RegionEvent.Types.PlotWarning, faction.Id);
								region.AddEvent(RegionEvent.Types.WarStarted, faction.Id);
								region.AddEvent(RegionEvent.Types.War, faction.Id);
							}
						}
					}
					else if (activeTrouble.StartedTurn + GameConst.ATTEMPT_LENGTH <= GameSession.Current.Turns)
					{
						region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
						faction.ActiveTrouble = null;
						AchievementProgress.IncreaseBy("Castro", 1);
					}
					else if (faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL)
					{
						if (region.Id == GameSession.Current.World.Home.Id)
						{
							if (GameSession.Current.SecurityBought)
							{
								GameSession.Current.SecurityBought = false;
								Alpha.Player.RealPlayer.SecurityKilled++;
								region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
								AchievementProgress.IncreaseBy("StoneWall", 1);
							}
							else
							{
								// The AssassinationWarning is kept here; it is removed only when
								// the player accepts the dialog in CheckTurnConditions.
								region.AddEvent(RegionEvent.Types.Assassination, faction.Id);
							}
						}
						else if (region.MayorLeft > 0)
						{
							region.MayorLeft = 0;
							region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
							region.AddEvent(RegionEvent.Types.Assassination, faction.Id);
						}
						else
						{
							Building[] builded = region.Builded;
							if (builded.Length > 0)
							{
								builded[Help.Random.Next(builded.Length)].Level = 0;
							}
							region.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
							region.AddEvent(RegionEvent.Types.Sabotage, faction.Id);
						}
						faction.ActiveTrouble = null;
					}
				}
				else
				{
					region.RemoveEvent(RegionEvent.Types.WarStarted, faction.Id);
					// A war ends in victory when reputation is exactly 10, which clears the
					// trouble, raises every faction by one point and starts a new pass. At exactly
					// 0 the war is lost: at home a WarDefeat event is left for CheckTurnConditions
					// and this pass stops, elsewhere the region is lost right away and a dialog is
					// shown.
					if (faction.Reputation == 10)
					{
						faction.ActiveTrouble = null;
						faction.ReputationChanges = 0;
						region.RemoveEvent(RegionEvent.Types.War, faction.Id);
						region.AddEvent(RegionEvent.Types.WarVictory, faction.Id);
						Help.ApplyReputationPattern(region, new[]
                        {
                            1,1,1,1,1,1
                        }, false);
						this.UpdateFactionsEvents(region);
						return;
					}
					if (faction.Reputation == 0)
					{
						if (region.Id == GameSession.Current.World.Home.Id)
						{
							region.AddEvent(RegionEvent.Types.WarDefeat, faction.Id);
							return;
                        }
						else
						{
							region.Lost();
							SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(faction, region, delegate(DialogResult res)
							{
								Alpha.Player.RealPlayer.RevoltsSucceded++;
							}));
						}
					}
				}
			}
			// Runs for every faction this pass reaches, so the overflow warning is shown only
			// while reputation is above OVERFLOW_WARNING_ZONE and still below
			// REPUTATION_MAX_TWICE.
			if (faction.Reputation < GameConst.REPUTATION_MAX_TWICE && faction.Reputation > GameConst.OVERFLOW_WARNING_ZONE)
			{
				region.AddEvent(RegionEvent.Types.OverflowWarning, faction.Id);
			}
			else
			{
				region.RemoveEvent(RegionEvent.Types.OverflowWarning, faction.Id);
			}
		}
	}

	/// <summary>
	/// Handles end-of-turn conditions in a fixed order: region-invaded reward, world-domination
	/// reward, clearing the region-lost marker, the scenario check, loss of the capital, home
	/// WarDefeat or Assassination events, and money at or below zero. Each condition that opens a
	/// dialog sets the guard and returns; dialogs that let play go on clear the guard and call this
	/// method again, so the next condition is checked only after the player has answered.
	/// </summary>
	private void CheckTurnConditions()
	{
		if (_turnConditionsInCheck)
		{
			return;
		}
		if (GameSession.Current.MapRegionInvaded >= 0)
		{
			_turnConditionsInCheck = true;
			SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateRegionInvadedReward(GameConst.REGION_INVADED_REWARD, new DialogHandler((DialogResult result) =>
			{
				GameSession.Current.MapRegionInvaded = -1;
				GameSession.Current.Money += GameConst.REGION_INVADED_REWARD;
				_turnConditionsInCheck = false;
				CheckTurnConditions();
			})));
			return;
		}
		if (!GameSession.Current.WorldInvaded && GameSession.Current.World.CheckWorldInvaded())
		{
			_turnConditionsInCheck = true;
			// Two dialogs are queued; only the reward's callback records the domination, pays
			// StarCoins and resumes the checks.
			SceneController.Instance.DialogsPool.ShowDialog(WorldDominationDialog.Show(null));
			SceneController.Instance.DialogsPool.ShowDialog(RewardDialog.CreateWorldInvadedReward(GameConst.WORLD_DOMINATION_REWARD, new DialogHandler((DialogResult result) =>
			{
				GameSession.Current.WorldInvaded = true;
				Alpha.Player.RealPlayer.StarCoins += GameConst.WORLD_DOMINATION_REWARD;
				_turnConditionsInCheck = false;
				CheckTurnConditions();
			})));
			return;
		}
		if (GameSession.Current.MapRegionLost >= 0)
		{
			GameSession.Current.MapRegionLost = -1;
		}
		// When the scenario check returns true, the checks after it are skipped and the guard is
		// left unchanged.
		if (Help.CheckScenario())
		{
			return;
		}
		if (GameSession.Current.World.Home.State != Region.States.Owned)
		{
			_turnConditionsInCheck = true;
			SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.LostCapital, delegate(DialogResult end)
			{
				Help.EndGame(true);
			}));
			return;
		}
		for (int i = 0; i < GameSession.Current.World.Home.Events.Count; i++)
		{
			RegionEvent regionEvent = GameSession.Current.World.Home.Events[i];
			Faction faction = null;
			switch (regionEvent.Type)
			{
			case RegionEvent.Types.WarDefeat:
				{
					this._turnConditionsInCheck = true;
					faction = GameSession.Current.World.Home.Factions[regionEvent.Faction];
					Facebook.Unity.FBHelper.LoadLeadersData(null);
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.WarDefeat(faction, GameSession.Current.World.Home, delegate (DialogResult res) {
						Alpha.Player.RealPlayer.RevoltsSucceded++;
						Help.EndGame(true);
					})
                    );
					return;
				}
			case RegionEvent.Types.Assassination:
				{
					this._turnConditionsInCheck = true;
					faction = GameSession.Current.World.Home.Factions[regionEvent.Faction];
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.AssasinationFatal(faction, delegate(DialogResult res)
					{
						// Accepting removes both assassination events from the home region and
						// resumes the checks; declining leads to a revolution ending, and the
						// guard stays set.
						if (res == DialogResult.Positive)
						{
							GameSession.Current.World.Home.RemoveEvent(RegionEvent.Types.Assassination, faction.Id);
							GameSession.Current.World.Home.RemoveEvent(RegionEvent.Types.AssassinationWarning, faction.Id);
                            WorldMap.UpdateGameplayData();
							Alpha.Player.RealPlayer.SecurityHired++;
							this._turnConditionsInCheck = false;
							this.CheckTurnConditions();
						}
						else
						{
							SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.WasKilled, delegate(DialogResult end)
							{
								Help.EndGame(true);
							}));
						}
					}, -1));
					return;
				}
			}
		}
		if (GameSession.Current.Money <= 0)
		{
			this._turnConditionsInCheck = true;
			// Integer division truncates toward zero, so the offer covers whole millions of debt
			// plus one: money -2,500,000 gives 2 + 1 = 3, a grant of 3,000,000 and a balance of
			// 500,000, while money 0 or -999,999 gives 1.
			int multiplier = GameSession.Current.Money / -1000000 + 1;
			SceneController.Instance.DialogsPool.ShowDialog(Dialogs.NoMoney(multiplier, delegate(DialogResult res)
			{
				if (res == DialogResult.Positive)
				{
					GameSession.Current.Money += 1000000 * multiplier;
					this._turnConditionsInCheck = false;
					this.CheckTurnConditions();
				}
				else
				{
					SceneController.Instance.DialogsPool.ShowDialog(Dialogs.Revolution(RevolutionReason.NoMoney, delegate(DialogResult end)
					{
						Help.EndGame(true);
					}));
				}
			}));
		}
	}

	/// <summary>
	/// True once VUNGLE_TURNS_DELAY turns have passed since the last watched video and a rewarded
	/// video is ready.
	/// </summary>
	public bool IsAbleToShowVungle
	{
		get
		{
			return this.LastVungleTurn <= GameSession.Current.Turns - GameConst.VUNGLE_TURNS_DELAY && AdHelper.HasRewardedVideo;
		}
	}

	public VungleButton VungleButton
	{
		get
		{
			return this._optionalButton as VungleButton;
		}
	}

	/// <summary>
	/// Creates the optional video button under the top panel, next to the money counter, only in
	/// the free build, when no-ads has not been bought, when a video is allowed and when no
	/// optional button exists yet. A completed video records the turn, shows and adds VUNGLE_BONUS
	/// money, and fades the button out.
	/// </summary>
	public bool ShowVungleButtonIfAble()
	{
		if (!AppProfile.Instance.IsFree || Alpha.Player.RealPlayer.IsNoAdsPurchased || !this.IsAbleToShowVungle || this._optionalButton != null)
		{
			return false;
		}
		this._optionalButton = new GameObject("Vungle").AddComponent<VungleButton>();
		this._optionalButton.transform.parent = this.TopPanel.transform;
		this._optionalButton.transform.localPosition = this._money.transform.localPosition + new Vector3(75f, -71f, -0.1f);
		this._optionalButton.Load();
		this._optionalButton.OnPressed += delegate(object sender, EventArgs e)
		{
			AdHelper.ShowRewardedVideo(delegate(bool res)
			{
				if (res)
				{
					this.LastVungleTurn = GameSession.Current.Turns;
					Help.ShowMoneyBonus(GameConst.VUNGLE_BONUS, this._money.transform, this._optionalButton.transform.position - new Vector3(0f, 55f, 0f), TextLabel.VerticalAlignment.Top, TextLabel.HorizontalAlignment.Center);
					GameSession.Current.Money += GameConst.VUNGLE_BONUS;
					this.HideVungleButton();
				}
			});
		};
		Animations.FadeIn(this._optionalButton, 1f, 1.2f, null, 0f);
		return true;
	}

	/// <summary>
	/// Fades the button out and then destroys it. The field is not cleared, but Unity's null check
	/// treats a destroyed object as null, so a later ShowVungleButtonIfAble can create a new one.
	/// </summary>
	public void HideVungleButton()
	{
		if (this._optionalButton != null)
		{
			Animations.FadeOut(this._optionalButton, 0f, 1.2f, delegate
			{
				UnityEngine.Object.Destroy(this._optionalButton.gameObject);
			}, 0f);
		}
	}

	/// <summary>
	/// The hidden flag stops repeated hide or show calls from stacking movement actions on the
	/// panel.
	/// </summary>
	public void HideTopPanel()
	{
		if (this._topPanelHided)
		{
			return;
		}
		this.TopPanel.RunAction(new ActionEaseBackIn(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - GameConst.GUI_TOP + 75f, GameConst.GUI_DEPTH, 0.4f), 1.70158f));
		this._topPanelHided = true;
	}

	public void ShowTopPanel()
	{
		if (!this._topPanelHided)
		{
			return;
		}
		this.TopPanel.RunAction(new ActionEaseBounceOut(new ActionPositionTo(-Help.TargetScreenCenter.x, Help.ScreenCenter.y - GameConst.GUI_TOP - 63f, GameConst.GUI_DEPTH, 0.7f)));
		this._topPanelHided = false;
	}

	/// <summary>
	/// Hides the bottom buttons and the quest button; the menu button is disabled at once and fades
	/// out before being deactivated.
	/// </summary>
	public void HideBottomPanel()
	{
		this.AvatarButton.Hide(null);
		this.CentralButton.Hide(null);
		this.Consul.Hide(null);
		QuestControl.Instance.HideButton(true);
		this._menuButton.State = KButton.States.Disabled;
		this._menuButton.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionOpacityTo(0f, 0.5f),
			new ActionCallFunc(delegate(IActionTarget t)
			{
				this._menuButton.gameObject.SetActive(false);
			})
		}));
	}

	/// <summary>
	/// Fields behind the weather effects; each _is flag stops the matching Start method from
	/// running again until its Stop is called.
	/// </summary>
	private bool _topPanelHided;

	private ShurikenMesh _rainFog;

	private Rain _rain;

	private bool _isRaining;

	private ShurikenMesh _plagueFog;

	private Clouds _clouds;

	private bool _isPlague;

	private FallingBombsEffect _bombShadows;

	private bool _isBombing;

	/// <summary>
	/// Reverses HideBottomPanel, turning the menu button back on before fading it in.
	/// </summary>
	public void ShowBottomPanel()
	{
		this.AvatarButton.Show();
		this.CentralButton.Show();
		this.Consul.Show();
		Help.QuestControlButtonVisible(true);
		this._menuButton.gameObject.SetActive(true);
		this._menuButton.State = KButton.States.Normal;
		this._menuButton.RunAction(new ActionOpacityTo(1f, 0.3f));
	}

	/// <summary>
	/// Running actions are stopped first so an earlier show fade cannot fight this one; the
	/// background is deactivated once it has faded.
	/// </summary>
	public void HideBack()
	{
		this._back.StopAllActions();
		this._fade.StopAllActions();
		this._fade.RunAction(new ActionEaseExponentialIn(new ActionOpacityTo(0f, 0.7f)));
		this._back.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialIn(new ActionOpacityTo(0f, 1f)),
			new ActionCallFunc(delegate(IActionTarget fu)
			{
				this._back.gameObject.SetActive(false);
			})
		}));
	}

	/// <summary>
	/// The callback runs only after the fade layer has finished fading in.
	/// </summary>
	public void ShowBack(Action callback = null)
	{
		this._back.StopAllActions();
		this._fade.StopAllActions();
		this._back.gameObject.SetActive(true);
		this._back.RunAction(new ActionEaseExponentialOut(new ActionOpacityTo(1f, 1f)));
		this._fade.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialOut(new ActionOpacityTo(1f, 1.5f)),
			new ActionCallFunc(delegate(IActionTarget arg)
			{
				if (callback != null)
				{
					callback();
				}
			})
		}));
	}

	/// <summary>
	/// Fades the top panel and counters to transparent and hides every button, including the
	/// optional video button; ShowGui reverses it, apart from the video button.
	/// </summary>
	public void HideGui()
	{
		this.TopPanel.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
		this._money.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
		this._turns.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
		this._coins.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
		this._menuButton.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionOpacityTo(0f, 0.5f),
			new ActionCallFunc(delegate(IActionTarget t)
			{
				this._menuButton.gameObject.SetActive(false);
			})
        }));
		this._menuButton.State = KButton.States.Disabled;
		this.AvatarButton.Hide(null);
		this.CentralButton.Hide(null);
		this.Consul.Hide(null);
		QuestControl.Instance.HideButton(true);
		this.HideVungleButton();
	}

	public void ShowGui()
	{
		this.TopPanel.RunAction(new ActionColorTo(Color.white, 0.5f));
		this._money.RunAction(new ActionColorTo(Color.white, 0.5f));
		this._turns.RunAction(new ActionColorTo(Color.white, 0.5f));
		this._coins.RunAction(new ActionColorTo(Color.white, 0.5f));
		this._menuButton.gameObject.SetActive(true);
		this._menuButton.RunAction(new ActionColorTo(Palette.Gray, 0.5f));
		this._menuButton.State = KButton.States.Normal;
		this.AvatarButton.Show();
		this.CentralButton.Show();
		this.Consul.Show();
		Help.QuestControlButtonVisible(true);
	}

	/// <summary>
	/// Shows the menu button at once: stopping its actions cancels a pending fade that would
	/// deactivate it, and alpha is forced to 1.
	/// </summary>
	public void ShowMenuButton()
	{
		this._menuButton.StopAllActions();
		this._menuButton.State = KButton.States.Normal;
		this._menuButton.gameObject.SetActive(true);
		Color color = this._menuButton.Color;
		color.a = 1f;
		this._menuButton.Color = color;
	}

	/// <summary>
	/// The rain object is created once and reused on later calls, while a new mist is made on every
	/// start.
	/// </summary>
	public void StartCataclysmEffect()
	{
		if (this._isRaining)
		{
			return;
		}
		this._isRaining = true;
		if (this._rain == null)
		{
			this._rain = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Particles/Rain")).GetComponent<Rain>();
			this._rain.transform.parent = base.transform;
			this._rain.transform.Translate(0f, 0f, -9f);
		}
		this._rain.StartEffect();
		this._rainFog = Help.GenerateMist(Palette.Fog, null);
	}

	public void StopCataclysmEffect()
	{
		this._isRaining = false;
		if (this._rain != null)
		{
			this._rain.StopEffect();
		}
		if (this._rainFog != null)
		{
			Help.Dispel(this._rainFog);
		}
	}

	public void StartPlagueEffect()
	{
		if (this._isPlague)
		{
			return;
		}
		this._isPlague = true;
		if (this._clouds == null)
		{
			this._clouds = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Particles/Clouds")).GetComponent<Clouds>();
			this._clouds.transform.parent = base.transform;
			this._clouds.transform.Translate(0f, 0f, -9f);
		}
		this._clouds.StartEffect();
		this._plagueFog = Help.GenerateMist(Palette.PlagueFog, null);
	}

	/// <summary>
	/// Unlike rain, the clouds object is destroyed on stop and created again by the next
	/// StartPlagueEffect.
	/// </summary>
	public void StopPlagueEffect()
	{
		this._isPlague = false;
		if (this._plagueFog != null)
		{
			Help.Dispel(this._plagueFog);
		}
		if (this._clouds != null)
		{
			this._clouds.Destroy();
			this._clouds = null;
		}
	}

	public void StartWarEffect()
	{
		if (this._isBombing)
		{
			return;
		}
		this._isBombing = true;
		if (this._bombShadows == null)
		{
			this._bombShadows = new GameObject("FallingBombsEffect").AddComponent<FallingBombsEffect>();
			this._bombShadows.transform.parent = base.transform;
			// Places the emitter above the top screen edge by one bomb height and centres it
			// across the emission width, allowing for the parent's local offset.
			this._bombShadows.transform.localPosition = new Vector3(this._bombShadows.EmissionWidth * 0.5f - this._bombShadows.transform.parent.localPosition.x, Help.TargetScreenMax.y + this._bombShadows.BombSize.y - this._bombShadows.transform.parent.localPosition.y, -9f);
		}
		this._bombShadows.EmissionEnabled = true;
	}

	public void StopWarEffect()
	{
		this._isBombing = false;
		if (this._bombShadows != null)
		{
			this._bombShadows.EmissionEnabled = false;
		}
	}

	/// <summary>
	/// Stops rain, plague and war visuals together; each Stop is safe to call when its effect never
	/// started because it checks its own objects.
	/// </summary>
	public void StopAllEffects()
	{
		this.StopCataclysmEffect();
		this.StopPlagueEffect();
		this.StopWarEffect();
	}

	/// <summary>
	/// Runs the callback after the given number of seconds as a coroutine on this component, so it
	/// stops if this object is disabled or destroyed first.
	/// </summary>
	public void DelayedInvoke(Action callback, float delay)
	{
		base.StartCoroutine(this.DelayedInvokeCoroutine(callback, delay));
	}

	private IEnumerator DelayedInvokeCoroutine(Action callback, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	/// <summary>
	/// Picks music by priority: any War event in any region wins at once; otherwise a Cataclysm or
	/// Plague event selects the event theme, and the standard music plays when there is neither.
	/// </summary>
	public void UpdateMusic()
	{
		bool hasEvent = false;
		for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
		{
			Region region = GameSession.Current.World.Regions[i];
			for (int j = 0; j < region.Events.Count; j++)
			{
				if (region.Events[j].Type == RegionEvent.Types.War)
				{
					this.SetMusic(BGM.War);
					return;
				}
				if (region.Events[j].Type == RegionEvent.Types.Cataclysm || region.Events[j].Type == RegionEvent.Types.Plague)
				{
					hasEvent = true;
				}
			}
		}
		if (hasEvent)
		{
			this.SetMusic(BGM.Event);
		}
		else
		{
			this.SetMusic(BGM.Std);
		}
	}

	/// <summary>
	/// Does nothing if the category is unchanged. The standard category, and any unlisted value,
	/// picks one of two map tracks with equal chance each time it is chosen.
	/// </summary>
	public void SetMusic(BGM value)
	{
		if (this.Bgm == value)
		{
			return;
		}
		string text = string.Empty;
		switch (value)
		{
		case BGM.Std:
		default:
			text = ((Help.Random.NextDouble() <= 0.5) ? "Audio/BGM/map_theme" : "Audio/BGM/ambient_music");
			break;
		case BGM.Battle:
			text = Audio.CombatBgm;
			break;
		case BGM.War:
			text = "Audio/BGM/war_theme";
			break;
		case BGM.Event:
			text = "Audio/BGM/plague_theme";
			break;
		}
		this.Bgm = value;
		SoundManager.Instance.PlayMusic(text);
	}

	/// <summary>
	/// Saves the root screen's state, then writes the "UnlockCards" flag and the open splash's
	/// state that LoadSave reads to restore a pending card splash.
	/// </summary>
	public void SaveRootState()
	{
		if (this.RootControl != null)
		{
			this.RootControl.SaveState(GameSession.Current);
		}
		GameSession.Current.AddValue("UnlockCards", this.CardsSplash != null);
		if (this.CardsSplash != null)
		{
			this.CardsSplash.SaveState(GameSession.Current);
		}
	}

	/// <summary>
	/// Asks for confirmation; only a positive answer removes the tutorial hand, saves the current
	/// screen state and switches to the main menu scene.
	/// </summary>
	public void GoBack()
	{
		SceneController.Instance.DialogsPool.ShowDialog(Dialogs.ExitGame(delegate(DialogResult result)
		{
			if (result != DialogResult.Positive)
			{
				return;
			}
			TutorialHand.DestroyHand();
			this.SaveRootState();
			SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0f));
		}));
	}
}
