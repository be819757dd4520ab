/*
 * Builds a picker that shows six home-region factions in one carousel above a carousel of card
 * views, and swaps the card list when the faction selection changes. Load creates one list of card
 * views per faction, a row of reputation marks and arrow sprites. UpdateCardsView shows only the
 * selected faction's views and hands them to CardsMenu. Reputation holds each faction's remaining
 * reputation, which decides card availability and the mark rows. Every other public method indexes
 * _cards or the menus, so Load must run first.
 */
using UnityEngine;
using TouchScript.Gestures.Simple;
using System.Collections.Generic;

public class CardPicker : KGUI
{
	const float CARDS_MARGIN = 180;
	
	Region _region;
	/// <summary>
	/// One list per faction position, parallel to _region.Factions and the Factions children; Load
	/// puts the faction's own view (loaded from the Faction, not a Card) first.
	/// </summary>
	List<CardView>[] _cards;
	KText _repLeft;
	KText _repSpent;
	KSprite _left;
	KSprite _right;
	
	public CarrouselMenu Factions;
	public CarrouselListBox CardsMenu;
	/// <summary>
	/// Remaining reputation per faction position; IsCardAvailable indexes it by faction.Id, so it
	/// relies on Id matching the position.
	/// </summary>
	public int[] Reputation;
	
	public override void Load()
	{
		_region = GameSession.Current.World.Home;
		// Fixed at six, so the home region must have at least six factions.
		Reputation = new int[6];
		for(int i = 0; i < Reputation.Length; ++i)
		{
			Reputation[i] = GetFactionReputation(_region.Factions[i]);
		}
		
		Factions = new GameObject("Factions").AddComponent<CarrouselMenu>();
		Factions.transform.parent = transform;
		Factions.transform.localPosition = new Vector3(0, 150, 0);
		Factions.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
		Factions.DistanceStep = CARDS_MARGIN;
		Factions.ScaleStep = 0.2f;
		Factions.ScaleToAlpha = 1.56f;
		Factions.MaxScale = 0.8f;
		FactionButton[] children = new FactionButton[6];
		for(int i = 0; i < 6; ++i)
		{
			FactionButton fb = new GameObject(i.ToString()).AddComponent<FactionButton>();
			fb.StatusAnimations = false;
			fb.Load(_region.Factions[i]);
			fb.ColorAffectOnIcon = true;
			fb.State = KButton.States.Disabled;
			children[i] = fb;
		}
		Factions.AddChilds(children);
		
		_cards = new List<CardView>[6];
		for(int i = 0; i < _cards.Length; ++i)
		{
			FactionButton factionButton = Factions[i] as FactionButton;
			List<Card> availableCards = new List<Card>();
			for(int j = 0; j < factionButton.Faction.Cards.Count; ++j)
			{
				// Locked cards are left out, and each kept card is wrapped in a new Card.
				if(!factionButton.Faction.Cards[j].Locked)
				{
					availableCards.Add(new Card(factionButton.Faction.Cards[j]));
				}
			}
			
			// One extra slot for the faction view added before the cards.
			_cards[i] = new List<CardView>(availableCards.Count + 1);
			CardView buyView = new GameObject("BuyCard").AddComponent<CardView>();
			buyView.transform.parent = transform;
			buyView.Load(factionButton.Faction, false);
			_cards[i].Add(buyView);
			for(int j = 0; j < availableCards.Count; ++j)
			{
				CardView cardView = availableCards[j]
					.CreateView(false, IsCardAvailable(availableCards[j], factionButton.Faction));
				cardView.transform.parent = transform;
				_cards[i].Add(cardView);
			}
		}
		
		
		CardsMenu = new GameObject("Cards").AddComponent<CarrouselListBox>();
		CardsMenu.transform.parent = transform;
		CardsMenu.transform.localPosition = new Vector3(0, -110, 0);
		CardsMenu.ColliderSize = new Vector2(Help.TargetScreenSize.x, 200);
		CardsMenu.DistanceStep = 170;
		CardsMenu.ScaleStep = 0;
		CardsMenu.ScaleToAlpha = 0;
		CardsMenu.ChildsZMargin = -1;
		
		// The card list follows the button's Faction.Id while the marks follow the carousel index;
		// they agree only when Ids match positions.
		Factions.SelectedChanged += delegate(KGUI selected, int idx) {
			FactionButton factionButton = selected as FactionButton;
			UpdateCardsView(factionButton.Faction.Id);
			UpdateReputation(idx);
		};
		
		// Faction 0 is shown first, matching UpdateReputation(0) below and AnimateIn.
		UpdateCardsView(0);
		CardsMenu.Start();
		
		_left = new GameObject("Left").AddComponent<KSprite>();
		_left.transform.parent = transform;
		_left.transform.localPosition = new Vector3(-265, 150, -0.1f);
		_left.Color = Palette.WhiteTransparent;
		_left.Load("Atlases/Gameplay/Gameplay", "ArrowLeft");
		
		_right = new GameObject("Right").AddComponent<KSprite>();
		_right.transform.parent = transform;
		_right.transform.localPosition = new Vector3(265, 150, -0.1f);
		_right.Color = Palette.WhiteTransparent;
		_right.Load("Atlases/Gameplay/Gameplay", "ArrowRight");
		
		_repLeft = new GameObject("RepLeft").AddComponent<KText>();
		_repLeft.transform.parent = transform;
		_repLeft.FontPath = "Fonts/Rodchenko";
		_repLeft.FontSize = 40;
		_repLeft.Color = Color.black;
		_repLeft.Load();
		
		_repSpent = new GameObject("RepSpent").AddComponent<KText>();
		_repSpent.transform.parent = transform;
		_repSpent.FontPath = "Fonts/Rodchenko";
		_repSpent.FontSize = 40;
		_repSpent.Color = Palette.MiddleGray;
		_repSpent.Load();
		
		UpdateReputation(0);
		
		base.Load();
	}
	
