/*
 * Draws one card as a stack of sprites and texts, face up or face down, and turns touch gestures
 * into the tap, drag, drop and failed-drag handlers its owners set. While the card is open and in
 * an army, it polls its Card every frame and rewrites only the texts whose values changed.
 * Available combines the open state with the flags set by the load, availability and playability
 * calls.
 */
using System;
using Alpha;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

public delegate void CardInputHandler(CardView card, Vector3 delta, Vector2 screenPos);

// A card on the table: front (art, cost, ATK, HP, level) or back (faction), taps and drags by touch.
public class CardView : KGUI
{
    public static readonly Vector2 CATCH_ZONE = new Vector2(80f, 110f);
    public static readonly Vector2 CARD_SIZE = new Vector2(140f, 190f);

    public enum SFX
    {
        Play
    }

    public Card Card { get; set; }

    public CardInputHandler OnTap;
    public CardInputHandler OnDrag;
    public CardInputHandler OnDrop;
    public CardInputHandler OnDragFailed;

    private KSprite _frame;
    private KSprite _art;
    private KSprite _back;
    private KText _cost;
    private KText _atk;
    private KText _hp;
    private KText _level;
    private KText _abilities;
    private bool _closed;
    private bool _available = true;
    private bool _ableToPlay = true;
    private bool _enoughPower = true;
    private int _levelValue;
    private int _hpValue;
    private int _atkValue;

    public bool Available
    {
        // Available is false for a buy slot, for a face-down card, or for a card marked
        // unavailable, unplayable or too expensive.
        get { return Card != null && !_closed && _available && _ableToPlay && _enoughPower; }
    }

    public int Level
    {
        get { return _levelValue; }
        set
        {
            // The cached values let Refresh skip unchanged fields.
            _levelValue = value;
            if (_level != null)
            {
                _level.Text = value.ToString();
            }
        }
    }

    public int HP
    {
        get { return _hpValue; }
        set
        {
            _hpValue = value;
            if (_hp != null)
            {
                _hp.Text = value.ToString();
            }
        }
    }

    public int ATK
    {
        get { return _atkValue; }
        set
        {
            _atkValue = value;
            if (_atk != null)
            {
                _atk.Text = value.ToString();
            }
        }
    }

    // Face-down pack card (closed) or the "buy a card" slot of a faction (Card == null).
    public void Load(Faction faction, bool closed)
    {
        _closed = closed;
        LoadBody();
        // Without a Card this is the buy slot, which has an untinted back and is never available.
        _back.SpriteName = Card == null ? "BuyCard" : "CardBack";
        _back.gameObject.SetActive(true);
        _back.Color = Card == null ? Color.white : FactionColor(faction.Id);
        SetFrontVisible(false);
        if (Card == null)
        {
            _available = false;
        }
        base.Load();
    }

    // Face-up card of Card.
    public void Load(bool available)
    {
        _closed = false;
        LoadBody();
        _back.gameObject.SetActive(false);
        SetFrontVisible(true);
        // The frame's tint follows availability right away.
        SetAvailability(available);
        base.Load();
    }

    private static Color FactionColor(int faction)
    {
        // Faction 0 is red and faction 5 is teal; faction 2 gives t 0.4. Color.Lerp clamps t, so
        // ids above 5 stay teal.
        return Color.Lerp(Palette.Red, Palette.DarkTeal, faction / 5f);
    }

    private void LoadBody()
    {
        // The z order is frame 0, art -0.1, texts -0.2 and back -0.5, so the back has the lowest z
        // of all parts.
        _frame = CreateSprite("Frame", "Atlases/Cards/Cards", "Card", 0f);
        _art = CreateSprite("Art", "Atlases/Cards/Cards", Card != null ? Card.Data.Type.ToString() : "Rect", -0.1f);
        _back = CreateSprite("Back", "Atlases/Cards/Cards", "CardBack", -0.5f);
        _cost = CreateText("Cost", new Vector3(-50f, 75f, -0.2f), 30);
        _atk = CreateText("ATK", new Vector3(-50f, -75f, -0.2f), 30);
        _hp = CreateText("HP", new Vector3(50f, -75f, -0.2f), 30);
        _level = CreateText("Level", new Vector3(50f, 75f, -0.2f), 24);
        _abilities = CreateText("Abilities", new Vector3(0f, -40f, -0.2f), 18);
        if (Card != null)
        {
            // The cost shows as the number followed by X.
            _cost.Text = Card.Data.Cost + "X";
            // The values go through the setters so the texts and the cache start in step.
            Level = Card.Level;
            HP = Card.HP;
            ATK = Card.ATK;
            _abilities.Text = AbilitiesText();
        }
        // The collider, sized to the card, is what the tap and pan gestures hit.
        BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
        box.size = CARD_SIZE;
        gameObject.AddComponent<TapGesture>().StateChanged += OnTapState;
        gameObject.AddComponent<SimplePanGesture>().StateChanged += OnPanState;
    }

    private KSprite CreateSprite(string name, string collection, string sprite, float z)
    {
        KSprite s = new GameObject(name).AddComponent<KSprite>();
        s.transform.parent = transform;
        s.transform.localPosition = new Vector3(0f, 0f, z);
        s.Load(collection, sprite);
        return s;
    }

    private KText CreateText(string name, Vector3 position, int size)
    {
        KText t = new GameObject(name).AddComponent<KText>();
        t.transform.parent = transform;
        t.transform.localPosition = position;
        t.FontPath = "Fonts/Rodchenko";
        t.FontSize = size;
        t.Color = Palette.AlmostBlack;
        t.Text = string.Empty;
        t.Load();
        return t;
    }

