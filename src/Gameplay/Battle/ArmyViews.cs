/*
 * Shows an army's hand, party and hero on the battle screen. The hand and party views keep their
 * lists of CardViews in step with a CardsCollection through Sync, which creates missing card views
 * and gives them the input handlers stored in the shared base; Refresh is the entry point when the
 * collection changes. The hero view polls the hero's hit points each frame and redraws its text
 * only when they change.
 */
using System;
using System.Collections.Generic;
using Alpha;
using UnityEngine;

// A row of card views whose drag, drop and tap handlers the army hall sets.
public abstract class ArmyCardsView : KGUI
{
    private CardInputHandler _drag;
    private CardInputHandler _drop;
    private CardInputHandler _tap;

    protected abstract List<CardView> Views { get; }

    /// <summary>
    /// Each setter stores its handler and pushes all stored handlers to every current view; views
    /// created later get them through ApplyHandlers(view).
    /// </summary>
    public void SetCardsDragHandler(CardInputHandler handler)
    {
        _drag = handler;
        ApplyHandlers();
    }

    public void SetCardsDropHandler(CardInputHandler handler)
    {
        _drop = handler;
        ApplyHandlers();
    }

    public void SetCardsTapHandler(CardInputHandler handler)
    {
        _tap = handler;
        ApplyHandlers();
    }

    private void ApplyHandlers()
    {
        for (int i = 0; i < Views.Count; i++)
        {
            ApplyHandlers(Views[i]);
        }
    }

    protected void ApplyHandlers(CardView view)
    {
        if (view == null)
        {
            return;
        }
        // A null handler is skipped, so it never clears a handler that a view already has.
        if (_drag != null)
        {
            view.OnDrag = _drag;
        }
        if (_drop != null)
        {
            view.OnDrop = _drop;
        }
        if (_tap != null)
        {
            view.OnTap = _tap;
        }
    }
}

// The hand of an army: a row of cards (face down for the enemy), with the auto-build button while the deck is built.
public class ArmyHandView : ArmyCardsView
{
    private const float CARD_STEP = 150f;

    private CardsCollection _hand;
    private KSpriteButton _autoBuild;
    private bool _battle;
    private readonly List<Card> _known = new List<Card>();

    public List<CardView> Cards = new List<CardView>();

    public event Action OnAutoBuild;