	/// <summary>
	/// Resets each card's level from its data and copies level, HP and ATK to the view, then adds
	/// views for unlocked card types not yet present. If anything was added, it re-sorts and
	/// rebuilds the visible list.
	/// </summary>
	public void UpdateCards()
	{
		bool newCardAdded = false;
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(_cards[i][j].Card == null)
					continue;
				
				CardView cardView = _cards[i][j];
				cardView.Card.Level = cardView.Card.Data.Level;
				cardView.Card.Reset();
				cardView.Level = cardView.Card.Level;
				cardView.HP = cardView.Card.HP;
				cardView.ATK = cardView.Card.ATK;
			}
			
			bool newCardLocal = false;
			Faction faction = (Factions[i] as FactionButton).Faction;
			for(int j = 0; j < faction.Cards.Count; ++j)
			{
				if(faction.Cards[j].Locked)
				{
					continue;
				}
				
				bool found = false;
				for(int k = 0; k < _cards[i].Count; ++k)
				{
					if(_cards[i][k].Card == null)
						continue;
					
					// Matching is by card type, so each type gets at most one view per faction.
					if(_cards[i][k].Card.Data.Type == faction.Cards[j].Type)
					{
						found = true;
						break;
					}
				}
				
				if(!found)
				{
					newCardLocal = true;
					Card card = new Card(faction.Cards[j]);
					CardView cardView = card.CreateView(false, IsCardAvailable(card, faction));
					cardView.transform.parent = transform;
					_cards[i].Add(cardView);
				}
			}
			
