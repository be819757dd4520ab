#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Alpha;

using UnityEngine;
using Random = UnityEngine.Random;

#endregion

/// <summary>
/// Shows an overlay of reward cards that the player opens one by one or all at once. Create adds
/// the component. One of the Load overloads, or LoadState, fills _cards and _statuses, two parallel
/// lists that share the same indices. Show then lays the cards out. A card opens either by a tap,
/// through OnCardTapped and UnitUpgradeDialog, or through the "open all" button handled by
/// OpenAllCardsHandler. Each opened card swaps its view for one built by CreateOpenedView. Once no
/// card is Closed, the button turns into OK, and Close reports the result to the beforeClose
/// handler, restores the quest button and removes the overlay.
/// </summary>
public class CardsSplashController : MonoBehaviour, IGameState
{
	#region Types

    /// <summary>
    /// Closed is the only value AllOpened counts as unopened, and NewCard and LevelUp add a label
    /// and flames to the opened view. Statuses are saved as ints, so reordering the members changes
    /// how saved sessions read back.
    /// </summary>
    enum CardStatus
    {
        Closed,
        Opened,
        NewCard,
        LevelUp
    }

	#endregion

	#region Constants

	#endregion

	#region Variables Declaration

	/// <summary>
	/// Candidate cards for each faction id, without tokens or promos. GetRandomCardData removes
	/// every card it picks, so one controller never draws the same card twice and a faction's pool
	/// can run dry.
	/// </summary>
	readonly Dictionary<int, List<CardData>> _cardsDataCache = new Dictionary<int, List<CardData>>();

    KSlicedSprite _back;
	List<CardView> _cards;
	List<CardStatus> _statuses;

    /// <summary>
    /// Called at most once, from Close, which then clears it.
    /// </summary>
    DialogHandler _beforeClose;
    /// <summary>
    /// Whether the quest button was visible when Show ran, so that Close can show it again.
    /// </summary>
    bool _questControlVisible;

    KSlicedButton _button;

	#endregion

	#region Events

    private bool AllOpened
    {
        get
        {
            // Returns true for an empty list.
            for (int i = 0; i < _statuses.Count; i++)
            {
                if (_statuses[i] == CardStatus.Closed) { return false; }
            }

            return true;
        }
    }

	#endregion

	#region Functions

    public static CardsSplashController Create()
    {
        return new GameObject("CardsSplashController").AddComponent<CardsSplashController>();
    }

	bool GetRandomCardData(int factionId, out CardData data)
	{
		List<CardData> allCards;

		if (!_cardsDataCache.TryGetValue(factionId, out allCards))
		{
	        allCards = CardsLibrary.Cards.Where(c => (c.Faction == factionId) && !c.IsToken && !c.IsPromo).ToList();
			_cardsDataCache.Add(factionId, allCards);
		}

		// An empty pool yields a default CardData and false, and callers then skip the card.
		if (allCards.Count == 0)
		{
			data = new CardData();
			return false;
		}

        var r = Help.Random.Next(allCards.Count);
		data = allCards[r];
		allCards.RemoveAt(r);
		return true;
	}

	CardView CreateRandomCard(Faction faction = null)
	{
		// With no faction given, one of the home world's factions is picked at random for each
		// card.
		if (faction == null) { faction = GameSession.Current.World.Home.Factions[Help.Random.Next(GameSession.Current.World.Home.Factions.Length)]; }

		CardData data;
		if (!GetRandomCardData(faction.Id, out data)) { return null; }

		return CreateCardView(data, faction);
	}

	CardView CreateCardView(CardData data, Faction faction = null)
	{
		// Uses data.Faction directly as an index into the Factions array.
		if (faction == null) { faction = GameSession.Current.World.Home.Factions[data.Faction]; }

		var cardView = new GameObject("card").AddComponent<CardView>();
		cardView.Card = new Card(data);
		cardView.Load(faction, true);
		cardView.OnTap += OnCardTapped;
		return cardView;
	}

	/// <summary>
	/// Single-card case: a random card of the faction takes the place of the given view at the same
	/// world position, and the given view is destroyed. If the faction's pool is empty, _cards
	/// stays empty and Show closes at once with Cancel.
	/// </summary>
	public void Load(CardView cardView, Faction faction)
	{
		_cards = new List<CardView>(1);
		_statuses = new List<CardStatus>(1) { CardStatus.Closed };

		// Load card
		var card = CreateRandomCard(faction);
		if (card != null)
		{
			_cards.Add(card);

			transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -18);
			card.Layer = 9;
			card.transform.parent = transform;
			// Copies the world position first, then changes only the local z, so x and y still
			// match the old view.
			card.transform.position = cardView.transform.position;
			var o = card.transform.localPosition;
			o.z = -0.1f;
			card.transform.localPosition = o;
			Destroy(cardView.gameObject);
		}