    /// <summary>
    /// Load must run before SetMode or Sort, which use the button and the collection set here.
    /// </summary>
    public void Load(CardsCollection hand)
    {
        _hand = hand;
        _autoBuild = new GameObject("AutoBuild").AddComponent<KSpriteButton>();
        _autoBuild.transform.parent = transform;
        _autoBuild.transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.5f - 60f, 120f, -1f);
        _autoBuild.CollectionPath = "Atlases/Gameplay/Gameplay";
        _autoBuild.NormalSpritePath = "AutoBuildButton";
        _autoBuild.Load();
        // The button stays hidden until SetMode shows it for deck building.
        _autoBuild.gameObject.SetActive(false);
        _autoBuild.OnPressed += delegate(object sender, EventArgs e)
        {
            if (OnAutoBuild != null)
            {
                OnAutoBuild();
            }
        };
        Sync();
        base.Load();
    }

    public void SetMode(bool battle)
    {
        _battle = battle;
        // The war tutorial leads the first hand building card by card: no auto-build meanwhile.
        _autoBuild.gameObject.SetActive(!battle && !Player.RealPlayer.WarTutorialEnabled);
        Sort();
    }

    protected override List<CardView> Views
    {
        get { return Cards; }
    }

    public bool CanAddCard(CardView view)
    {
        // A dragged card counts as over the hand when it is within half the target screen width
        // sideways and within one card height vertically of the panel, both measured in world
        // positions.
        float halfWidth = Help.TargetScreenSize.x * 0.5f;
        Vector3 p = view.transform.position;
        Vector3 me = transform.position;
        return Mathf.Abs(p.x - me.x) < halfWidth && Mathf.Abs(p.y - me.y) < CardView.CARD_SIZE.y;
    }

    public void Sort()
    {
        Sync();
        int n = Cards.Count;
        // Outside battle the step shrinks so that the row, (n - 1) steps plus one card width, fits
        // the target width. With a target width of 1280, 10 cards give (1280 - 140) / 9 ≈ 126.7
        // instead of 150; one card or none needs no step.
        float step = n > 1 ? Mathf.Min(CARD_STEP, (Help.TargetScreenSize.x - CardView.CARD_SIZE.x) / (n - 1)) : 0f;
        if (_battle)
        {
            step = CARD_STEP;
        }
        for (int i = 0; i < n; i++)
        {
            CardView view = Cards[i];
            if (view == null)
            {
                continue;
            }
            // Running animations are stopped so they do not move the card away from the place set
            // below.
            view.StopAllActions();
            view.transform.parent = transform;
            view.transform.localRotation = Quaternion.identity;
            view.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            // The row is centred on the panel: 3 cards at step 150 sit at x -150, 0 and 150, each
            // later one 0.1 lower in z.
            view.transform.localPosition = new Vector3((i - (n - 1) * 0.5f) * step, 0f, -0.1f * i);
        }
    }

    // Follows the collection: views for new cards, the row laid out again when it changed.
    private bool Sync()
    {
        // A rebuild is needed when the cards, their order or a card's view differ from the last
        // sync, or when the length of the view list no longer matches.
        bool changed = _known.Count != _hand.Cards.Count;
        for (int i = 0; !changed && i < _known.Count; i++)
        {
            changed = _known[i] != _hand.Cards[i] || _hand.Cards[i].View == null;
        }
        if (!changed && Cards.Count == _hand.Cards.Count)
        {
            return false;
        }
        _known.Clear();
        _known.AddRange(_hand.Cards);
        Cards.Clear();
        for (int i = 0; i < _hand.Cards.Count; i++)
        {
            Card card = _hand.Cards[i];
            bool created = card.View == null;
            CardView view = card.ForceView();
            // Only views made here are hidden for the enemy and given handlers; existing views
            // keep their face and handlers.
            if (created && card.Army != null && !card.Army.IsPlayer)
            {
                view.Hide();
            }
            if (created)
            {
                ApplyHandlers(view);
            }
            Cards.Add(view);
        }
        return true;
    }

    // Called by the collection on every change.
    public void Refresh()
    {
        // Sort runs only when Sync found a change; the Sync inside Sort then finds none.
        if (_hand != null && Sync())
        {
            Sort();
        }
    }

    public void AnimateIn(float delay = 0f)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i] != null)
            {
                Animations.VerticalFlipIn(Cards[i], delay + 0.05f * i, null, 0.85f);
            }
        }
    }

    public float AnimateOut(float delay, Action done = null)
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i] != null)
            {
                Animations.VerticalFlipOut(Cards[i], delay + 0.05f * i);
            }
        }
        // The returned time covers the stagger of 0.05 per card plus 0.3, which is also when done
        // is called: delay 0.2 with 5 cards gives 0.75.
        delay += 0.05f * Cards.Count + 0.3f;
        RunAction(new ActionSequence(new ActionDelay(delay), new ActionCallFunc(delegate(IActionTarget t)
        {
            if (done != null)
            {
                done();
            }
        })));
        return delay;
    }
}

// The four party slots of an army and the units standing in them.
public class ArmyPartyView : ArmyCardsView
{
    private const float SLOT_STEP = 150f;

    private CardsCollection _party;

    public List<CardView> Cards = new List<CardView> { null, null, null, null };
    public PartySlot[] Slots;

