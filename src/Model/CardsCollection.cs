/*
 * Holds one army's hand or party. A hand is a compact list. A party is PARTY_SIZE fixed slots in
 * which removal leaves null, so slot indices stay stable. Add and Insert assign the owner army to
 * the card and report to the view through CardAdded and CardRemoved. The bulk helpers work on a
 * snapshot, skip empty slots and pass each card to Card methods. SaveState and LoadState store one
 * string per index in the session.
 */
using System;
using System.Collections.Generic;

// The cards of one zone of an army: a hand (a list) or a party (PARTY_SIZE slots, null = empty).
public partial class CardsCollection
{
    public enum Type
    {
        Hand,
        Party
    }

    public const int PARTY_SIZE = 4;

    /// <summary>
    /// For a party, the list length must stay PARTY_SIZE, since slots are addressed by index.
    /// </summary>
    public List<Card> Cards = new List<Card>();

    private Army _owner;
    private Type _type;

    public CardsCollection(Army owner, Type type)
    {
        _owner = owner;
        _type = type;
        // Pre-filled with nulls, so for a party Count is PARTY_SIZE and an index is a slot number.
        if (type == Type.Party)
        {
            for (int i = 0; i < PARTY_SIZE; i++)
            {
                Cards.Add(null);
            }
        }
    }

    public Card this[int index]
    {
        get { return Cards[index]; }
    }

    public int Count
    {
        get { return Cards.Count; }
    }

    public bool IsEmpty
    {
        // True for a party of four nulls and for a hand with no cards.
        get { return Cards.TrueForAll(c => c == null); }
    }

    public bool AbleToAttack
    {
        get { return Cards.Exists(c => c != null && c.AbleToAttack); }
    }

    public void Add(Card card)
    {
        card.Army = _owner;
        if (_type == Type.Party)
        {
            // A full party gives slot -1, and the list indexer in Insert then throws
            // ArgumentOutOfRangeException.
            Insert(GetRandomEmptySlot(), card);
            return;
        }
        Cards.Add(card);
        CardAdded(card, Cards.Count - 1);
    }

    public void Insert(int slot, Card card)
    {
        card.Army = _owner;
        if (_type == Type.Party)
        {
            // A party slot is assigned, replacing whatever it held; in a hand, later cards shift
            // right.
            Cards[slot] = card;
        }
        else
        {
            Cards.Insert(slot, card);
        }
        CardAdded(card, slot);
    }

    public void Remove(Card card)
    {
        // A card not in the collection is ignored.
        int index = Cards.IndexOf(card);
        if (index < 0)
        {
            return;
        }
        if (_type == Type.Party)
        {
            Cards[index] = null;
        }
        else
        {
            Cards.RemoveAt(index);
        }
        CardRemoved(card, index);
    }

    public int GetCardIndex(Card card)
    {
        // Returns -1 when the card is absent; Card uses this to tell whether it is in the party.
        return Cards.IndexOf(card);
    }

    public List<IUnit> GetCards()
    {
        List<IUnit> units = new List<IUnit>();
        foreach (Card card in Cards)
        {
            if (card != null)
            {
                units.Add(card);
            }
        }
        return units;
    }

    public List<Card> GetTaunters()
    {
        List<Card> taunters = Cards.FindAll(c => c != null && c.Have(Ability.Taunt));
        // Returns null, not an empty list, when no card has Taunt.
        return taunters.Count > 0 ? taunters : null;
    }

    public int GetRandomEmptySlot()
    {
        List<int> empty = new List<int>();
        for (int i = 0; i < Cards.Count; i++)
        {
            if (Cards[i] == null)
            {
                empty.Add(i);
            }
        }
        // Picks uniformly among the null slots, or returns -1 when there are none.
        return empty.Count > 0 ? empty[Help.Random.Next(empty.Count)] : -1;
    }

    // Runs on a snapshot: the action may move or destroy cards.
    public void ApplyToAllUnits(Action<Card> action, Func<Card, bool> filter = null)
    {
        foreach (Card card in Cards.ToArray())
        {
            if (card != null && (filter == null || filter(card)))
            {
                action(card);
            }
        }
    }