		Load();
	}

	/// <summary>
	/// Draws up to five random cards and adds the reward card, which is looked up by the enum's int
	/// value. That makes at most six cards, which fits the six-slot layout in ShowSeveral.
	/// </summary>
	public void Load(Card.Type reward)
	{
		_cards = new List<CardView>(6);
		_statuses = new List<CardStatus>(6);

		// Load cards
		for (var i = 0; i < 5; i++)
		{
			var card = CreateRandomCard();
			if (card != null)
			{
				_cards.Add(card);
				_statuses.Add(CardStatus.Closed);
			}
		}

		// Show promo card
		_cards.Add(CreateCardView(CardsLibrary.Cards[(int)reward]));
		_statuses.Add(CardStatus.Closed);

		Load();
	}

	/// <summary>
	/// Cards are skipped when a pool runs out, so fewer than cardsCount may be shown. Exactly ten
	/// cards get the grid layout.
	/// </summary>
	public void Load(int cardsCount)
	{
		_cards = new List<CardView>(cardsCount);
		_statuses = new List<CardStatus>(cardsCount);
		// Load cards
		for (var i = 0; i < cardsCount; i++)
		{
			var card = CreateRandomCard();
			if (card != null)
			{
				_cards.Add(card);
				_statuses.Add(CardStatus.Closed);
			}
		}

		Load();
	}

	void Load()
	{
		transform.position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -18);

		// The background and the button exist only when there are several cards. A single card
		// closes through OnCardTapped instead.
		if (_cards.Count > 1)
		{
			_back = new GameObject("Background").AddComponent<KSlicedSprite>();
			_back.Load("Atlases/Dialogs/Dialogs", "RedBack");
			_back.Size = Help.TargetScreenSize;
			_back.Color = Palette.WhiteTransparent;
			_back.transform.parent = transform;
			_back.transform.localPosition = Vector3.zero;

			_back.gameObject.AddComponent<BoxCollider2D>();
			_back.gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
			LoadButton();
		}
	}

	void LoadButton(bool forceOk = false)
	{
	    // The button is parented to _back, so it can only be built after the background.
	    _button = new GameObject("Button").AddComponent<KSlicedButton>();
        _button.transform.parent = _back.transform;
        _button.transform.localPosition = new Vector3(0, -505, -0.05f);
        _button.CollectionPath = "Atlases/Gameplay/Gameplay";
        _button.NormalSpritePath = "Rect";
        _button.FontPath = "Fonts/Rodchenko";
        _button.FontSize = 34;
        _button.NormalColor = Palette.MoneyGreen;
        _button.DisabledColor = Palette.MoneyGreen;
        _button.TextColor = Color.black;
        _button.Text = LangLibrary.GetText("Cards.OpenAll");
        _button.Load();
        _button.Size = _button.Label.Size + new Vector2(60, 50);
        _button.OnPressed += OpenAllCardsHandler;

        // Switches straight to OK when nothing is left to open, for example after restoring a
        // session in which every card was already opened.
        if (forceOk || AllOpened) { ShowOkButton(); }
	}

    void OpenAllCardsHandler(object sender, EventArgs e)
    {
        // Touch stays off until the last flip finishes and sees AllOpened.
        SceneController.Instance.TouchEnabled = false;

        _button.State = KButton.States.Disabled;
        Animations.HorizontalFlipOut(_button);

        float delay = 0;
        for (var i = 0; i < _cards.Count; i++)
        {
            // Cards that are already open are skipped and add no delay, so the flips start at 0.7,
            // 1.4, 2.1 s and so on, counting only the closed cards.
            if (_statuses[i] != CardStatus.Closed) { continue; }

            delay += 0.7f;

            // A fresh copy is needed because a for-loop variable is shared by every closure
            // created in the loop.
            var idx = i;
            Animations.VerticalFlipOut(_cards[idx], delay, "Audio/SFX/card_flip", () =>
            {
                var status = CardStatus.Opened;
                var card = _cards[idx].Card;
                // Level 0 means the card is locked, so it is unlocked and marked NewCard. Below
                // the last level a copy is counted, and once Collected reaches Level the card
                // levels up; for example, Level 2 with Collected 1 becomes Level 3 with Collected
                // 0. Reaching level 2 counts toward Researcher.
                if (card.Data.Level == 0)
                {
                    card.Data.Unlock();

                    status = CardStatus.NewCard;
                }
                else if (card.Data.Level < card.Data.HP.Length)
                {
                    card.Data.Collected++;

                    if (card.Data.Collected >= card.Data.Level)
                    {
                        // Raises both the Card's level and the data's level so they stay in step.
                        card.Level++;
                        card.Data.Level++;
                        card.Data.Collected = 0;
                        status = CardStatus.LevelUp;

                        if (card.Data.Level == 2) { AchievementProgress.IncreaseBy("Researcher", 1); }
                    }
                }

                // The opened view takes the closed view's transform and its slot in the list, so
                // the indices stay aligned with _statuses.
                var cardView = CreateOpenedView(card, status);
                cardView.transform.parent = _cards[idx].transform.parent;
                cardView.transform.position = _cards[idx].transform.position;
                cardView.transform.rotation = _cards[idx].transform.rotation;

                Destroy(_cards[idx].gameObject);
                _cards[idx] = cardView;
                _statuses[idx] = status;

                Animations.VerticalFlipIn(cardView);
                
                // Only the flip that leaves no card closed turns the button back on as OK and
                // re-enables touch.
                if (AllOpened)
                {
                    _button.State = KButton.States.Normal;
                    ShowOkButton();
                    SceneController.Instance.TouchEnabled = true;

                    Animations.HorizontalFlipIn(_button, 1);
                }
            });
        }
    }

    private void ShowOkButton()
    {
        _button.Text = "OK";
        _button.Size = new Vector2(200, 60);
        _button.OnPressed -= OpenAllCardsHandler;
        // From here on, a press closes the overlay with Positive instead of opening cards.
        _button.OnPressed += (s, args) => Close(DialogResult.Positive);
    }

    public void Show(bool animate = true, DialogHandler beforeClose = null)
    {
        // Stored before the empty check, so an empty overlay still reports Cancel to the handler.
        _beforeClose = beforeClose;
        
        if (_cards == null || (_cards.Count == 0)) { Close(DialogResult.Cancel, false); return; }

        _questControlVisible = QuestControl.Instance.ButtonVisible;
        QuestControl.Instance.HideButton(animate);
        if (_cards.Count == 1) { ShowOne(animate); }
        else { ShowSeveral(animate); }

        if (_back != null)
        {
            // Fades the background in from WhiteTransparent to opaque.
            if (animate) { _back.RunAction(new ActionOpacityTo(1, 0.5f)); }
            else { _back.Color = Color.white; }
        }

        if (_button != null) { Animations.HorizontalFlipIn(_button, 0.8f); }
    }

    /// <summary>
    /// Animated: the card flies to the centre while pulsing to 1.3 scale and back over 0.5 s, then
    /// it is treated as tapped. Not animated: a closed card is placed 0.6 of the screen height
    /// below the centre and tapped at once, while an already opened card closes the overlay with
    /// Negative.
    /// </summary>
    private void ShowOne(bool animate)
    {
        var card = _cards[0];
        card.transform.parent = transform;

        if (!animate)
        {
            if (_statuses[0] == CardStatus.Closed)
            {
                card.transform.localPosition = new Vector3(0, -Help.TargetScreenSize.y * 0.6f, -0.1f);
                card.Layer = LayerMask.NameToLayer("Default");

                OnCardTapped(card, Vector3.zero, Vector2.zero);
            }
            else { Close(DialogResult.Negative); }
            return;
        }

        card.ActionsLocalMode = true;
        card.RunAction(new ActionSequence(new ActionEaseExponentialOut(
                new ActionUnion(new ActionPositionTo(new Vector3(0, 0, -0.1f), 0.5f),
                    new ActionSequence(new ActionScaleTo(1.3f, 0.25f), new ActionScaleTo(1, 0.25f)))),
                new ActionCallFunc(t =>
                {
                    card.Layer = LayerMask.NameToLayer("Default");
                    card.ActionsLocalMode = false;

                    OnCardTapped(card, Vector3.zero, Vector2.zero);
            })));
    }

    private void ShowSeveral(bool animate)
    {
        // Ten cards use a 2-3-3-2 grid; any other count uses six scattered slots, indexed by each
        // card's position in the list.
        Vector2[] positions = _cards.Count == 10
            ? new[]
            {
                new Vector2(-100, 410), new Vector2(100, 410), new Vector2(-200, 155), new Vector2(0, 155),
                new Vector2(200, 155), new Vector2(-200, -90), new Vector2(0, -90), new Vector2(200, -90),
                new Vector2(-100, -340), new Vector2(100, -340)
            }
            : new[]
            {
                new Vector2(-130, 300), new Vector2(170, 270), new Vector2(210, -30), new Vector2(-30, -230),
                new Vector2(-210, 10), new Vector2(0, 50)
            };

        for (var i = 0; i < _cards.Count; i++)
        {
            var card = _cards[i];
            card.transform.parent = transform;

            // Adds up to ±10 units of jitter and ±5 degrees of tilt, so the cards look dealt by
            // hand.
            var pos = new Vector3(
                positions[i].x + Random.Range(-10f, 10f),
                positions[i].y + Random.Range(-10f, 10f), -0.1f);
            var rot = Quaternion.Euler(0, 0, Random.Range(-5f, 5f));

            if (animate)
            {
                card.transform.localPosition = new Vector3(0, -Help.TargetScreenSize.y * 0.6f, -0.1f);
                card.transform.localRotation = rot;

                card.ActionsLocalMode = true;
                // Staggered start of 0.3 + 0.04·i seconds, so card 5 leaves at 0.5 s, spinning one
                // full turn as it flies up from below the screen.
                card.RunAction(new ActionSequence(new ActionDelay(0.3f + 0.04f * i),
                    new ActionEaseExponentialOut(new ActionUnion(new ActionPositionTo(pos, 0.5f), new ActionRotateBy(new Vector3(0, 0, -360), 0.5f))),
                    new ActionCallFunc(t => { t.ActionsLocalMode = false; })));
            }
            else
            {
                card.transform.localPosition = pos;
                card.transform.localRotation = rot;
            }
        }
    }

    /// <summary>
    /// NewCard and LevelUp views get a label that fades in and flames; the LevelUp flames are
    /// green. A tap on any opened view shows its UnitUpgradeDialog.
    /// </summary>
    private CardView CreateOpenedView(Card card, CardStatus status)
    {
        var cardView = card.CreateView(false, true);

        if (status != CardStatus.Opened)
        {
            var txt = new GameObject("Status").AddComponent<KText>();
            txt.transform.parent = cardView.transform;
            txt.transform.localPosition = new Vector3(0, -100, -4);
            txt.transform.rotation = new Quaternion();
            txt.FontPath = "Fonts/Rodchenko";
            txt.Color = Palette.WhiteTransparent;
            txt.FontSize = 26;
            txt.Text = LangLibrary.GetText(status == CardStatus.NewCard ? "Cards.NewCard" : "Cards.NewLevel");
            txt.Load();
            txt.RunAction(new ActionColorTo(Color.white, 0.7f));

            var flames = (Instantiate(Resources.Load<GameObject>("Particles/CardFlames")) as GameObject).GetComponent<CardFlames>();
            flames.transform.parent = cardView.transform;
            flames.transform.localPosition = new Vector3(0, 0, 0.01f);

            if (status == CardStatus.LevelUp) { flames.Color = Palette.MoneyGreen; }
        }

        cardView.OnTap += (c, d, s) => SceneController.Instance.DialogsPool.ShowDialog(UnitUpgradeDialog.Show(c, null, true));
        return cardView;
    }

    private void Close(DialogResult result, bool animate = true)
    {
        // Restores the quest button only if Show found it visible.
        if (_questControlVisible) { QuestControl.Instance.ShowButton(animate); }

        if (_beforeClose != null)
        {
            _beforeClose(result);
            _beforeClose = null;
        }

        if (animate)
        {
            if (_back != null)
            {
                // Waits 0.5 s, fades out over 0.5 s, then destroys the whole overlay. Without a
                // background, the object is destroyed after 1 s.
                _back.RunAction(new ActionSequence(new ActionDelay(0.5f), new ActionOpacityTo(0, 0.5f), new ActionDestroy(gameObject)));
            }
            else { Destroy(gameObject, 1f); }
            if (_button != null) { Animations.HorizontalFlipOut(_button); }

            SoundManager.Instance.PlaySfx("Audio/SFX/window_open");
            for (var i = 0; i < _cards.Count; i++)
            {
                // Delays run in reverse order, (count - i) × 0.01 s, so later cards start first;
                // each card drops toward the bottom centre with a small random tilt.
                _cards[i].RunAction(new ActionSequence(new ActionDelay((_cards.Count - i) * 0.01f),
                    new ActionEaseExponentialIn(new ActionUnion(new ActionFiniteTime[] {new ActionPositionTo(new Vector3(Help.ScreenCenter.x, -300, -25), 0.7f),
                    new ActionRotateBy(new Vector3(0, 0, Help.Random.Next(-8, 8)), 0.7f)}))));
            }
        }
        else { Destroy(gameObject); }
    }

    #region Handlers

    void OnCardTapped(CardView card, Vector3 dragDelta, Vector2 screenPosition)
    {
        var idx = _cards.IndexOf(card);
        // Predicts the result before the dialog opens: Level 0 gives NewCard, and one copy short
        // of the level gives LevelUp; for example, Level 3 with Collected 2 gives LevelUp.
        // Anything else gives Opened.
        var status = card.Card.Data.Level == 0 ? CardStatus.NewCard
            : (card.Card.Data.Collected == card.Card.Level - 1 && (card.Card.Level - 1) < card.Card.Data.HP.Length
                ? CardStatus.LevelUp
                : CardStatus.Opened);

        var dlg = UnitUpgradeDialog.Show(card);
        dlg.OpenSfx = Resources.Load<AudioClip>(status == CardStatus.NewCard ? "Audio/SFX/card_unlock_new" : "Audio/SFX/card_unlock");
        dlg.OnOpened += () =>
        {
            // The status is recorded only once the dialog has opened, together with adding the
            // card copy.
            _statuses[idx] = status;
            dlg.AddCardCopy();
        };
        dlg.OnBeforeClose += res =>
        {
            // Brings the view's level in line with the data after the dialog has changed it.
            if (card.Card.Level != card.Card.Data.Level) { card.Card.Level = card.Card.Data.Level; }
            var cardView = CreateOpenedView(card.Card, status);
            cardView.transform.parent = transform;
            dlg.CardView = cardView;

            _cards[idx] = cardView;
            // Close whole dialog
            if (AllOpened)
            {
                // With a single card, the opened view held by the dialog is destroyed and cleared
                // before the overlay closes.
                if (_cards.Count == 1 && dlg.CardView != null)
                {
                    Destroy(dlg.CardView.gameObject);
                    dlg.CardView = null;
                }

                // Several cards flip the button over to OK; a single card, which has no button,
                // closes directly with Positive.
                if (_button != null) { Animations.HorizontalFlip(_button, 0, ShowOkButton); }
                else { Close(DialogResult.Positive); }
            }
        };
        SceneController.Instance.DialogsPool.ShowDialog(dlg);
    }

    #endregion

    #endregion

    #region IGameState

    public void SaveState(GameSession session)
    {
        // Writes the card count, then each card's type and status as ints under CSpl_Card{i} and
        // CSpl_CardOpened{i}.
        session.AddValue("CSpl_CardsCount", _cards.Count);
        for (var i = 0; i < _cards.Count; i++)
        {
            session.AddValue(string.Format("CSpl_Card{0}", i), (int)_cards[i].Card.Data.Type);
            session.AddValue(string.Format("CSpl_CardOpened{0}", i), (int)_statuses[i]);
        }
    }

    public void LoadState(GameSession session)
    {
        var count = (int)session.StateValues["CSpl_CardsCount"].Value;
        _cards = new List<CardView>(count);
        _statuses = new List<CardStatus>(count);

        for (var i = 0; i < count; i++)
        {
            var type = (Card.Type)session.StateValues[string.Format("CSpl_Card{0}", i)].Value;
            var status = (CardStatus)session.StateValues[string.Format("CSpl_CardOpened{0}", i)].Value;

            // Closed cards are rebuilt as tappable views, and the others get opened views with
            // their saved status. Cards are looked up by type and are not drawn from the random
            // pools.
            var card = (status == CardStatus.Closed) ? CreateCardView(CardsLibrary.Cards[(int)type]) : CreateOpenedView(new Card(CardsLibrary.Cards[(int)type]), status);
            _cards.Add(card);
            _statuses.Add(status);
        }

        // Builds the background and the button, and the button already shows OK if every restored
        // card was opened.
        Load();
    }

    #endregion

    private void OnDestroy()
    {
        // Clears the Gameplay reference only if it still points to this instance.
        if (Gameplay.Instance != null && Gameplay.Instance.CardsSplash == this) { Gameplay.Instance.CardsSplash = null; }
    }
}