    public void Load(CardsCollection party)
    {
        _party = party;
        Slots = new PartySlot[4];
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i] = new GameObject("Slot" + i).AddComponent<PartySlot>();
            Slots[i].transform.parent = transform;
            // The four slots sit side by side at x -225, -75, 75 and 225.
            Slots[i].transform.localPosition = new Vector3((i - 1.5f) * SLOT_STEP, 0f, 0.1f);
            Slots[i].Load();
        }
        Sync();
        base.Load();
    }

    protected override List<CardView> Views
    {
        get { return Cards; }
    }

    // Follows the collection: slot i shows the view of the unit in slot i (restored units get one and are placed).
    private void Sync()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            // Only the first four party cards are shown; an empty slot gets a null view.
            Card card = i < _party.Cards.Count ? _party.Cards[i] : null;
            CardView view = card == null ? null : card.View as CardView;
            if (card != null && view == null)
            {
                view = card.ForceView();
                // A view created here starts on its slot, 0.1 lower in z than the slot.
                view.transform.position = Slots[i].transform.position + new Vector3(0f, 0f, -0.1f);
                ApplyHandlers(view);
            }
            // Only a view that is new to this slot is reparented to the panel.
            if (view != null && view != Cards[i])
            {
                view.transform.parent = transform;
            }
            Cards[i] = view;
            Slots[i].CardView = view;
        }
    }

    // Called by the collection on every change.
    public void Refresh()
    {
        if (_party != null)
        {
            Sync();
        }
    }

    public void AnimateIn(float delay, Action done = null)
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            Animations.VerticalFlipIn(Slots[i], delay + 0.05f * i);
        }
        // done waits a fixed 0.5 after delay, whatever the slot stagger is.
        RunAction(new ActionSequence(new ActionDelay(delay + 0.5f), new ActionCallFunc(delegate(IActionTarget t)
        {
            if (done != null)
            {
                done();
            }
        })));
    }

    public float AnimateOut(float delay)
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            Animations.VerticalFlipOut(Slots[i], delay + 0.05f * i);
            if (Cards[i] != null)
            {
                Animations.VerticalFlipOut(Cards[i], delay + 0.05f * i);
            }
        }
        return 0.2f;
    }
}

// A hero's portrait with its hit points; highlighted while its side moves.
public class ArmyHeroView : KGUI
{
    private static readonly Vector2 HERO_SIZE = new Vector2(150f, 150f);

    private ArmyHero _hero;
    private KSprite _back;
    private Avatar _avatar;
    private int _shownHp = int.MinValue;

    public KText HpText;

    public void Load(ArmyHero hero, Region region)
    {
        _hero = hero;
        // The hero's View points at this view, which the hero's ActiveChanged uses to highlight
        // it.
        hero.View = this;
        _back = new GameObject("Back").AddComponent<KSprite>();
        _back.transform.parent = transform;
        _back.transform.localPosition = Vector3.zero;
        _back.Load("Atlases/Dialogs/Dialogs", "AvatarBack");
        _avatar = new GameObject("Avatar").AddComponent<Avatar>();
        _avatar.transform.parent = transform;
        _avatar.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        _avatar.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        // The region's avatar is used only when it has at least four parts; otherwise the default
        // avatar loads.
        if (region != null && region.DictatorAvatar != null && region.DictatorAvatar.Length >= 4)
        {
            _avatar.Load(region.DictatorAvatar[0], region.DictatorAvatar[1], region.DictatorAvatar[2], region.DictatorAvatar[3]);
        }
        else
        {
            _avatar.Load();
        }
        HpText = new GameObject("HP").AddComponent<KText>();
        HpText.transform.parent = transform;
        HpText.transform.localPosition = new Vector3(0f, -90f, -0.2f);
        HpText.FontPath = "Fonts/Rodchenko";
        HpText.FontSize = 36;
        HpText.Color = Palette.Red;
        HpText.Load();
        BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
        box.size = HERO_SIZE;
        Layer = gameObject.layer;
        Refresh();
        base.Load();
    }

    public override Vector2 Size
    {
        get { return HERO_SIZE; }
    }

    public void SetActive(bool active)
    {
        if (_back != null)
        {
            _back.Color = active ? Palette.LightGreen : Color.white;
        }
    }

    private void Refresh()
    {
        // _shownHp remembers the value on screen, so Update redraws only when the hero's HP
        // differs from it.
        _shownHp = _hero.HP;
        HpText.Text = _shownHp.ToString();
    }

    private void Update()
    {
        if (_hero != null && _hero.HP != _shownHp)
        {
            Refresh();
        }
    }
}
