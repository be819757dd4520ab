/*
 * Runs the army screen of a card game in three modes: managing and upgrading cards, building an
 * attack hand by spending per-faction reputation from the card picker, and the turn-based card
 * battle itself. LoadManage, LoadBattle, LoadTutorialBattle or LoadState first build the objects
 * their mode needs, then call Load, which registers the card-zone listener and animates in
 * whatever exists. During battle, the player acts through the drag and drop handlers, while Update
 * starts an AI coroutine for the enemy turn or for autobattle. Both sides play cards and hit
 * through animation callbacks that clear the shared _busy flag, and EndTurn flips battleState,
 * whose setter redraws the turn UI. Reading IsBattleEnded can call Win or Loose, which show the
 * result and leave for the map; SaveState and LoadState rebuild whichever phase was active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Alpha;
using CCG;
using Hive;

/// <summary>
/// Serves as the saved game state through SaveState and LoadState, and as a back-button receiver
/// that Load registers with BackButtonHelper and OnDestroy frees.
/// </summary>
public class ArmyHall : KGUI, IGameState, IBackCatcher
{
	/// <summary>
	/// Z distance that lifts a dragged card toward the camera so it draws above hand and party.
	/// Played cards travel to a slot at -(DRAG_Z_OFFSET + 0.1) and are pushed back by the same
	/// offset once they land.
	/// </summary>
	private const int DRAG_Z_OFFSET = 15;
	/// <summary>
	/// Scale a card grows to while the player drags it or the AI moves it; it bounces back to 1
	/// once it lands in a slot.
	/// </summary>
	private const float CARD_DRAG_SCALE = 1.2f;
	/// <summary>
	/// The attack button is created this far right of the central button. In a forced invasion it
	/// is moved back left by the same amount, so it ends up where the central button was.
	/// </summary>
	private const float CENTRAL_BUTTON_OFFSET = 100f;
	/// <summary>
	/// Vertical shift applied to the player's hand view each time it switches to battle layout, in
	/// the tutorial battle, in StartBattle and in LoadState.
	/// </summary>
	private const float BATTLE_HAND_OFFSET = -170f;

	public enum State
	{
		Manage,
		Prepare,
		Battle
	}
	
	/// <summary>
	/// Which side acts. It is assigned only through the battleState property, so the turn button,
	/// power bar, hero highlight, _busy and IsIdle follow every change.
	/// </summary>
	private enum BattleState
	{
		PlayerTurn,
		EnemyTurn
	}
	
	private delegate Node.Action ExecuteDelegate(Army player, Army hero);
	
	// UI
	private Region _region;
	/// <summary>
	/// Region whose TotalPower sizes the enemy hero and whose level range sets enemy card levels.
	/// It equals _region unless LoadBattle is given a separate one.
	/// </summary>
	private Region _enemyRegion;
	
	/// <summary>
	/// Picker that holds per-faction reputation, which picking a card spends. It is not created for
	/// the tutorial battle, and StartBattle destroys its object when the battle begins.
	/// </summary>
	private CardPicker _cards;
	private ArmyRest _rest;
	private KSpriteButton _startBattle;
	private MapAsBackground _battleBack;
	private BattleSplashController _splash;
	private TurnButton _turnButton;
	private PowerBar _powerBar;
	
	private KSprite _endBattleArt;
	private KText _resultTitle;
	private KText _resultDescription;
	
	private ExitBattleControl _exitControl;
	
	/// <summary>
	/// Card view being dragged. In the prepare phase a picked card is a cloned proxy; in battle it
	/// is the hand card itself. It is null between drags, and every drop or failed drag sets it
	/// back to null.
	/// </summary>
	private CardView _activeCard;
	
	// Logic
	private bool _isManage;
	/// <summary>
	/// When set, the enemy takes the first turn, the back button does nothing, and a win over a
	/// region the player already owns applies a reputation pattern instead of invading it.
	/// </summary>
	private bool _forcedInvasion;
	
	/// <summary>
	/// Both armies start with 3 power. EndTurn raises the maximum of the side about to act by one
	/// and refills its power.
	/// </summary>
	private Army _player = new Army
	{
		IsPlayer = true,
		MaxPower = 3,
		Power = 3
	};
	
	private Army _enemy = new Army
	{
		IsPlayer = false,
		MaxPower = 3,
		Power = 3
	};
	
	/// <summary>
	/// Set with a 10% chance when a battle starts. It is saved so that LoadState can restart the
	/// cataclysm effect.
	/// </summary>
	private bool _isRaining;
	/// <summary>
	/// True while an attack, card play or AI action is animating. It blocks taps and keeps Update
	/// from starting a second AI coroutine. Completion callbacks, ShowHint and every battleState
	/// assignment clear it.
	/// </summary>
	private bool _busy;
	
	private bool _isBattle;
	/// <summary>
	/// Seconds left before an idle move hint appears. IsIdle resets it to 10 whenever idleness
	/// changes, and ShowMoveVariant sets it to 5 or 10 after each hint so the hint repeats.
	/// </summary>
	private float _idleTimer;
	
	private BattleState _battleState ;
	/// <summary>
	/// The setter clears _busy and recomputes idleness before anything else. With no turn button
	/// yet (manage or prepare mode) it stops there, so it is safe to assign outside battle.
	/// </summary>
	private BattleState battleState
	{
		get { return _battleState; }
		set
		{
			_battleState = value;
			
			_busy = false;
			IsIdle = _battleState == BattleState.PlayerTurn;
			
			if (_turnButton != null)
			{
				if (_battleState == BattleState.PlayerTurn)
				{
					// Reading IsBattleEnded may itself call Win or Loose. Returning here leaves
					// the turn button and hero highlight unchanged once the battle is over.
					if (IsBattleEnded)
						return;
					_turnButton.Switch(true);
					_powerBar.IsPlayer(true, _player.Power);
					_player.Hero.Active = true;
					_enemy.Hero.Active = false;
					_player.Hand.SetAbleToPlay(true);
					
					// Worked case: the player starts at 3, and each enemy EndTurn raises the
					// player's maximum by one, so in a battle where the player moves first the
					// maximum reaches 6 at the start of the player's fourth turn, and the
					// autobattle hint is shown then.
					if (Player.RealPlayer.AutobattleTutorialEnabled &&
						!Player.RealPlayer.HomeInvasionTutorialEnabled)
					{
						if (_player.MaxPower >= 6)
						{
							Player.RealPlayer.AutobattleTutorialEnabled = false;
							// Replaces the first-open tutor handler with DestroyTutorialHand, so
							// the next press of the open button removes the hand that step 44
							// shows.
							_exitControl.OpenButton.OnPressed -= AutobattleTutor;
							_exitControl.OpenButton.OnPressed += DestroyTutorialHand;
							TutorialControl.Instance.AddStep(44, _exitControl.OpenButton.transform.position, true);
						}
					}
				}
				else
				{
					if (IsBattleEnded)
						return;
					// Update passes this delay to the enemy AI coroutine and then resets it to 0,
					// so only the first AI run after the switch waits a second.
					_enemyTurnDelay = 1f;
					_player.Party.Disable();
					_turnButton.Switch(false);
					_powerBar.IsPlayer(false, _enemy.Power);
					_player.Hero.Active = false;
					_enemy.Hero.Active = true;
					_player.Hand.SetAbleToPlay(false);
				}
			}
		}
	}
	
	/// <summary>
	/// One-shot handler: it removes the tutorial hand and then unsubscribes itself from whichever
	/// KButton raised the event.
	/// </summary>
	private void DestroyTutorialHand(object sender, EventArgs e)
	{
		TutorialHand.DestroyHand();
		(sender as KButton).OnPressed -= DestroyTutorialHand;
	}
	
	private bool _idle;
	/// <summary>
	/// Idle means the player may act: a battle is running, it is not over, autobattle is off and it
	/// is the player's turn. The private setter restarts the 10-second countdown only when the
	/// value actually changes, so setting the same value again keeps the countdown running.
	/// </summary>
	public bool IsIdle 
	{ 
		get
		{
			return _idle && _isBattle && !_battleEnded && !_autoBattle && battleState == BattleState.PlayerTurn;			
		}
		private set
		{
			if(_idle == value)
				return;
			_idle = value;
			_idleTimer = 10f;
		}
	}
	
	private int _cardsTook;
	/// <summary>
	/// Number of cards taken into the hand during preparation. The attack button is disabled at 0
	/// and enabled otherwise. Before LoadAttackButton runs, the count is stored without touching
	/// any button.
	/// </summary>
	public int CardsTook 
	{
		get { return _cardsTook; } 
		set
		{ 
			_cardsTook = value;
			if(_startBattle == null)
				return;
			
			if(_cardsTook == 0)
				_startBattle.State = KButton.States.Disabled;
			else if(_startBattle.State != KButton.States.Normal)
				_startBattle.State = KButton.States.Normal;
		}
	}
	
	/// <summary>
	/// Common finish for every entry point. It must run after the mode-specific objects exist,
	/// because AnimateIn animates only the non-null ones. The CardZoneChangedEvent listener added
	/// here is removed in OnDestroy.
	/// </summary>
	public override void Load()
	{
		GameSession.Current.State = GameSession.States.Army;
		
		BackButtonHelper.Instance.Add(this);
		
		Gameplay.Instance.RootControl = this;
		
		base.Load();
		
		Gameplay.Instance.Consul.Hide();
		Gameplay.Instance.AvatarButton.Hide();
		
		Events.Instance.AddListener<CardZoneChangedEvent>(OnCardZoneChanged);
		
		AnimateIn();
	}
	
	/// <summary>
	/// Manage mode has a picker and a rest panel but no hand. Tapping a card opens the upgrade or
	/// unlock dialog, and dragging is not wired.
	/// </summary>
	public void LoadManage()
	{
		_isManage = true;
		
		LoadCardsPicker();
		LoadArmyRest();
		
		_cards.SetCardsTap(OnCardUpgradeTap, false);
		Load();
	}
	
	/// <summary>
	/// Builds a fixed tutorial battle in which the home region is both target and enemy. The enemy
	/// hand is not generated; the cards listed below are used instead.
	/// </summary>
	public void LoadTutorialBattle()
	{
		_region = _enemyRegion = GameSession.Current.World.Home;
		_forcedInvasion = true;
		
		_isBattle = true;
		
		Gameplay.Instance.CentralButton.Hide();
		
		LoadBattleGUI(false);
		
		LoadHeroes();
		
		LoadEnemyHand(false);
		LoadEnemyParty();
		
		LoadPlayerHand();
		LoadPlayerParty();
		
		_player.HandView.SetMode(true);
		_player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);

		// The card types are cast to int to index CardsLibrary.Cards, so the library's order must
		// match the Card.Type enum.
		Card.Type[] pcards = new Card.Type[3]
		{
			Card.Type.Airplane,
			Card.Type.Machinegunman,
			Card.Type.Dog
		};
		
		Card.Type[] ecards = new Card.Type[3]
		{
			Card.Type.Fox,
			Card.Type.Hater,
			Card.Type.Nurse
		};
		

		for (int i = 0; i < pcards.Length; ++i)
		{
			// Player cards get their views at once with the battle handlers (tap, drag,
			// play-drop), because no CardZoneChangedEvent has set them.
			Card c = new Card(CardsLibrary.Cards[(int)pcards[i]]);
			c.Army = _player;
			c.OnPlay = Card.OnCardPlay;
			_player.Hand.Add(c);
			
			CardView cv = c.ForceView();
			cv.OnTap = OnCardViewTap;
			cv.OnDrag = OnCardDrag;
			cv.OnDrop = OnCardPlayDrop;
		}
		
		for (int i = 0; i < ecards.Length; i++)
		{
			Card c = new Card(CardsLibrary.Cards[(int)ecards[i]]);
			// Enemy tutorial cards are fixed at level 1 and hidden until played.
			c.Level = 1;
			c.Army = _enemy;
			c.OnPlay = Card.OnCardPlay;
			_enemy.Hand.Add(c);
			
			CardView cv = c.ForceView();
			cv.Hide();
		}
		
		_enemy.PartyView.SetCardsTapHandler(OnCardViewTap);
		
		_player.Hand.SetAbleToPlay(true);
		_enemy.Hand.SetAbleToPlay(false);
		
		// Both heroes are set to 30 HP, overriding the values LoadHeroes derived from reputation
		// and power.
		_player.Hero.HP = 30;
		_enemy.Hero.HP = 30;
		
		// The turn button already exists here, so the setter shows the player-turn UI immediately.
		battleState = BattleState.PlayerTurn;
		
		Load();
		Gameplay.Instance.ShowMenuButton();
	}
	
	/// <summary>
	/// Entry to the preparation phase before an attack. enemyRegion defaults to target. One of
	/// three branches below decides when the hand and attack button appear.
	/// </summary>
	public void LoadBattle(Region target, bool forcedInvasion = false, Region enemyRegion = null)
	{
		_isManage = false;
		_forcedInvasion = forcedInvasion;
		
		_region = target;
		_enemyRegion = enemyRegion == null ? target : enemyRegion;
		
		LoadCardsPicker();
		
		// Forced invasion: the hand is built at once and the central button is hidden. The attack
		// button, created 100 to its right, is shifted left into the central button's place.
		if(_forcedInvasion)
		{
			LoadDeckModeStuff();
			Gameplay.Instance.CentralButton.Hide();
			_startBattle.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f);
		}
		else if(GameSession.Current.ArmyRest <= 0)
		{
			LoadDeckModeStuff();
			Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map, delegate() 
			{
				Gameplay.Instance.CentralButton.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f);
			});		
		}
		else
		{
			// Rest time remains, so the rest panel is shown first. Only when it closes are the
			// hand and attack button built and flipped in, and the central button moved aside.
			LoadArmyRest();
			_rest.OnClose = delegate() 
			{
				LoadDeckModeStuff();
				if(_player.HandView != null)
					_player.HandView.AnimateIn();
					
				Animations.VerticalFlipIn(_startBattle, 0.4f);
				Animations.VerticalFlip(Gameplay.Instance.CentralButton, 0f, 
					() => { Gameplay.Instance.CentralButton.transform.Translate(-CENTRAL_BUTTON_OFFSET, 0f, 0f); });
			};
			Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Map);
		}
		
		_cards.SetCardsTap(OnCardUpgradeTap, false);
		
		Load();
	}
	
	/// <summary>
	/// Puts the player hand into deck-building mode (SetMode(false)), creates the attack button,
	/// and wires the picker's drag, drop and drag-failed handlers.
	/// </summary>
	private void LoadDeckModeStuff()
	{
		LoadPlayerHand();
		if(_player.HandView != null)
			_player.HandView.SetMode(false);
		LoadAttackButton();
		_cards.SetCardsDrag(OnCardPickDrag, false);
		_cards.SetCardsDrop(OnCardPickDrop, false);
		_cards.SetCardsDragFailed(OnCardDragFailed, false);
	}
	
	/// <summary>
	/// Hides the top and bottom panels and the back, then places a map background snapped to
	/// _region's view, with map movement disabled. With onlyBack, as used when restoring a finished
	/// battle, it stops before the power bar.
	/// </summary>
	public void LoadBattleGUI(bool onlyBack = false)
	{
		Gameplay.Instance.HideTopPanel();
		Gameplay.Instance.HideBottomPanel();
		Gameplay.Instance.HideBack();

		{
			_battleBack = new GameObject("Back").AddComponent<MapAsBackground>();
			_battleBack.transform.parent = Gameplay.Instance.transform;
			_battleBack.transform.localPosition = Vector3.zero;
			
			_battleBack.Map.transform.Translate(-Help.ScreenCenter);
			_battleBack.Map.SnapToRegion(_battleBack.Map.Regions[_region.ViewId]);
			
			_battleBack.MoveAround = false;
		}
		
		if(onlyBack)
			return;
		{
			_powerBar = new GameObject("PowerBar").AddComponent<PowerBar>();
			_powerBar.transform.parent = transform;
			// The power bar sits 35 units below the top edge of the target screen and is centred
			// horizontally.
			_powerBar.transform.position = new Vector3(Help.ScreenCenter.x, Help.TargetScreenSize.y - 35f, -25f);
			_powerBar.Value = _player.Power;
			_powerBar.Load();
		}
	}
	
	/// <summary>
	/// Creates both heroes and the turn button. It must run before LoadEnemyHand generates cards,
	/// which reads the enemy hero's HP, and before battleState is set, since the setter uses both
	/// heroes. The player hero is sized by home reputation, the enemy by _enemyRegion power.
	/// </summary>
	public void LoadHeroes()
	{
		_player.Hero = new ArmyHero(true, GameSession.Current.World.Home.TotalReputation);
		_player.Hero.Army = _player;
		_player.HeroView = _player.Hero.CreateView();
		_player.HeroView.transform.parent = transform;
		_player.HeroView.transform.localPosition = new Vector3(-160f, 110f, -1f);
		
		_enemy.Hero = new ArmyHero(false, _enemyRegion.TotalPower);
		_enemy.Hero.Army = _enemy;
		_enemy.HeroView = _enemy.Hero.CreateView(_enemyRegion);
		_enemy.HeroView.transform.parent = transform;
		_enemy.HeroView.transform.localPosition = new Vector3(160f, 110f, -1f);
		
		_turnButton = new GameObject("TurnButton").AddComponent<TurnButton>();
		_turnButton.transform.parent = transform;
		_turnButton.transform.localPosition = new Vector3(0f, 110f, -1f);
		_turnButton.Load();
		// The turn button ends the turn only during the player's turn, so presses during the enemy
		// turn or its animation are ignored.
		_turnButton.OnPressed += (sender, e) => 
		{
			if(battleState != BattleState.PlayerTurn)
				return;
			
			EndTurn(_player, _enemy);
		};
	}
	
	/// <summary>
	/// Closes activePlayer's turn. It unfreezes that side's party and untaps the other, gives the
	/// other side one more maximum power (for example 4 becomes 5) and refills it, and runs
	/// end-of-turn effects for every unit that has one, targeting the other side. Assigning
	/// battleState then hands control over.
	/// </summary>
	private void EndTurn(Army activePlayer, Army enemy)
	{
		activePlayer.Party.Unfreeze();
		enemy.Party.Untap();
		
		enemy.MaxPower++;
		enemy.Power = enemy.MaxPower;
		
		activePlayer.Party.ApplyToAllUnits(
			(Card c) => { c.OnEndOfTurn(c, enemy, null, null); }, c => c.OnEndOfTurn != null
		);
		
		if(activePlayer.IsPlayer)
			battleState = BattleState.EnemyTurn;
		else
			battleState = BattleState.PlayerTurn;
		
		if (battleState == BattleState.PlayerTurn)
		{
			// At home-invasion tutorial step 1, the hint points at the player's first occupied
			// party slot. It is placed 70 units below the card.
			if (Player.RealPlayer.HomeInvasionTutorialStep == 1)
			{
				int cardPos = -1;
				CardView cardView = null;
				for (int i = 0; i < _player.PartyView.Cards.Count; i++)
				{
					if (_player.PartyView.Cards[i] != null)
					{
						cardView = _player.PartyView.Cards[i];
						cardPos = i;
						break;
					}
				}
				
				if (cardView != null)
				{
					// The bool says whether the card lies in the right half. With 4 slots and the
					// first card at index 2: 2 >= 4/2, so it is true; at index 1 it is false.
					TutorialControl.Instance.AddStep(30, cardPos >= (_player.PartyView.Cards.Count / 2), cardView.transform.position.Translate(0, -70), false, null, TutorialHand.DestroyHand);
				}
			}
		}
	}
	
	/// <summary>
	/// Picker placed at y 200 over this object; Load fills it before any handler is set.
	/// </summary>
	private void LoadCardsPicker()
	{
		_cards = new GameObject("CardsPicker").AddComponent<CardPicker>();
		_cards.transform.parent = transform;
		_cards.transform.localPosition = new Vector3(0f, 200f, 0f);
		_cards.Load();
	}
	
	/// <summary>
	/// Rest panel shown before an attack while rest time remains; its OnClose triggers deck
	/// building.
	/// </summary>
	private void LoadArmyRest()
	{
		_rest = new GameObject("Rest").AddComponent<ArmyRest>();
		_rest.transform.parent = transform;
		_rest.transform.localPosition = new Vector3(0f, -135f, 0f);
		_rest.Load();
	}
	
	/// <summary>
	/// Creates a fresh hand collection and view, replacing any earlier ones. The view's auto-build
	/// request starts AutoBuildCoroutine with no callback.
	/// </summary>
	private void LoadPlayerHand()
	{
		_player.Hand = new CardsCollection(_player, CardsCollection.Type.Hand);
		
		_player.HandView = new GameObject("PlayerHand").AddComponent<ArmyHandView>();
		_player.HandView.transform.parent = transform;
		_player.HandView.transform.localPosition = new Vector3(0f, -200f, -5f);
		_player.HandView.Load(_player.Hand);
		
		_player.HandView.OnAutoBuild += delegate() { StartCoroutine(AutoBuildCoroutine()); };
	}
	
	/// <summary>
	/// Fills the hand automatically from the six home factions, skipping any faction with jailed
	/// members or an active war. It draws affordable cards until that faction's reputation is
	/// spent. Touch and IsLocked stay off until the end, and then the optional callback runs.
	/// </summary>
	private IEnumerator AutoBuildCoroutine(Action callback = null)
	{
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
		
		for (int f = 0; f < 6; ++f)
		{
			Faction faction = GameSession.Current.World.Home.Factions[f];
			if (faction.Jailed > 0 || (faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War))
				continue;

			// Only unlocked cards with a positive cost that the faction's remaining reputation
			// covers are eligible.
			List<CardData> availableCards = faction.Cards.Where(c => c.Cost <= _cards.Reputation[f] && c.Cost > 0 && c.Locked == false).ToList();
			while(availableCards.Count > 0)
			{
				int initCount = availableCards.Count;
				// Weighting: each card is appended once more for every level above 1. For A at
				// level 1 and B at level 3 the list becomes A, B, B, B, so B is drawn three times
				// in four.
				for (int i = 0; i < initCount; ++i)
				{
					for (int j = availableCards[i].Level; j > 1; --j)
					{
						availableCards.Add(availableCards[i]);
					}
				}
				Card card = new Card(availableCards[Help.Random.Next(availableCards.Count)]);
				
				card.Army = _player;
				card.OnPlay = Card.OnCardPlay;
				_player.Hand.Add(card);
				
				CardView cv = card.View as CardView;
				cv.OnDrag = OnCardDrag;
				cv.OnDrop = OnCardHandDrop;
				
				// Spending the cost refreshes picker availability and the displayed reputation.
				// Because every eligible card costs at least 1, reputation falls each pass and the
				// while loop ends.
				_cards.Reputation[f] -= card.Data.Cost;
				_cards.RecalculateCardsAvailability(f);
				_cards.UpdateReputation(_cards.Factions.SelectedId);
				CardsTook++;
				
				SoundManager.Instance.PlaySfx("Audio/SFX/window_app");
				yield return new WaitForSeconds(0.1f);
				// Rebuilding the list from faction.Cards drops the weighting copies and the cards
				// that are no longer affordable, before the next draw.
				availableCards = faction.Cards.Where(c => c.Cost <= _cards.Reputation[f] && c.Cost > 0 && c.Locked == false).ToList();
			}
		}
		
		SceneController.Instance.TouchEnabled = true;
		IsLocked = false;
		
		if (callback != null)
			callback();
	}
	
	/// <summary>
	/// Without generation, the hand stays empty so that fixed or restored cards can fill it. With
	/// generation, the enemy hero's HP is the budget: random non-token, non-promo cards are drawn
	/// while one fits. For example, 10 HP, then a cost-4 card leaves 6, and drawing stops when
	/// nothing costs 6 or less.
	/// </summary>
	private void LoadEnemyHand(bool generateCards = true)
	{
		_enemy.Hand = new CardsCollection(_enemy, CardsCollection.Type.Hand);
		if(generateCards)
		{
			int rep = _enemy.Hero.HP;
			CardData[] availableCards;
			while((availableCards = CardsLibrary.Cards.Where(c => c.Cost <= rep && 
				!c.IsToken && !c.IsPromo).ToArray()).Length > 0)
			{
				Card card = new Card(availableCards[Help.Random.Next(availableCards.Length)]);
				// Random.Next excludes its upper bound, so adding 1 makes the level range
				// MinLevel..MaxLevel inclusive.
				card.Level = Help.Random.Next( _enemyRegion.MinLevel, _enemyRegion.MaxLevel+1);
				card.Army = _enemy;
				card.OnPlay = Card.OnCardPlay;
				rep -= card.Data.Cost;
				_enemy.Hand.Add(card);
			}
		}
		
		_enemy.HandView = new GameObject("EnemyHand").AddComponent<ArmyHandView>();
		_enemy.HandView.transform.parent = transform;
		// The enemy hand is rotated 180 degrees and placed at the top, so its cards face the
		// player upside down.
		_enemy.HandView.transform.Rotate(0f, 0f, 180f);
		_enemy.HandView.transform.localPosition = new Vector3(0f, 550f, -10f);
		_enemy.HandView.Load(_enemy.Hand);
		
		_enemy.HandView.Sort();
	}
	
	private void LoadPlayerParty()
	{
		// Party collection whose view slots are indexed 0 to 3 by the drop and hit handlers.
		_player.Party = new CardsCollection(_player, CardsCollection.Type.Party);
		
		_player.PartyView = new GameObject("PlayerParty").AddComponent<ArmyPartyView>();
		_player.PartyView.transform.parent = transform;
		_player.PartyView.transform.localPosition = new Vector3(0f, -130f, -4f);
		_player.PartyView.Load(_player.Party);
	}
	
	private void LoadEnemyParty()
	{
		_enemy.Party = new CardsCollection(_enemy, CardsCollection.Type.Party);
		
		_enemy.PartyView = new GameObject("EnemyParty").AddComponent<ArmyPartyView>();
		_enemy.PartyView.transform.parent = transform;
		_enemy.PartyView.transform.localPosition = new Vector3(0f, 330f, -3f);
		_enemy.PartyView.Load(_enemy.Party);
	}
	
	/// <summary>
	/// Attack button placed CENTRAL_BUTTON_OFFSET right of the central button. It starts disabled
	/// and is enabled by CardsTook once a card is taken.
	/// </summary>
	private void LoadAttackButton()
	{
		_startBattle = new GameObject("Attack").AddComponent<KSpriteButton>();
		_startBattle.transform.parent = transform;
		_startBattle.transform.position = Gameplay.Instance.CentralButton.transform.position + new Vector3(CENTRAL_BUTTON_OFFSET, 0f, 0f);
		_startBattle.CollectionPath = "Atlases/Gameplay/Gameplay";
		_startBattle.NormalSpritePath = "AttackButton";
		_startBattle.Load();
		_startBattle.State = KButton.States.Disabled;
		_startBattle.ClickSfx = SoundManager.Instance.GetClip("Audio/SFX/button_battle");
		_startBattle.OnPressed += (sender, e) => 
		{
			// At war tutorial step 4, pressing it moves the tutorial to step 5 and shows step 29
			// before the battle starts; otherwise the battle starts at once.
			if(Player.RealPlayer.WarTutorialStep == 4)
			{
				Player.RealPlayer.WarTutorialStep++;
				TutorialControl.Instance.AddStep(29, StartBattle);
			}
			else
				StartBattle();
		};
	}
	
	/// <summary>
	/// First spends leftover reputation through AutoBuildCoroutine, then runs the battle intro as a
	/// chain of callbacks: picker out, battle GUI, hand out and back in battle layout, title and
	/// splash, then heroes, enemy hand and parties. Touch stays disabled until the enemy party has
	/// animated in.
	/// </summary>
	private void StartBattle()
	{
		StartCoroutine(AutoBuildCoroutine(() => 
		{
			SceneController.Instance.TouchEnabled = false;
			IsLocked = true;
			
			// The battle count and army size are recorded before any animation, from the hand as
			// it is after auto-build.
			GameSession.Current.BattlesCount++;
			GameSession.Current.LastArmySize = _player.Hand.Count;
			_startBattle.State = KButton.States.Disabled;
			_cards.AnimateOut(() => 
			{
				Gameplay.Instance.SetMusic(Gameplay.BGM.Battle);
				
				LoadBattleGUI();
				// A zero Y scale hides the power bar until it is flipped in later.
				_powerBar.transform.localScale = new Vector3(1f, 0f, 1f);
				
				// Hand cards switch from the prepare-phase drop handler to play-drop and tap for
				// battle.
				_player.HandView.SetCardsDropHandler(OnCardPlayDrop);
				_player.HandView.SetCardsTapHandler(OnCardViewTap);
				_player.HandView.AnimateOut(0.0f, delegate() 
				{
					UnityEngine.Object.Destroy(_cards.gameObject);
					_player.HandView.SetMode(true);
					_player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);
					
					KText title = new GameObject("Title").AddComponent<KText>();
					title.transform.parent = transform;
					title.transform.localPosition = new Vector3(0f, 350f, 0f);
					title.FontSize = 36;
					title.FontPath = "Fonts/Rodchenko";
					title.Color = Palette.WhiteTransparent;
					title.Text = string.Format("{0} {1}", LangLibrary.GetText("Battle.For"), _region.NameForBattle);
					
					title.Load();
					
					Animations.ApplyColor(title, Color.white);
					
					_splash = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/BattleSplash")).GetComponent<BattleSplashController>();
					_splash.transform.parent = transform;
					_splash.transform.localPosition = new Vector3(0f, -240f, -5f);
					
					_splash.AnimateIn(delegate()
					{
						Animations.ApplyColor(title, Palette.WhiteTransparent, 1.5f);
						
						_splash.AnimateOut(1f, delegate()
						{
							UnityEngine.Object.Destroy(title.gameObject);
							
							// Heroes are created before the enemy hand because generation reads
							// the enemy hero's HP.
							LoadHeroes();
							LoadEnemyHand();
							LoadEnemyParty();
							LoadPlayerParty();
							
							_enemy.HandView.AnimateIn(0.0f);
							_player.PartyView.AnimateIn(0.5f);
							_player.HandView.AnimateIn(0.5f);
							
							Animations.VerticalFlipIn(_player.HeroView);
							Animations.VerticalFlipIn(_enemy.HeroView, 0.2f);
							Animations.VerticalFlipIn(_turnButton, 0.4f);
							
							// First turn: in a forced invasion the enemy acts first and the power
							// bar shows the enemy's power; otherwise the player starts.
							_enemy.PartyView.AnimateIn(0.3f, delegate()
							{
								if (_forcedInvasion)
								{
									battleState = BattleState.EnemyTurn;
									_powerBar.IsPlayer(false, _enemy.Power, true);
								}
								else
								{
									battleState = BattleState.PlayerTurn;
								}
								
								SceneController.Instance.TouchEnabled = true;
								IsLocked = false;
								UnityEngine.Object.Destroy(_splash.gameObject);
							});	
							// The exit control and _isBattle are set right away, while the enemy
							// party is still animating. The AI cannot start before battleState is
							// first assigned in that callback, because the setter is what clears
							// _busy.
							LoadExitControl();
							_isBattle = true;
							// Starting a battle resets the rest timer, so the next LoadBattle
							// shows the rest panel.
							GameSession.Current.ArmyRest = GameConst.ARMY_REST_TIME;
						});
					});

					// A 10% chance of rain, which starts the cataclysm effect and is saved with
					// the state.
					if(Help.Random.NextDouble() < 0.1)
					{
						_isRaining = true;
						Gameplay.Instance.StartCataclysmEffect();
					}
				});
			});
			
			// The attack button flips out at the same time as the intro and is destroyed when its
			// animation ends.
			Animations.VerticalFlipOut(_startBattle, 0.3f, null, 
				delegate()
				{
					UnityEngine.Object.Destroy(_startBattle.gameObject);
				});
		}));
	}
	
	/// <summary>
	/// Builds the exit, autobattle and open controls along the bottom edge of the screen.
	/// </summary>
	private void LoadExitControl()
	{
		_exitControl = new GameObject("ExitControl").AddComponent<ExitBattleControl>();
		_exitControl.transform.parent = transform;
		_exitControl.transform.localPosition = new Vector3(0f, -Help.ScreenCenter.y, -20f);
		_exitControl.Load();
		
		_exitControl.ExitButton.OnPressed += (sender, e) => 
		{
			// While the AI is acting (autobattle or enemy turn), only _forceEnded is set. The AI
			// loop reads IsBattleEnded before its next action, and that read calls Loose. On the
			// player's own turn, Loose runs at once.
			if(_autoBattle || battleState == BattleState.EnemyTurn)
				_forceEnded = true;
			else
				Loose();
			_exitControl.Close(null);
		};
		
		_exitControl.AutobattleButton.OnPressed += (sender, e) => 
		{
			if(!_autoBattle)
			{
				_autoBattle = true;
				// Autobattle speeds up game time to 1.5; Win and Loose reset it to 1.
				Time.timeScale = 1.5f;
				_exitControl.Close(() => 
				{
					_exitControl.AutobattleButton.Text = LangLibrary.GetText("Battle.Manual");
				});
			}
			else
			{
				_autoBattle = false;
				Time.timeScale = 1f;
				_exitControl.Close(() => 
				{
					_exitControl.AutobattleButton.Text = LangLibrary.GetText("Battle.Auto");
				});
			}
		};
		
		_exitControl.AnimateIn();
		// The first press of the open button runs the autobattle tutor while that tutorial is
		// enabled.
		if(Player.RealPlayer.AutobattleTutorialEnabled)
		{
			_exitControl.OpenButton.OnPressed += AutobattleTutor;
		}
	}
	
	/// <summary>
	/// Runs once: it clears the tutorial flag and unsubscribes itself. Step 44 then points at the
	/// autobattle button, and any press of the three exit-control buttons removes the hand.
	/// </summary>
	private void AutobattleTutor(object sender, EventArgs e)
	{
		Player.RealPlayer.AutobattleTutorialEnabled = false;
		_exitControl.OpenButton.OnPressed -= AutobattleTutor;
		TutorialControl.Instance.AddStep(44, new Action(() => 
		{
			_exitControl.AutobattleButton.OnPressed += DestroyTutorialHand;
			_exitControl.OpenButton.OnPressed += DestroyTutorialHand;
			_exitControl.ExitButton.OnPressed += DestroyTutorialHand;
		}), new Action(() => 
		{
			TutorialHand.ShowHand(_exitControl.AutobattleButton.transform.position, 0, true);
		}));
	}
	
	// Update
	
	private void Update()
	{
		// Idle hints are shown only outside the home-invasion tutorial and to players with fewer
		// than two finished card battles. The hint fires when the timer drops below zero.
		if (IsIdle && _idleTimer > 0f && !Player.RealPlayer.HomeInvasionTutorialEnabled && Player.RealPlayer.CardBattles < 2)
		{
			_idleTimer -= Time.deltaTime;
			if (_idleTimer < 0f)
			{
				ShowMoveVariant();
			}
		}
		
		// Starts one AI coroutine at a time. _activeAI and _busy prevent a second one. During
		// autobattle the same AI plays the player's side with no delay.
		if (_activeAI == null && _isBattle && !_busy && !_battleEnded && (battleState == BattleState.EnemyTurn || _autoBattle))
		{
			_busy = true;
			
			if(battleState == BattleState.EnemyTurn)
				_activeAI = StartCoroutine(AITurnCoroutine(_enemy, _player, _enemyTurnDelay));
			else
				_activeAI = StartCoroutine(AITurnCoroutine(_player, _enemy));
				
			_enemyTurnDelay = 0f;
		}
	}
	
	/// <summary>
	/// Picks a hint for an idle player. It scans the hand for an available card and stops at the
	/// first one away from the screen edges. If the last available card found lies within 40 units
	/// of an edge, it shows a swipe across the hand. Otherwise it points from the card to the
	/// nearest empty party slot, or else at the turn button.
	/// </summary>
	private void ShowMoveVariant()
	{
		Transform card = null;
		Transform slot = null;
		card = null;
		slot = null;
		int gothand = 0;
		List<CardView> hand = _player.HandView.Cards;
		for (int i = 0 ; i < hand.Count; ++i)
		{
			if(hand[i] != null)
			if (hand[i].Available)
			{
				card = hand[i].transform;
				if (card.transform.position.x < Help.TargetScreenZero.x + 40)
					gothand = -1;
				else if (card.transform.position.x > Help.TargetScreenMax.x - 40)
					gothand = 1;
				else
				{
					gothand = 0;
					break;
				}
			}
		}
		
		if (card != null)
		{
			
			if (gothand != 0)
			{
				_idleTimer = 5f;
				// For a card cut off on the left (gothand -1), the swipe starts 40 units left of
				// the hand and ends 40 units right of it; a card cut off on the right reverses the
				// direction.
				TutorialHand.ShowHand(_player.HandView.transform.position.Translate(gothand * 40, 0), _player.HandView.transform.position.Translate(gothand * -40, 0), 1, false);
				return;
			}
			
			List<CardView> party = _player.PartyView.Cards;
			float sdist = float.MaxValue;
			for (int i = 0; i < party.Count; ++i)
			{
				// Distance is compared on x only, so the empty slot horizontally closest to the
				// card wins.
				float dist = Math.Abs(card.transform.position.x - _player.PartyView.Slots[i].transform.position.x);
				if (party[i] == null && dist < sdist)
				{
					sdist = dist;
					slot = _player.PartyView.Slots[i].transform;
				}
			}
			
			if (slot != null)
			{
				_idleTimer = 5f;
				TutorialHand.ShowHand(card.position.Translate(-20, 30), slot.position, 1, false);
				return;
			}
		}
		// With no playable card or no empty slot, the hint points at the turn button and waits 10
		// seconds before repeating.
		_idleTimer = 10f;
		TutorialHand.ShowHand(_turnButton.transform.position, 2, false);
	}
	
	private float _enemyTurnDelay;
	private bool _autoBattle;
	
	private Coroutine _activeAI;
	/// <summary>
	/// Plays activePlayer's side action by action after an optional delay. Before each action it
	/// checks the battle end, and it stops when the player's turn comes while autobattle is off.
	/// After each action it waits until callbacks clear _busy. EndTurn runs only if the simulation
	/// itself chose to end the turn and the battle is still going.
	/// </summary>
	private IEnumerator AITurnCoroutine(Army activePlayer, Army enemy, float delay = 0f)
	{	
		yield return new WaitForSeconds(delay);
		
		bool battleEnded = false;
		bool work = true;
		bool endedByAI = false;
		while(work)
		{
			battleEnded = IsBattleEnded;
			if(battleEnded || battleState == BattleState.PlayerTurn && !_autoBattle)
				break;
			
			// Source indexes activePlayer's hand for Play and its party for attacks. Target is the
			// party slot to play into or to hit.
			Node.Action action = Simulation.Execute(enemy, activePlayer);
			if(action.Move != Node.Action.Type.EndTurn)
			{
				_busy = true;
				if(action.Move == Node.Action.Type.Play)
				{
					DoAIPlayCard(activePlayer.Hand[action.Source], action.Target, action.AbilitiesData);
				}
				else
				{
					Card source = activePlayer.Party[action.Source];
					IUnit target;
					// Target -1 means the opposing hero rather than a party card.
					if(action.Target == -1)
						target = enemy.Hero;
					else
						target = enemy.Party[action.Target];
						
					DoAIHit(source, target);
				}
				
				// Each action's animation callbacks clear _busy, so actions never overlap.
				while(_busy)
					yield return null;
			}
			else
			{
				endedByAI = true;
				work = false;
			}
		}
		
		if(!battleEnded && endedByAI)
			EndTurn(activePlayer, enemy);
		
		// Clearing the handle lets Update start the next AI coroutine once battleState has
		// switched.
		_activeAI = null;
	}
	
	/// <summary>
	/// Uncontrollable units hit a random target of the defending army half the time. The callback
	/// refreshes attack availability and frees the AI loop.
	/// </summary>
	private void DoAIHit(Card source, IUnit target)
	{
		if(source.Have(Ability.Uncontrollable) && Help.Random.NextDouble() > 0.5)
			target = target.Army.GetRandomTarget();
		
		source.Hit(target, delegate(bool killed)
		{
			source.Army.Party.UpdateAttackAvailability();
			_busy = false;
		});
	}
	
	/// <summary>
	/// Plays an AI-chosen card. It spends power, moves the card from hand into the slot, reveals it
	/// if it is an enemy card, flies it to the slot, bounces it to full size, then runs its OnPlay
	/// against the other army. _busy is cleared only when OnPlay completes, or at once if the card
	/// has none.
	/// </summary>
	private void DoAIPlayCard(Card toPlay, int slot, Dictionary<Ability, object> abilitiesData)
	{
		Army owner = toPlay.Army;
		owner.Power -= toPlay.Data.Cost;
		_powerBar.Value = owner.Power;
		owner.Hand.Remove(toPlay);
		CardView cv = (CardView)toPlay.View;
		cv.SetCostVisible(false);
		
		// A negative slot cannot be inserted, so the card is destroyed and the AI loop is freed.
		if(slot < 0)
		{
			Debug.LogWarning("AI trying to playing card to the wrong slot!");
			toPlay.Destroy();
			_busy = false;
			return;
		}
		
		owner.Party.Insert(slot, toPlay);
		cv.OnTap = OnCardViewTap;
		cv.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		if (!toPlay.Army.IsPlayer)
		{
			// Enemy cards flip over and are revealed at CARD_DRAG_SCALE; player cards played in
			// autobattle only scale up.
			Animations.VerticalFlip(cv, 0f, delegate () 
				{
					cv.Reveal();			
				},
				null, CARD_DRAG_SCALE
			);
		}
		else
		{
			cv.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(CARD_DRAG_SCALE,0.5f, Axes.All)));
		}

		

		
		cv.RunAction(new ActionSequence(
			new ActionEaseExponentialOut(
			new ActionUnion(
			new ActionPositionTo(owner.PartyView.Slots[slot].transform.position + new Vector3(0, 0, -(DRAG_Z_OFFSET + 0.1f)), 0.6f),
			new ActionRotateTo(new Vector3(0, 0, 0.0f), 0.6f))),
			new ActionCallFunc((target) => {cv.PlaySFX(CardView.SFX.Play);}),
			new ActionEaseBounceOut(new ActionScaleTo(1f, 0.4f, Axes.All)),
			new ActionCallFunc((target) => 
					{
							// The card was flown in at -(DRAG_Z_OFFSET + 0.1) in z; this pushes it
							// back to its normal depth.
							cv.transform.Translate(0f, 0f, DRAG_Z_OFFSET);
							
							if(toPlay.Army.IsPlayer)
							{
								// A player card played in autobattle gets the hit-drag handlers so
								// the player can attack with it after switching back to manual.
								cv.OnDrag = OnCardHitDrag;
								cv.OnDrop = OnCardHitDrop;
								toPlay.Army.Hand.SetAbleToPlay(true);
							}
							
							if(toPlay.OnPlay != null)
							{
								toPlay.OnPlay(toPlay, (owner.IsPlayer ? _enemy : _player), abilitiesData, () => 
								{
									_busy = false;
								});
							}
							else
							{
								_busy = false;
							}
					})));
	}
	
	/// <summary>
	/// Clears _busy, since a rejected action never starts an animation. It reuses the current hint
	/// when Refresh accepts the new text, and otherwise creates one at the bottom of the screen.
	/// </summary>
	private void ShowHint(string text)
	{
		_busy = false;
		if(_popupHint != null && _popupHint.Refresh(text))
		{
			return;
		}
		_popupHint = new GameObject("Hint").AddComponent<BattleHint>();
		_popupHint.Load(text, transform.position + new Vector3(0f, -505f, -30f));
	}
	
	/// <summary>
	/// Picker tap: a card with data opens the upgrade dialog, and an empty entry opens the unlock
	/// dialog. After an affirmative unlock, a splash shows one card or a count, and OnCardsUpdated
	/// refreshes the picker. During attack preparation at war tutorial step 0, closing the dialog
	/// advances to step 1.
	/// </summary>
	private void OnCardUpgradeTap(CardView card, Vector3 delta, Vector2 screenPos)
	{
		Dialog cuDialog = null;
		if(card.Card != null)
		{
			cuDialog = UnitUpgradeDialog.Show(card, _cards.CardsMenu);
			if(!_isManage && Player.RealPlayer.WarTutorialStep == 0)
			{
				TutorialHand.DestroyHand();
				cuDialog.OnCloseHandler += delegate(DialogResult res)
				{
					Player.RealPlayer.WarTutorialStep = 1;
					ShowCurrentTutorial();
				};
			}
		}
		else
		{
			UnlockCardDialog d = UnlockCardDialog.Create((_cards.Factions[_cards.Factions.SelectedId] as FactionButton).Faction, card, _cards.CardsMenu);
			d.OnBeforeClose += delegate(DialogResult result) 
			{
				if(result != DialogResult.Affirmative)
					return;
				
				Gameplay.Instance.CardsSplash = CardsSplashController.Create();
				Gameplay.Instance.CardsSplash.transform.parent = transform;
				if(d.CardsToUnlock == 1)
					Gameplay.Instance.CardsSplash.Load(d.CachedCardView, d.Faction);
				else
					Gameplay.Instance.CardsSplash.Load(d.CardsToUnlock);
				Gameplay.Instance.CardsSplash.Show(true, OnCardsUpdated);
			};
			cuDialog = d;
		}
		SceneController.Instance.DialogsPool.ShowDialog(cuDialog);
	}
	
	/// <summary>
	/// In battle, a tap opens a read-only upgrade dialog. Taps are ignored during autobattle or
	/// while an action is animating. _cards is null in the tutorial battle, so no menu is passed
	/// then.
	/// </summary>
	private void OnCardViewTap(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(_autoBattle || _busy)
			return;
		Dialog UUD = UnitUpgradeDialog.Show(card, _cards == null ? null : _cards.CardsMenu, true);
		if(!_isManage && Player.RealPlayer.WarTutorialStep == 0)
		{
			TutorialHand.DestroyHand();
			UUD.OnCloseHandler += delegate(DialogResult res)
			{
				Player.RealPlayer.WarTutorialStep = 1;
				ShowCurrentTutorial();
			};
		}
		SceneController.Instance.DialogsPool.ShowDialog(UUD);
	}
	
	/// <summary>
	/// Drag of a hand card. In battle, the power bar reserves the card's cost, or flashes if the
	/// card is not available. The first drag event adopts the card as _activeCard, lifts it and
	/// scales it up; later events move it by delta.
	/// </summary>
	private void OnCardDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(_autoBattle)
			return;
		if(_isBattle)
		{
			if(card.Available)
			{
				card.SetCostVisible(false);
				_powerBar.Reserve(card.Card.Data.Cost);
			}
			else
			{
				_powerBar.NotEnough();
			}
		}
			
		IsIdle = false;
		if(_activeCard == null)
		{
			_activeCard = card;
			_activeCard.transform.position = card.transform.position;
			_activeCard.transform.Translate(0f, 0f, -DRAG_Z_OFFSET);
			
			_activeCard.RunAction(new ActionEaseExponentialOut(
				new ActionUnion(
					new ActionRotateTo(Vector3.zero, 0.2f),
				    new ActionScaleTo(CARD_DRAG_SCALE, 0.2f, Axes.All)
				)));
		}
		_activeCard.transform.localPosition += delta;
	}
	
	/// <summary>
	/// Dragging from the picker leaves the picker entry in place and drags a cloned view instead.
	/// Locked or unavailable cards do not start a drag.
	/// </summary>
	private void OnCardPickDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(!card.Available || card.Card.Data.Locked)
			return;
		
		IsIdle = false;
		if(_activeCard == null)
		{
			_activeCard = card.Card.Clone().CreateView(false);
			_activeCard.transform.position = card.transform.position;
			_activeCard.transform.Translate(0f, 0f, -DRAG_Z_OFFSET);
			
			_activeCard.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(CARD_DRAG_SCALE, 0.2f, Axes.All)));
		}
		_activeCard.transform.Translate(delta);
	}
	
	/// <summary>
	/// A failed picker drag destroys the clone and marks the player idle again.
	/// </summary>
	private void OnCardDragFailed(CardView card, Vector3 delta, Vector2 screenPos)
	{
		IsIdle = true;
		if(_activeCard != null)
			_activeCard.Destroy();
		_activeCard = null;
	}
	
	/// <summary>
	/// Picker drop. If the hand refuses the clone, it slides back by -delta and is destroyed.
	/// Otherwise the card joins the hand, the faction's reputation is spent, and the view gets hand
	/// handlers so it can be dragged out again. War tutorial steps 1 and 3 advance on this drop.
	/// </summary>
	private void OnCardPickDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(!card.Available || _activeCard == null)
			return;
		
		IsIdle = true;
		if(!_player.HandView.CanAddCard(_activeCard))
		{
			_activeCard.RunAction(new ActionSequence(
				new ActionEaseExponentialOut(
					new ActionUnion(
				        new ActionPositionBy(-delta, 0.2f),
						 new ActionScaleTo(1f,0.2f, Axes.All))), new ActionCallFunc((arg) => 
					{
						if(_activeCard != null)
							UnityEngine.Object.Destroy(_activeCard.gameObject);
						_activeCard = null;
					})));
		}
		else
		{
			_player.Hand.Add(_activeCard.Card);
			CardsTook++;
			_cards.Reputation[_activeCard.Card.Data.Faction] -= _activeCard.Card.Data.Cost;
			_cards.RecalculateCardsAvailability(_activeCard.Card.Data.Faction);
			_cards.UpdateReputation(_cards.Factions.SelectedId);
			
			_activeCard.Card.OnPlay = Card.OnCardPlay;
			_activeCard.OnDrag = OnCardDrag;
			_activeCard.OnDrop = OnCardHandDrop;
			_activeCard = null;

			if(!_isManage)
			if(Player.RealPlayer.WarTutorialStep == 1 || Player.RealPlayer.WarTutorialStep == 3)
			{
				Player.RealPlayer.WarTutorialStep++;
				ShowCurrentTutorial();
			}
		}
	}
	
	/// <summary>
	/// Drop of a hand card during preparation. If the hand refuses it, the card is discarded: the
	/// count, reputation and availability are refunded. Otherwise it is removed and re-added to
	/// place it again.
	/// </summary>
	private void OnCardHandDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(_activeCard == null)
			return;
		
		IsIdle = true;
		if(!_player.HandView.CanAddCard(_activeCard))
		{
			CardsTook--;
			_cards.Reputation[_activeCard.Card.Data.Faction] += _activeCard.Card.Data.Cost;
			_cards.RecalculateCardsAvailability(_activeCard.Card.Data.Faction);
			_cards.UpdateReputation(_cards.Factions.SelectedId);
			_player.Hand.Remove(_activeCard.Card);
			
			_activeCard.Destroy();
		}
		else
		{
			_player.Hand.Remove(_activeCard.Card);
			_player.Hand.Add(_activeCard.Card);
		}
		_activeCard = null;
	}
	
	/// <summary>
	/// In battle, the card lands in the first of the four party slots that is empty and within
	/// CardView.CATCH_ZONE of its position on both axes. Otherwise it goes back to the hand and its
	/// reserved power is freed.
	/// </summary>
	private void OnCardPlayDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if(_activeCard == null || _autoBattle)
			return;
		
		IsIdle = true;
		if (card.Available)
		{
			for (int i = 0; i < 4; ++i)
			{
				if(_player.Party.Cards[i] == null)
				{
					if (Mathf.Abs(_player.PartyView.Slots[i].transform.position.x -  _activeCard.transform.position.x) < CardView.CATCH_ZONE.x)
					{
						if (Mathf.Abs(_player.PartyView.Slots[i].transform.position.y -  _activeCard.transform.position.y) < CardView.CATCH_ZONE.y)
						{
							// _busy is set before the move animation. It is cleared in the final
							// callback, or by EndTurn's battleState assignment.
							_busy = true;
							
							if (Player.RealPlayer.HomeInvasionTutorialStep == 0)
								Player.RealPlayer.HomeInvasionTutorialStep = 1;
							
							CardView toPlay = null;
							_activeCard.RunAction(new ActionSequence(
								new ActionEaseExponentialOut(
									new ActionPositionTo(_player.PartyView.Slots[i].transform.position + new Vector3(0, 0, -(DRAG_Z_OFFSET + 0.1f)), 
									0.15f)),
								new ActionCallFunc((arg) => 
								{
									// Once the card is in the slot, its handlers switch to attack
									// dragging. The party insert, hand removal and power spend
									// happen only after the 0.15 s move ends.
									_activeCard.OnDrag = OnCardHitDrag;
									_activeCard.OnDrop = OnCardHitDrop;
										
									_player.Party.Insert(i, _activeCard.Card);
									_player.Hand.Remove(_activeCard.Card);
								
									toPlay = _activeCard;
									_activeCard = null;
									
									_player.Power -= toPlay.Card.Data.Cost;
									_powerBar.Value = _player.Power;
									
									_player.Hand.SetAbleToPlay(true);
									toPlay.PlaySFX(CardView.SFX.Play);
								}),
								new ActionPositionBy(0f, 0f, 7f, 0.001f),
								new ActionEaseBounceOut(new ActionScaleTo(1f,0.4f, Axes.All)),
								new ActionPositionBy(0f, 0f, 7f, 0.001f),
								new ActionCallFunc((target) => 
								{
									// OnPlay targets the enemy. After it completes, the turn ends
									// automatically when IsPlayerTurnEnded holds; otherwise
									// home-invasion tutorial step 2 points at the turn button and
									// advances to 3.
									if(toPlay != null && toPlay.Card.OnPlay != null)
									{
										toPlay.Card.OnPlay(toPlay.Card, _enemy, null, () => 
										{
											if(!IsBattleEnded)
											{
												if(IsPlayerTurnEnded)
												{
													EndTurn(_player, _enemy);
												}
												else
												{
													// "Move card to party" done -> Show "End Turn"
													if (Player.RealPlayer.HomeInvasionTutorialStep == 2)
													{
														TutorialControl.Instance.AddStep(61, _turnButton.transform.position.Translate(0, 30), true, TutorialHand.DestroyHand);
														Player.RealPlayer.HomeInvasionTutorialStep++;
													}
												}
												_busy = false;
											}
										});
									}
									else
										_busy = false;
								})));
							return;
						}
					}
				}
			}
		}
		
		// Falling through covers an unavailable card or a drop outside every empty slot.
		ReturnCardToTheHand();
		_powerBar.Free();
		_activeCard.SetCostVisible(true);
		_activeCard = null;
	}
	
	/// <summary>
	/// Re-wires a card's view whenever it changes zone. In a party, the player's cards get attack
	/// handlers and the enemy's get none. If the play trigger is set, OnPlay fires against the
	/// opposing army. Leaving the party drops the end-of-turn and death handlers, and a player hand
	/// card is marked playable when its cost fits current power.
	/// </summary>
	private void OnCardZoneChanged(CardZoneChangedEvent e)
	{
		e.Card.OnPlay = Card.OnCardPlay;
		CardView cv = (CardView)e.Card.View;
		
		if(e.TargetZone == CardZoneChangedEvent.Zone.Party)
		{
			cv.OnTap = OnCardViewTap;
			if(e.IsPlayer)
			{
				cv.SetCostVisible(false);
				cv.SetAbilitiesVisible(true);
				cv.OnDrag = OnCardHitDrag;
				cv.OnDrop = OnCardHitDrop;
				if(e.PlayTrigger)
					e.Card.OnPlay(e.Card as Card, _enemy, null, null);
			}
			else
			{
				cv.SetCostVisible(false);
				cv.SetAbilitiesVisible(true);
				cv.OnDrag = null;
				cv.OnDrop = null;
				if(e.PlayTrigger)
					e.Card.OnPlay(e.Card as Card, _player, null, null);
			}
		}
		else
		{
			e.Card.OnEndOfTurn = null;
			e.Card.OnDeath = null;
			if(e.IsPlayer)
			{
				cv.SetCostVisible(true);
				cv.SetAbilitiesVisible(true);
				cv.SetAbleToPlay(true, cv.Card.Data.Cost <= _player.Power);
				cv.OnDrag = OnCardDrag;
				cv.OnDrop = OnCardPlayDrop;
				cv.OnTap = OnCardViewTap;
			}
			else
			{
				cv.SetCostVisible(false);
				cv.SetAbilitiesVisible(false);
				cv.OnDrag = null;
				cv.OnDrop = null;
				cv.OnTap = null;
			}
		}
	}
	
	/// <summary>
	/// Called after the unlock splash. The splash reference is always cleared. Picker handlers are
	/// rebuilt after UpdateCards, and drag and drop are re-wired only outside manage mode.
	/// </summary>
	public void OnCardsUpdated(DialogResult result)
	{	
		Gameplay.Instance.CardsSplash = null;
		if(result != DialogResult.Affirmative)
			return;
		
		_cards.UpdateCards();
		_cards.SetCardsTap(OnCardUpgradeTap, false);
		if(!_isManage)
		{
			_cards.SetCardsDrag(OnCardPickDrag, false);
			_cards.SetCardsDrop(OnCardPickDrop, false);
			_cards.SetCardsDragFailed(OnCardDragFailed, false);
		}
	}

	/// <summary>
	/// Removing and re-adding places the card back in the hand; it then shrinks to 0.85, the size
	/// used for hand cards in battle.
	/// </summary>
	private void ReturnCardToTheHand()
	{
		_player.Hand.Remove(_activeCard.Card);
		_player.Hand.Add(_activeCard.Card);
		_activeCard.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(0.85f, 0.2f, Axes.All)));
	}
	
	// Battle Logic
	
	private CardPointer _aim;
	
	/// <summary>
	/// Aiming with a party card on the player's turn. The pointer is created once and parented to
	/// the card, and its arrow follows the touch point.
	/// </summary>
	private void OnCardHitDrag(CardView card, Vector3 delta, Vector2 screenPos)
	{	
		if (battleState != BattleState.PlayerTurn || !card.Card.AbleToAttack || _autoBattle)
			return;

		IsIdle = false;
		if(_aim == null)
		{
			_aim = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CardPointer")).GetComponent<CardPointer>();
			_aim.transform.parent = card.transform;
			_aim.transform.position = card.transform.position + new Vector3(0f, 0f, 0.5f);
			_aim.Arrow.transform.localPosition = new Vector3(_aim.Arrow.transform.localPosition.x, _aim.Arrow.transform.localPosition.y, -0.1f);
		}
		_aim.Arrow.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
		// The line angle is converted to degrees and offset by 90 so the arrow points from the
		// card toward the finger.
		_aim.Arrow.transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * MathEx.AngleForLine(_aim.Arrow.transform.position, card.transform.position) + 90);
		_aim.UpdateCurve();
	}
	
	/// <summary>
	/// Resolves an aim. A drop within half the enemy hero view's size hits the hero. A drop within
	/// CATCH_ZONE of an occupied enemy slot hits that card, unless it has Stealth, which only shows
	/// a hint.
	/// </summary>
	private void OnCardHitDrop(CardView card, Vector3 delta, Vector2 screenPos)
	{
		if (battleState != BattleState.PlayerTurn || !card.Card.AbleToAttack || _autoBattle)
			return;
		IsIdle = true;
		
		Destroy(_aim.gameObject);
		_aim = null;
		
		Vector2 scp = Camera.main.ScreenToWorldPoint(screenPos);
		if (Math.Abs(_enemy.HeroView.transform.position.x - scp.x) < _enemy.HeroView.Size.x * 0.5f)
		if (Math.Abs(_enemy.HeroView.transform.position.y - scp.y) < _enemy.HeroView.Size.y * 0.5f)
		{
			// Hero damage counts toward the player's statistic only when taunt did not block the
			// hit.
			if(ActualHit(card.Card, _enemy.Hero))
				Player.RealPlayer.DamageDealtToHeroes += card.ATK;
			return;
		}

		for (int i = 0; i < 4; ++i)
		{
			if (_enemy.Party.Cards[i] == null)
				continue;
		
			if (Math.Abs(_enemy.PartyView.Cards[i].transform.position.x - scp.x) < CardView.CATCH_ZONE.x)
			if (Math.Abs(_enemy.PartyView.Cards[i].transform.position.y - scp.y) < CardView.CATCH_ZONE.y)
			{
				if (_enemy.Party.Cards[i].Have(Ability.Stealth))
				{
					ShowHint(LangLibrary.GetText("Battle.StealthHint"));
					return;
				}
				
				_busy = true;
				ActualHit(card.Card, _enemy.Party[i]);
				return;
			}			
		}
	}
	
	/// <summary>
	/// Applies a player attack unless taunt forbids it. In that case the taunters shake and false
	/// is returned. Uncontrollable sources hit a random enemy half the time. After the hit, the
	/// turn ends automatically if nothing is left to do; otherwise _busy is cleared.
	/// </summary>
	private bool ActualHit(Card source, IUnit target)
	{
		List<Card> taunters;
		if(EmenyHaveTaunters(target, out taunters))
		{
			ShowHint(LangLibrary.GetText("Battle.TauntHint"));
			for(int i = 0; i < taunters.Count; ++i)
			{
				if(taunters[i].View != null)
				{
					taunters[i].View.StopAllActions();
					taunters[i].View.transform.rotation = Quaternion.identity;
					Animations.Shake(taunters[i].View);
				}
			}
			return false;
		}
			
		_busy = true;
		if(source.Have(Ability.Uncontrollable) && Help.Random.NextDouble() > 0.5)
			target = _enemy.GetRandomTarget();
		source.Hit(target, killed =>
		{
			if(killed)
				_player.Party.UpdateAttackAvailability();
			
			if(!IsBattleEnded)
			{
				if(IsPlayerTurnEnded)
				{
					EndTurn(_player, _enemy);
				}
				else
				{
					_busy = false;
				}
				
				// "Attack enemy" done -> Show "End Turn"
				if (Player.RealPlayer.HomeInvasionTutorialStep == 2)
				{
					TutorialControl.Instance.AddStep(61, _turnButton.transform.position.Translate(0, 30), true, TutorialHand.DestroyHand);
					Player.RealPlayer.HomeInvasionTutorialStep++;
				}
			}
			
			// "Attack enemy" done -> Show "Move-to-party"
			if (Player.RealPlayer.HomeInvasionTutorialStep == 1)
			{
				Player.RealPlayer.HomeInvasionTutorialStep++;
			}
		});
		// Runs right after the hit starts, so the attacking card is marked as used before the
		// animation finishes.
		_player.Party.UpdateAttackAvailability();
		
		return true;
	}

	/// <summary>
	/// A null list means the enemy has no taunters, so nothing is blocked. With taunters, a null
	/// target or a target outside the list is blocked.
	/// </summary>
	private bool EmenyHaveTaunters(IUnit target, out List<Card> taunters)
	{
		taunters = _enemy.Party.GetTaunters();

		if(taunters != null)
		{
			if(target == null)
				return true;
			
			bool targetIsTaunter = false;
			for(int i = 0; i < taunters.Count; ++i)
			{
				if(taunters[i] == target)
				{
					targetIsTaunter = true;
					break;
				}
			}
			if(!targetIsTaunter)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Any is possible: Nothing do in this turn, no second card in party, no cards in hand.
	/// </summary>
	private bool IsPlayerTurnEnded
	{
		get 
		{ 
			// All attacks are used, and no card can be placed: the party is full, the hand is
			// empty, or nothing in it is affordable. Example: no attacks left, with one empty slot
			// and a cost-4 card at 3 power: CanPlayCard is false, so the turn ends.
			return (!_player.Party.AbleToAttack &&
					(_player.Party.GetRandomEmptySlot() < 0 ||
					_player.Hand.Cards.Count == 0 ||
					!_player.Hand.CanPlayCard()));
		}
	}

	private BattleHint _popupHint;

	private bool _forceEnded;
	
	private bool _battleEnded;
	/// <summary>
	/// Indicates if the battle is over: it was left, or a side's hero is dead,
	/// or a side has no cards in hand and in party.
	/// </summary>
	private bool IsBattleEnded
	{
		get
		{
			// Once _battleEnded is set, later reads return here before calling Win or Loose again.
			if(_battleEnded)
				return true;
			// _forceEnded comes from the exit button pressed while the AI acts; the loss is
			// applied at the next read.
			if(_forceEnded)
			{
				Loose();
				return true;
			}
			
			// The enemy is checked first, so if both heroes are at 0 HP on the same read, the
			// player wins. Running out of hand and party cards counts as a loss.
			if(_enemy.Hero.HP <= 0 || (_enemy.Hand.IsEmpty && _enemy.Party.IsEmpty))
			{
				Win();
				return true;
			}
			if(_player.Hero.HP <= 0 || (_player.Hand.IsEmpty && _player.Party.IsEmpty))
			{
				Loose();
				return true;
			}
			return false;
		}
	}
	
	private bool _battleResult;
	
	/// <summary>
	/// Ends the battle as a win: input is locked, game time reset, effects and AI stopped, and the
	/// exit control hidden. After everything animates out, the region is updated, statistics are
	/// counted and the result is shown. Three seconds later the result closes and this object is
	/// destroyed.
	/// </summary>
	private void Win()
	{
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
			
		_battleEnded = true;
		_battleResult = true;
		
		Time.timeScale = 1.0f;
		
		Gameplay.Instance.StopCataclysmEffect();
		
		if(_activeAI != null)
			StopCoroutine(_activeAI);
		if(_exitControl != null)
			_exitControl.gameObject.SetActive(false);
		
		AnimateOut(() => 
		{
			SceneController.Instance.TouchEnabled = true;
			// A forced invasion of a region the player owns is a successful defence: it raises all
			// six reputations by 1 instead of invading.
			if(!(_forcedInvasion && _region.State == Region.States.Owned))
			{
				GameSession.Current.RegionInvadingCount++;
				GameSession.Current.MapRegionInvaded = _region.ViewId;
				_region.Invade();
			}
			else
			{
				Help.ApplyReputationPattern(_region, new int[] { 1, 1, 1, 1, 1, 1 }, false);
			}
			
			int ownRegions = GameSession.Current.World.GetOwnedRegionsCount();
			if(ownRegions > GameSession.Current.MaxCapturedRegions)
				GameSession.Current.MaxCapturedRegions = ownRegions;
			Player.RealPlayer.CardBattlesWon++;
			Player.RealPlayer.CardBattles++;

			SoundManager.Instance.PlaySfx("Audio/SFX/level_success",true);
			
			LoadResult("BattleWin", LangLibrary.GetText("Battle.WinTitle"), string.Format(_forcedInvasion ? LangLibrary.GetText("War.DefendedText") : LangLibrary.GetText("Battle.WinText"), _region.Name));
			
			if (Player.RealPlayer.HomeInvasionTutorialEnabled)
			{
				StartCoroutine(CallbackCoroutine(3.0f, () => {
					CloseResult(() => 
					{
						Destroy(this.gameObject);
					});
				}));
				
				// The home-invasion tutorial lowers all six home reputations by 1 after the win.
				Help.ApplyReputationPattern(GameSession.Current.World.Home, new int[] { -1, -1, -1, -1, -1, -1 }, false);
			}
			else
			{
					StartCoroutine(CallbackCoroutine(3.0f, () => {
					CloseResult(() => 
					{
						Destroy(this.gameObject);
					});
				}));
				
				if(Player.RealPlayer.WonWarTutorialEnabled)
				{
					Player.RealPlayer.WonWarTutorialEnabled = false;
					TutorialControl.Instance.AddStep(35);
					TutorialControl.Instance.AddStep(37);
				}
			}
		});
	}
	
	/// <summary>
	/// Ends the battle as a loss, with the same locking and teardown as Win. The region's Lost is
	/// always called, while MapRegionLost is recorded only when the player owned the region.
	/// </summary>
	private void Loose()
	{
		SceneController.Instance.TouchEnabled = false;
		IsLocked = true;
		
		_battleEnded = true;
		_battleResult = false;

		Time.timeScale = 1.0f;
		Gameplay.Instance.StopCataclysmEffect();
		
		if(_activeAI != null)
			StopCoroutine(_activeAI);
		
		AnimateOut(() => 
		{
			SceneController.Instance.TouchEnabled = true;
			
			Player.RealPlayer.CardBattles++;
			
			
				if(_region.State == Region.States.Owned)
				GameSession.Current.MapRegionLost = _region.ViewId;
			_region.Lost();
			
			
			if(_exitControl != null)
				_exitControl.gameObject.SetActive(false);
			
			SoundManager.Instance.PlaySfx("Audio/SFX/level_failed",true);
			LoadResult("BattleLost", LangLibrary.GetText("Battle.LooseTitle"), LangLibrary.GetText("Battle.LooseText"));
			
			if (Player.RealPlayer.HomeInvasionTutorialEnabled)
			{
				StartCoroutine(CallbackCoroutine(3.0f, () => {
					CloseResult(() => 
					{
						Destroy(this.gameObject);
					});
				}));
			}
			else
			{
				StartCoroutine(CallbackCoroutine(3.0f, () => {
				CloseResult(() => 
				{
					Destroy(this.gameObject);
				});
			}));
			
				if(Player.RealPlayer.LostWarTutorialEnabled)
				{
					Player.RealPlayer.LostWarTutorialEnabled = false;
					TutorialControl.Instance.AddStep(36);
				}
			}
		});
	}
	
	/// <summary>
	/// Builds the result art, title and text fully transparent, then fades them in 0.2, 0.4 and 0.6
	/// s apart.
	/// </summary>
	private void LoadResult(string art, string title, string description)
	{
		_endBattleArt = new GameObject("Art").AddComponent<KSprite>();
		_endBattleArt.transform.parent = transform;
		_endBattleArt.transform.localPosition = new Vector3(0f, 10f, -0.1f);
		_endBattleArt.Color = Palette.WhiteTransparent;
		
		_endBattleArt.Load("Atlases/Dialogs/Dialogs", art);
		
		_resultTitle = new GameObject("ResultTitle").AddComponent<KText>();
		_resultTitle.transform.parent = transform;
		_resultTitle.transform.localPosition = new Vector3(0f, -40f, -1f);
		_resultTitle.FontPath = "Fonts/Rodchenko";
		_resultTitle.FontSize = 60;
		_resultTitle.Color = Palette.WhiteTransparent;
		_resultTitle.Text = title;
		_resultTitle.Load();
		
		_resultDescription = new GameObject("ResultText").AddComponent<KText>();
		_resultDescription.transform.parent = transform;
		_resultDescription.transform.localPosition = new Vector3(0f, -100f, -1f);
		_resultDescription.FontPath = "Fonts/MyriadPro";
		_resultDescription.FontSize = 36;
		_resultDescription.Color = Palette.WhiteTransparent;
		_resultDescription.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
		_resultDescription.Text = description;
		_resultDescription.MaxWidth = Help.ScreenSize.x*0.8f;
		_resultDescription.Load();
		
		Animations.ApplyColor(_endBattleArt, Color.white, 0.2f);
		Animations.ApplyColor(_resultTitle, Color.white, 0.4f);
		Animations.ApplyColor(_resultDescription, Color.white, 0.6f);
	}
	
	/// <summary>
	/// Fades the result out in the same staggered order. The follow-up waits for the slowest fade,
	/// that of the description. The tutorial opens the question control after a win; otherwise the
	/// world map opens, focused on the region only for forced invasions. The background is
	/// destroyed when the back is shown again.
	/// </summary>
	private void CloseResult(Action callback)
	{
		Animations.ApplyColor(_endBattleArt, Palette.WhiteTransparent, 0.2f);
		Animations.ApplyColor(_resultTitle, Palette.WhiteTransparent, 0.4f);
		Animations.ApplyColor(_resultDescription, Palette.WhiteTransparent, 0.6f,
				delegate()
				{
					if (Player.RealPlayer.HomeInvasionTutorialEnabled && _battleResult)
					{
						QuestionControl qc = new GameObject("Question").AddComponent<QuestionControl>();
						qc.transform.parent = Gameplay.Instance.transform;
						qc.LoadTutorial();
						
						Gameplay.Instance.ShowTopPanel();
						Gameplay.Instance.ShowBottomPanel();
						
						Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
					}
					else
					{
						Gameplay.Instance.OpenWorldMap(true, _forcedInvasion ? _region.ViewId : -1, true);
					}
					Gameplay.Instance.ShowBack(
						delegate()
						{
							if(_battleBack != null)
								Destroy(_battleBack.gameObject);
							if(callback != null)
								callback();
						});
				});
	}
	
	// Animating
	
	private void AnimateIn()
	{
		// Staggers entry animations: each element present starts 0.1 s after the previous one. For
		// example, if the picker reports 0.3, the rest panel starts at 0.4 and the parties at 0.5
		// and 0.6.
		float delay = 0.0f;
		
		if(_startBattle != null)
			Animations.VerticalFlipIn(_startBattle, 0.5f);
			
		if(_cards != null)
		{
			delay += _cards.AnimateIn();
		}
		
		if(_rest != null)
			_rest.AnimateIn(delay += 0.1f);
		
		if(_player.PartyView != null)
			_player.PartyView.AnimateIn(delay += 0.1f);
			
		if(_enemy.PartyView != null)
			_enemy.PartyView.AnimateIn(delay += 0.1f);
			
		if(_player.HeroView != null)
		{
			Animations.VerticalFlipIn(_player.HeroView, delay += 0.1f);
			Animations.VerticalFlipIn(_enemy.HeroView, delay += 0.1f);
			Animations.VerticalFlipIn(_turnButton, delay += 0.1f);
		}
		
		if(_powerBar != null)
		{
			Animations.VerticalFlipIn(_powerBar, delay += 0.1f);	
		}
			
		if(_player.HandView != null)
		{
			_player.HandView.AnimateIn(delay += 0.1f);
		}
		if(_enemy.HandView != null)
		{
			_enemy.HandView.AnimateIn(delay += 0.1f);
		}
	
		if(_exitControl != null)
		{ 
			_exitControl.AnimateIn(delay += 0.1f);
		}
		// On every battle, if break of tutorial -> destroy all tutorial ui
		TutorialHand.DestroyHand();
		
		// Post-entry work waits for a running scene transition to finish.
		if(SceneTranslatorManager.Instance.TransitionInProgress)
		{
			SceneTranslatorManager.Instance.AddCallback(OnTranslatorFinished);
		}
		else
		{
			OnTranslatorFinished();
		}
	}
	
	/// <summary>
	/// Outside battle, the quest button is shown. In preparation, after the first battle, the
	/// like-it offer appears once until dismissed. Touch is enabled again. At the start of the
	/// home-invasion tutorial, four steps are queued; the last uses the third hand card, so the
	/// hand must hold at least three cards.
	/// </summary>
	private void OnTranslatorFinished()
	{
		if(!_isBattle)
			Help.QuestControlButtonVisible(true);
		if(!_isManage && !_isBattle)
		{
			if (!GameSession.Current.LikeItOfferDismissed && GameSession.Current.BattlesCount == 1 && !Player.RealPlayer.IsApplicationLiked)
			{
				SceneController.Instance.DialogsPool.ShowDialog(LikeItDialog.Create(delegate(DialogResult result) 
				{
					GameSession.Current.LikeItOfferDismissed = true;
				}));
			}
			ShowCurrentTutorial();
		}
		SceneController.Instance.TouchEnabled = true;

		if (_isBattle)
		{
			if (Player.RealPlayer.HomeInvasionTutorialStep == 0)
			{
				TutorialControl.Instance.AddStep(63, true);
				TutorialControl.Instance.AddStep(58, true, _powerBar.transform.position);
				TutorialControl.Instance.AddStep(59, true, _enemy.HeroView.transform.position.Translate(0, 90), true);
				TutorialControl.Instance.AddStep(60, true, _player.HandView.Cards[2].transform.position.Translate(0, 70), true, null, TutorialHand.DestroyHand);
			}
		}
	}

	/// <summary>
	/// Runs exit animations in sequence and calls the callback 0.3 s after the last one. The
	/// parties return a duration that is added, while the hand views return an absolute time that
	/// replaces the delay.
	/// </summary>
	private void AnimateOut(Action callback)
	{
		float delay = 0.0f;
		
		if(_exitControl != null)
			_exitControl.AnimateOut(delay += 0.1f);
		
		if(_cards != null)
			delay += _cards.AnimateOut();
		
		if(_enemy.PartyView != null)
			delay += _enemy.PartyView.AnimateOut(delay);
			
		if(_player.PartyView != null)
			delay += _player.PartyView.AnimateOut(delay);
			
		if(_player.HeroView != null)
		{
			Animations.VerticalFlipOut(_player.HeroView, delay += 0.1f);
			Animations.VerticalFlipOut(_enemy.HeroView, delay += 0.1f);
			Animations.VerticalFlipOut(_turnButton, delay += 0.1f);
		}
		
		if(_rest != null)
			_rest.AnimateOut(delay += 0.1f);
			
		if(_startBattle != null)
			Animations.VerticalFlipOut(_startBattle, delay);
	
		if(_powerBar != null)
			Animations.HorizontalFlipOut(_powerBar, delay += 0.1f);
			
		if(_player.HandView != null)
			delay = _player.HandView.AnimateOut(delay);
			
		if(_enemy.HandView != null)
			delay = _enemy.HandView.AnimateOut(delay);
		
		StartCoroutine(CallbackCoroutine(delay += 0.3f, callback));
	}
	
	/// <summary>
	/// Waits delay seconds of scaled game time, then runs the callback when there is one.
	/// </summary>
	private IEnumerator CallbackCoroutine(float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		if(callback != null)
			callback();
	}
	
	/// <summary>
	/// Closes by animating out, running the caller's callback, showing the back (which then
	/// destroys the battle background), and destroying this object.
	/// </summary>
	public override void Close(Action callBack)
	{
		AnimateOut(() => 
		{
			if(callBack != null)
				callBack();
			if(_isBattle)
				Gameplay.Instance.ShowBack(
				delegate()
				{
					if(_battleBack != null)
						Destroy(_battleBack.gameObject);
				});
			Destroy(this.gameObject);
		});
	}
	
	/// <summary>
	/// Removes the listener added in Load and the back-button registration, and destroys the
	/// background when it still exists.
	/// </summary>
	protected override void OnDestroy()
	{
		Events.Instance.RemoveListener<CardZoneChangedEvent>(OnCardZoneChanged);
		BackButtonHelper.Instance.Free(this);
		if(_battleBack != null)
			Destroy(_battleBack.gameObject);
		base.OnDestroy();
	}

	/// <summary>
	/// Saves only what the current phase needs. A finished battle saves region, result and forced
	/// flag. Manage and preparation save the picker selection. Preparation without a rest panel
	/// saves the count and the hand under "P". A running battle saves both armies, the turn and the
	/// rain.
	/// </summary>
	public void SaveState(GameSession session)
	{
		session.AddValue("BattleEnded", _battleEnded);
		if(_battleEnded)
		{
			session.AddValue("Region", _region.ViewId);
			session.AddValue("BattleResult", _battleResult);
			session.AddValue("ForcedInvasion", _forcedInvasion);
			return;
		}
		
		session.AddValue("IsManage", _isManage);
		// Preparation (not manage and not battle) also records the picker's faction and card
		// selection.
		if(_isManage || !_isBattle)
		{
			session.AddValue("Faction", _cards.Factions.SelectedId);
			session.AddValue("Card", _cards.CardsMenu.SelectedId);
		}
		if(!_isManage)
		{
			session.AddValue("Region", _region.ViewId);
			session.AddValue("EnemyRegion", _enemyRegion.ViewId);
			session.AddValue("IsBattle", _isBattle);
			session.AddValue("ForcedInvasion", _forcedInvasion);
			if(!_isBattle)
			{
				bool isRest = _rest != null;
				session.AddValue("IsRest", _rest != null);
				if(!isRest)
				{
					session.AddValue("CardsTook", _cardsTook);
					_player.Hand.SaveState(session, "P");
				}
			}
			else
			{
				_player.SaveState(session);
				_enemy.SaveState(session);
				
				session.AddValue("BattleState", (int)_battleState);
				session.AddValue("IsRaining", _isRaining);
			}
		}
	}

	/// <summary>
	/// Mirrors SaveState and must read the same keys. A finished battle rebuilds only the
	/// background and replays Win or Loose. Preparation goes through LoadBattle and then restores
	/// the hand. A running battle rebuilds the GUI in the same order as StartBattle, then loads
	/// both armies.
	/// </summary>
	public void LoadState(GameSession session)
	{
		_battleEnded = (bool)session.StateValues["BattleEnded"].Value;
		if(_battleEnded)
		{
			_region = GameSession.Current.World.Regions[(int)session.StateValues["Region"].Value];
			_forcedInvasion = (bool)session.StateValues["ForcedInvasion"].Value;
			LoadBattleGUI(true);
			if((bool)session.StateValues["BattleResult"].Value)
				Win();
			else
				Loose();
			return;
		}
		
		_isManage = (bool)session.StateValues["IsManage"].Value;
		if(_isManage)
		{
			LoadManage();
			
			_cards.Factions.SetSelection((int)session.StateValues["Faction"].Value);
			_cards.CardsMenu.SetSelection((int)session.StateValues["Card"].Value);
		}
		else
		{
			_region = GameSession.Current.World.Regions[(int)session.StateValues["Region"].Value];
			_enemyRegion = GameSession.Current.World.Regions[(int)session.StateValues["EnemyRegion"].Value];
			_isBattle = (bool)session.StateValues["IsBattle"].Value;
			_forcedInvasion = (bool)session.StateValues["ForcedInvasion"].Value;
			if(!_isBattle)
			{
				LoadBattle(_region, _forcedInvasion, _enemyRegion);
				_cards.Factions.SetSelection((int)session.StateValues["Faction"].Value);
				_cards.CardsMenu.SetSelection((int)session.StateValues["Card"].Value);
				if(!(bool)session.StateValues["IsRest"].Value)
				{
					CardsTook = (int)session.StateValues["CardsTook"].Value;
					_player.Hand.LoadState(session, "P");
					
					_player.HandView.SetCardsDragHandler(OnCardDrag);
					_player.HandView.SetCardsDropHandler(OnCardHandDrop);
					
					_player.Hand.SetCardsPlayHandler(Card.OnCardPlay);
					for(int i = 0; i < _player.Hand.Cards.Count; ++i)
					{
						// The new picker has full reputation, so each restored hand card's cost is
						// subtracted again before availability is recalculated.
						_cards.Reputation[_player.Hand.Cards[i].Data.Faction] -= _player.Hand.Cards[i].Data.Cost;
					}
					_cards.RecalculateCardsAvailability();
					_cards.UpdateReputation(_cards.Factions.SelectedId);
				}
			}
			else
			{
				LoadBattleGUI();
				LoadHeroes();
				// The enemy hand is not generated here; _enemy.LoadState fills it from the session
				// afterwards.
				LoadEnemyHand(false);
				LoadEnemyParty();
				LoadPlayerHand();
				LoadPlayerParty();
				
				// The exit control is skipped during the home-invasion tutorial, which shows the
				// menu button instead.
				if (!Player.RealPlayer.HomeInvasionTutorialEnabled)
				{
					LoadExitControl();
				}
				else
				{
					Gameplay.Instance.ShowMenuButton();
				}
				
				_player.HandView.SetMode(true);
				_player.HandView.transform.Translate(0f, BATTLE_HAND_OFFSET, 0f);
				
				_player.LoadState(session);
				_enemy.LoadState(session);
				
				_player.Hand.SetCardsPlayHandler(Card.OnCardPlay);
				
				_player.HandView.SetCardsDragHandler(OnCardDrag);
				_player.HandView.SetCardsDropHandler(OnCardPlayDrop);
				_player.HandView.SetCardsTapHandler(OnCardViewTap);
				
				_enemy.Hand.SetCardsPlayHandler(Card.OnCardPlay);
				
				// Restored party cards have their inborn death handlers re-activated against the
				// opposing army, and their views get the battle handlers that CardZoneChangedEvent
				// would have set.
				_player.Party.ActivateInbornDeathHandlers(_enemy);
				_player.PartyView.SetCardsDragHandler(OnCardHitDrag);
				_player.PartyView.SetCardsDropHandler(OnCardHitDrop);
				_player.PartyView.SetCardsTapHandler(OnCardViewTap);
				
				_enemy.Party.ActivateInbornDeathHandlers(_player);
				_enemy.PartyView.SetCardsTapHandler(OnCardViewTap);
				
				battleState = (BattleState)session.StateValues["BattleState"].Value;
				if(battleState == BattleState.EnemyTurn)
				{
					// Restoring into the enemy turn gives a 1.5 s pause before the AI acts.
					_enemyTurnDelay = 1.5f;
					_powerBar.IsPlayer(false, _enemy.Power, true);
				}
				
				_isRaining = (bool)session.StateValues["IsRaining"].Value;
				if(_isRaining)
					Gameplay.Instance.StartCataclysmEffect();
			}	
		}
	}

	// IBackCatcher

	public Action OnBackButtonPressed
	{
		// No back action while locked or in a forced invasion. In battle, back toggles the exit
		// control and keeps input locked until it finishes. Otherwise it locks and leaves for the
		// map.
		get
		{
			if (IsLocked || _forcedInvasion)
				return null;
			if(_isBattle)
				return delegate()
				{
					IsLocked = true;
					_exitControl.OpenOrClose(delegate()
					{
						IsLocked = false;
					});
				};
			return delegate()
			{
				IsLocked = true;
				Help.ExitToMap();
			};
		}
	}
	
	// Tutorial
	
	private void ShowCurrentTutorial()
	{
		// Only for the war tutorial outside home invasion. Picker interaction and both buttons are
		// disabled first, then each step re-enables just what it needs.
		if(Player.RealPlayer.HomeInvasionTutorialEnabled)
			return;

		if(!Player.RealPlayer.WarTutorialEnabled)
			return;
		
		_cards.Factions.UserInteractive = false;
		_cards.CardsMenu.UserInteractive = false;
		_cards.PanOnCardsEnabled(false);
		if(_startBattle != null)
			_startBattle.State = KButton.States.Disabled;
		Gameplay.Instance.CentralButton.State = KButton.States.Disabled;
		QuestControl.Instance.HideButton();
		
		switch(Player.RealPlayer.WarTutorialStep)
		{
			// Step 0 queues the intro steps and points at the cards menu; tapping a card and
			// closing its dialog advances to step 1.
			case 0:
				TutorialControl.Instance.AddStep(22);
				TutorialControl.Instance.AddStep(32);
				TutorialControl.Instance.AddStep(33);
				TutorialControl.Instance.AddStep(62);
				TutorialControl.Instance.AddStep(25, _cards.CardsMenu.transform.position.Translate(0f, 60f, 0f), true);
				break;
			// Steps 1 and 3 allow panning and show a drag from the cards menu to the hand; the
			// matching picker drop advances the step.
			case 1:
				_cards.PanOnCardsEnabled(true);
				
				TutorialControl.Instance.AddStep(24, delegate()
				{
					TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, 60f, 0f), 3, true);
				}, 
				delegate()
				{
					TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, -40f, 0f), _player.HandView.transform.position, -1, false);
				});
				break;
			case 2:
				_startBattle.State = KButton.States.Disabled; // if you wand to add faction
				
				_cards.Factions.UserInteractive = true;
				_cards.PanOnCardsEnabled(false);
				
				TutorialControl.Instance.AddStep(26, _cards.Factions.transform.position.Translate(180f, -40f, 0f));
				// The handler stays subscribed after it fires. Checking the step keeps later
				// faction changes from restarting step 3.
				_cards.Factions.SelectedChanged +=  delegate(KGUI selected, int idx)
				{
					if(Player.RealPlayer.WarTutorialStep == 2)
					{
						TutorialHand.DestroyHand();
						Player.RealPlayer.WarTutorialStep = 3;
						ShowCurrentTutorial();
					}
				};
				break;
			case 3:
				_cards.PanOnCardsEnabled(true);
				_cards.Factions.UserInteractive = false;
				
				TutorialControl.Instance.AddStep(27, delegate()
				{
					TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, 40f, 0f), 3, true);
				}, 
				delegate()
				{
					TutorialHand.ShowHand(_cards.CardsMenu.transform.position.Translate(0f, -40f, 0f), _player.HandView.transform.position, 1, false);
				});
				break;
			// Step 4 re-enables the whole picker and the attack button; pressing it advances to
			// step 5 and shows step 29.
			case 4:
				_cards.PanOnCardsEnabled(true);
				_cards.CardsMenu.UserInteractive = true;
				_cards.Factions.UserInteractive = true;
				_startBattle.State = KButton.States.Normal;
				TutorialControl.Instance.AddStep(28);
				break;
			default: break;
		}
	}
}