			if(newCardLocal)
			{
				// Views with no Card go first, then cards by descending cost, e.g. costs 1, 3, 2
				// become 3, 2, 1.
				_cards[i].Sort(delegate(CardView a, CardView b) {
					if(a.Card == null)
						return -1;
					if(b.Card == null)
						return 1;
					if(a.Card.Data.Cost > b.Card.Data.Cost)
						return -1;
					else if(a.Card.Data.Cost < b.Card.Data.Cost)
						return 1;
					else
						return 0;
				});
				
				newCardAdded = true;
			}
		}
		
		if(newCardAdded)
			UpdateCardsView(Factions.SelectedId);
	}
	
	/// <summary>
	/// A card is playable only when the faction is not jailed, has no active war trouble and its
	/// cost fits the remaining reputation; cost 4 with Reputation 3 gives false.
	/// </summary>
	bool IsCardAvailable(Card card, Faction faction)
	{
		return faction.Jailed <= 0 &&
			!(faction.ActiveTrouble != null && faction.ActiveTrouble.Type == FactionTrouble.Types.War) && //faction on war scenario
			card.Data.Cost <= Reputation[faction.Id]; //too expensive
	}
	
	/// <summary>
	/// Views without a SimplePanGesture are skipped.
	/// </summary>
	public void PanOnCardsEnabled(bool enabled)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				SimplePanGesture panGesture = _cards[i][j].GetComponent<SimplePanGesture>();
				if(panGesture != null)
				{
					panGesture.enabled = enabled;
				}
			}
		}
	}
	
	/// <summary>
	/// Activates only the given faction's views and deactivates all others before refilling
	/// CardsMenu.
	/// </summary>
	void UpdateCardsView(int activeFactionId)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				_cards[i][j].gameObject.SetActive(i == activeFactionId);
			}
		}
		
		CardsMenu.Clear(false, transform);
		CardsMenu.AddChilds(_cards[activeFactionId].ToArray());
		// Selects the second-to-last entry, e.g. index 2 when the list holds the faction view plus
		// three cards.
		CardsMenu.SetSelection(_cards[activeFactionId].Count - 2);
		CardsMenu.CorrectSelection();
	}
	
	int GetFactionReputation(Faction faction)
	{
		if(Alpha.Player.RealPlayer.WarTutorialEnabled)
		{
			// During the war tutorial every faction counts as having 7 reputation, both for the
			// starting values and the spent count.
			return 7;
		}
		return faction.Reputation;
	}
	
	/// <summary>
	/// Draws one X per remaining point in black and one X per spent point in gray. With base 5 and
	/// Reputation 3 this gives "XXX" and "XX".
	/// </summary>
	public void UpdateReputation(int selected)
	{
		string reps = string.Empty;
		for(int i = 0; i < Reputation[selected]; ++i)
		{
			reps += "X";
		}
		
		_repLeft.Text = reps;
		_repLeft.transform.localPosition = new Vector3(0, 45, -4);
		
		reps = string.Empty;
		for(int i = 0; i < GetFactionReputation(_region.Factions[selected]) - Reputation[selected]; ++i)
		{
			reps += "X";
		}
		
		_repSpent.Text = reps;
		_repSpent.transform.localPosition = new Vector3(0, 45, -4);
		
		// Both texts start at x = 0; the remaining row moves left by half the spent row's width,
		// and the spent row moves right by half the remaining row's width plus 1.
		_repLeft.transform.Translate(_repSpent.Size.x * -0.5f, 0, 0);
		_repSpent.transform.Translate(_repLeft.Size.x * 0.5f + 1f, 0, 0);
	}
	
	/// <summary>
	/// With add false the handler replaces any existing one on every view of every faction; with
	/// add true it is appended. The three setters below follow the same rule.
	/// </summary>
	public void SetCardsTap(CardInputHandler action, bool add = false)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(add)
				{
					_cards[i][j].OnTap += action;
					continue;
				}
				
				_cards[i][j].OnTap = action;
			}
		}
	}
	
	public void SetCardsDrag(CardInputHandler action, bool @add = false)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(add)
				{
					_cards[i][j].OnDrag += action;
					continue;
				}
				
				_cards[i][j].OnDrag = action;
			}
		}
	}
	
	public void SetCardsDrop(CardInputHandler action, bool @add = false)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(add)
				{
					_cards[i][j].OnDrop += action;
					continue;
				}
				
				_cards[i][j].OnDrop = action;
			}
		}
	}
	
	public void SetCardsDragFailed(CardInputHandler action, bool add = false)
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(add)
				{
					_cards[i][j].OnDragFailed += action;
					continue;
				}
				
				_cards[i][j].OnDragFailed = action;
			}
		}
	}
	
	public void RecalculateCardsAvailability()
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			RecalculateCardsAvailability(i);
		}
	}
	
	/// <summary>
	/// The parameter is a faction position; the faction is read from the current session's home
	/// region rather than _region.
	/// </summary>
	public void RecalculateCardsAvailability(int faction)
	{
		for(int i = 0; i < _cards[faction].Count; ++i)
		{
			if(_cards[faction][i].Card != null)
			{
				_cards[faction][i].SetAvailability(IsCardAvailable(_cards[faction][i].Card, GameSession.Current.World.Home.Factions[faction]));
			}
		}
	}
	
	/// <summary>
	/// Animates only faction 0's views, last to first, each 0.1 later. With four views the delays
	/// are 0.4 to 0.7, the marks 0.8, and the returned end time 0.9.
	/// </summary>
	public float AnimateIn()
	{
		float time = 0.3f;
		Animations.HorizontalFlipIn(Factions);
		for(int i = _cards[0].Count - 1; i >= 0; --i)
		{
			Animations.VerticalFlipIn(_cards[0][i], time += 0.1f);
		}
		Animations.HorizontalFlipIn(_repLeft, time += 0.1f);
		Animations.HorizontalFlipIn(_repSpent, time);
		
		Animations.ApplyColor(_left, Palette.MiddleGray, time);
		Animations.ApplyColor(_right, Palette.MiddleGray, time);
		
		return time += 0.1f;
	}
	
	/// <summary>
	/// Reverses AnimateIn for the selected faction. With four views the marks start at 0.1, cards
	/// at 0.2 to 0.5, and the faction flip carries the callback at 0.5, which is also returned.
	/// </summary>
	public float AnimateOut(System.Action callback = null)
	{
		float time = 0;
		Animations.ApplyColor(_left, Palette.WhiteTransparent, time);
		Animations.ApplyColor(_right, Palette.WhiteTransparent, time);
		
		Animations.HorizontalFlipOut(_repLeft, time += 0.1f);
		Animations.HorizontalFlipOut(_repSpent, time);
		for(int i = 0; i < _cards[Factions.SelectedId].Count; ++i)
		{
			Animations.VerticalFlipOut(_cards[Factions.SelectedId][i], time += 0.1f);
		}
		Animations.HorizontalFlipOut(Factions, time, callback);
		
		return time;
	}
	
	/// <summary>
	/// Views are parented to this object but hidden ones still live in _cards, so every faction's
	/// views are destroyed explicitly; entries that compare equal to null are skipped.
	/// </summary>
	protected override void OnDestroy()
	{
		for(int i = 0; i < _cards.Length; ++i)
		{
			for(int j = 0; j < _cards[i].Count; ++j)
			{
				if(_cards[i][j] != null)
				{
					Destroy(_cards[i][j].gameObject);
				}
			}
		}
		
		base.OnDestroy();
	}
}