    private void SetFrontVisible(bool visible)
    {
        _frame.gameObject.SetActive(visible);
        _art.gameObject.SetActive(visible);
        _cost.gameObject.SetActive(visible);
        _atk.gameObject.SetActive(visible);
        _hp.gameObject.SetActive(visible);
        _level.gameObject.SetActive(visible);
        _abilities.gameObject.SetActive(visible);
    }

    public void SetCostVisible(bool visible)
    {
        // This is ignored while the card is face down, so a closed card never shows front parts.
        if (!_closed)
        {
            _cost.gameObject.SetActive(visible);
        }
    }

    public void SetAbilitiesVisible(bool visible)
    {
        if (!_closed)
        {
            _abilities.gameObject.SetActive(visible);
        }
    }

    public void SetAbleToPlay(bool able, bool enoughPower)
    {
        _ableToPlay = able;
        _enoughPower = enoughPower;
        if (!_closed)
        {
            // The cost turns red when power is short; the flags still change while the card is
            // closed.
            _cost.Color = enoughPower ? Palette.AlmostBlack : Palette.Red;
        }
    }

    public void SetAvailability(bool available)
    {
        _available = available;
        if (_frame != null && !_closed)
        {
            _frame.Color = available ? Color.white : Palette.Gray;
        }
    }

    public void Reveal()
    {
        // Reveal and Hide also switch Refresh on and off through _closed.
        _closed = false;
        _back.gameObject.SetActive(false);
        SetFrontVisible(true);
    }

    public void Hide()
    {
        _closed = true;
        _back.gameObject.SetActive(true);
        SetFrontVisible(false);
    }

    public void FixZoneView(bool isPlayer)
    {
        transform.rotation = Quaternion.identity;
        // Only a card in the enemy's hand is turned face down; every other card is shown.
        if (!isPlayer && Card != null && Card.Army != null && Card.Army.Hand.Cards.Contains(Card))
        {
            Hide();
        }
        else
        {
            Reveal();
        }
    }

    public void PlaySFX(SFX sfx)
    {
        // SFX has a single member, so every call plays the card-play sound.
        SoundManager.Instance.PlaySfx("Audio/SFX/card_play");
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    // A projectile from this card to the target; onHit applies the damage when it lands.
    public void Shot(KGUI target, int damage, Func<Card.HitResult> onHit, float delay)
    {
        KText shot = new GameObject("Shot").AddComponent<KText>();
        // The floating '-damage' text is placed at z -20.
        shot.transform.position = transform.position + new Vector3(0f, 0f, -20f);
        shot.FontPath = "Fonts/Rodchenko";
        shot.FontSize = 40;
        shot.Color = Palette.Red;
        shot.Text = "-" + damage;
        shot.Load();
        // With no target, the text ends over this card.
        Vector3 to = target != null ? target.transform.position : transform.position;
        // The text moves over 0.3 s after delay, calls onHit on arrival and then destroys itself;
        // the result of onHit is not used.
        shot.RunAction(new ActionSequence(
            new ActionDelay(delay),
            new ActionEaseExponentialIn(new ActionPositionTo(new Vector3(to.x, to.y, -20f), 0.3f)),
            new ActionCallFunc(delegate(IActionTarget t)
            {
                if (onHit != null)
                {
                    onHit();
                }
            }),
            new ActionDestroy(shot.gameObject)));
    }

    public void ReflectionEffect()
    {
        Animations.Shake(this);
    }

    private void Update()
    {
        // Refresh is polled every frame, so model changes show up without events.
        Refresh();
    }

    // Follows the model's values while the card is in a battle.
    public void Refresh()
    {
        // This is skipped until the card is loaded, for cards outside an army and while the card
        // is face down.
        if (_hp != null && Card != null && Card.Army != null && !_closed)
        {
            if (Card.HP != _hpValue)
            {
                HP = Card.HP;
            }
            if (Card.ATK != _atkValue)
            {
                ATK = Card.ATK;
            }
            if (Card.Level != _levelValue)
            {
                Level = Card.Level;
            }
            // The abilities string is rebuilt each frame but written only when it differs.
            string abilities = AbilitiesText();
            if (_abilities.Text != abilities)
            {
                _abilities.Text = abilities;
            }
        }
    }

    // The abilities the card has now (shields, stealth and auras come and go in battle).
    private string AbilitiesText()
    {
        // Each ability's ToString is joined with spaces; an empty list gives an empty string.
        return string.Join(" ", Card.Abilities.ConvertAll(a => a.ToString()).ToArray());
    }

    private void OnTapState(object sender, GestureStateChangeEventArgs e)
    {
        // A tap fires once, on Ended, with zero delta.
        if (e.State == Gesture.GestureState.Ended && OnTap != null)
        {
            OnTap(this, Vector3.zero, (sender as Gesture).ScreenPosition);
        }
    }

    private void OnPanState(object sender, GestureStateChangeEventArgs e)
    {
        SimplePanGesture pan = sender as SimplePanGesture;
        switch (e.State)
        {
        // The start of a pan and every change of it report the pan's world delta as a drag; Ended
        // reports it as a drop.
        case Gesture.GestureState.Began:
        case Gesture.GestureState.Changed:
            if (OnDrag != null)
            {
                OnDrag(this, pan.WorldDeltaPosition, pan.ScreenPosition);
            }
            break;
        case Gesture.GestureState.Ended:
            if (OnDrop != null)
            {
                OnDrop(this, pan.WorldDeltaPosition, pan.ScreenPosition);
            }
            break;
        // Cancelled and Failed go to OnDragFailed with zero delta.
        case Gesture.GestureState.Cancelled:
        case Gesture.GestureState.Failed:
            if (OnDragFailed != null)
            {
                OnDragFailed(this, Vector3.zero, pan.ScreenPosition);
            }
            break;
        }
    }
}