    // A random card passing the filter (or the slot forced by a replay); returns its index, -1 if none.
    public int ApplyToRandomUnit(Action<Card> action, Func<Card, bool> filter = null, int forced = -1)
    {
        // A forced index skips both the random choice and the filter. It still returns -1 if that
        // slot is out of range or empty. If the filter matches slots 1 and 3, one of them is
        // chosen at random.
        int index = forced;
        if (index < 0)
        {
            List<int> fit = new List<int>();
            for (int i = 0; i < Cards.Count; i++)
            {
                if (Cards[i] != null && (filter == null || filter(Cards[i])))
                {
                    fit.Add(i);
                }
            }
            if (fit.Count == 0)
            {
                return -1;
            }
            index = fit[Help.Random.Next(fit.Count)];
        }
        if (index >= Cards.Count || Cards[index] == null)
        {
            return -1;
        }
        action(Cards[index]);
        return index;
    }

    public CardsCollection Clone(Army owner)
    {
        CardsCollection clone = new CardsCollection(owner, _type);
        // The constructor pre-filled the party with nulls; clearing them lets the copies be
        // appended at the same positions.
        clone.Cards.Clear();
        foreach (Card card in Cards)
        {
            // Each copy has its view and handlers cleared by Card.Clone and belongs to the new
            // owner.
            Card copy = card != null ? card.Clone() : null;
            if (copy != null)
            {
                copy.Army = owner;
            }
            clone.Cards.Add(copy);
        }
        return clone;
    }

    public void SetCardsPlayHandler(CCG.CardBattleHandler handler)
    {
        ApplyToAllUnits(c => c.OnPlay = handler);
    }

    public bool CanPlayCard()
    {
        // True if any card costs no more than the owner's current Power.
        return Cards.Exists(c => c != null && c.Data.Cost <= _owner.Power);
    }

    // Hand: shows which cards may be played now.
    public void SetAbleToPlay(bool able)
    {
        // Affordability is computed per card against Power at the time of the call.
        ApplyToAllUnits(c => ShowAbleToPlay(c, able, c.Data.Cost <= _owner.Power));
    }

    // Party: no input on the units during the opponent's turn.
    public void Disable()
    {
        ApplyToAllUnits(c => ShowDisabled(c));
    }

    // Start of the owner's turn.
    public void Untap()
    {
        // Clears the per-turn flags first, because UpdateAttackAvailability reads them.
        ApplyToAllUnits(c =>
        {
            c.PostSummoninSickness = false;
            c.AttackedThisTurn = false;
            c.UsedSecondTurn = false;
            c.UpdateAttackAvailability();
        });
    }

    // End of the owner's turn.
    public void Unfreeze()
    {
        // The Freezed setter recomputes attack availability.
        ApplyToAllUnits(c => c.Freezed = false);
    }

    public void UpdateAttackAvailability()
    {
        ApplyToAllUnits(c => c.UpdateAttackAvailability());
    }

    public void SaveState(GameSession session, string prefix)
    {
        // With prefix "P1.Party", a party writes "P1.Party.Count" = 4 and "P1.Party.0" to
        // "P1.Party.3". An empty slot is an empty string, so positions survive.
        session.AddValue(prefix + ".Count", Cards.Count);
        for (int i = 0; i < Cards.Count; i++)
        {
            session.AddValue(prefix + "." + i, Cards[i] != null ? Cards[i].SaveState() : string.Empty);
        }
    }

    public void LoadState(GameSession session, string prefix)
    {
        // Handlers are nulled before Destroy, so clearing the old cards fires no death triggers;
        // Destroy also takes each card out of this collection.
        ApplyToAllUnits(c =>
        {
            c.OnDeath = null;
            c.Destroy();
        });
        int count = (int)session.StateValues[prefix + ".Count"].Value;
        for (int i = 0; i < count; i++)
        {
            string state = (string)session.StateValues[prefix + "." + i].Value;
            if (state.Length > 0)
            {
                // A party card goes back to its own slot, and hand cards are appended in order.
                // Empty strings are skipped, and loaded cards have no handlers.
                Insert(_type == Type.Party ? i : Cards.Count, Card.LoadState(state));
            }
        }
    }

    // View parts, written by the battle screen in its own part of this class.
    partial void CardAdded(Card card, int index);

    partial void CardRemoved(Card card, int index);

    partial void ShowAbleToPlay(Card card, bool able, bool affordable);

    partial void ShowDisabled(Card card);
}
