/*
 * Holds one battle side's mana, hero, hand and party, and gives the AI a score and the sets of
 * units that can be targeted. GetTargetsMask applies the taunt and stealth rules, and
 * GetRandomTarget chooses from that mask. The state is saved into and restored from the game
 * session under keys prefixed by side, so both armies can share one session store.
 */
using System;
using System.Collections.Generic;

// One side of a card battle: power (mana), hero, hand and party.
public partial class Army
{
    /// <summary>
    /// This is subtracted from a hero with no health left, so a side that has lost scores far below
    /// any living one.
    /// </summary>
    private const int DEAD_HERO_WEIGHT = 1000;

    public bool IsPlayer;
    public int Power;
    public int MaxPower;
    public ArmyHero Hero;
    public CardsCollection Hand;
    public CardsCollection Party;

    // AI score of this side (higher = stronger).
    public int Weight
    {
        get
        {
            // Worked example: a hero with 12 HP, party cards of 3/2 and 1/4, and 2 cards in hand
            // give 12 + 5 + 5 + 2 = 24. A hero at 0 HP starts the score at -1000.
            int weight = Hero.HP > 0 ? Hero.HP : Hero.HP - DEAD_HERO_WEIGHT;
            for (int i = 0; i < Party.Count; i++)
            {
                if (Party[i] != null)
                {
                    weight += Party[i].ATK + Party[i].HP;
                }
            }
            return weight + Hand.Count;
        }
    }

    // One flag per party slot, then the hero: may the opponent attack it?
    public bool[] GetTargetsMask()
    {
        bool[] mask = new bool[Party.Count + 1];
        // GetTaunters counts as "taunters present" when it returns anything other than null.
        bool taunters = Party.GetTaunters() != null;
        for (int i = 0; i < Party.Count; i++)
        {
            Card card = Party[i];
            // A card can be attacked if its slot is filled and it is not stealthed; when taunters
            // are present it must also have Taunt.
            mask[i] = card != null && !card.Have(Ability.Stealth) && (!taunters || card.Have(Ability.Taunt));
        }
        // The last entry is for the hero, who can be attacked only when no card taunts.
        mask[Party.Count] = !taunters;
        return mask;
    }

    public IUnit GetRandomTarget()
    {
        bool[] mask = GetTargetsMask();
        List<IUnit> targets = new List<IUnit>();
        for (int i = 0; i < Party.Count; i++)
        {
            if (mask[i])
            {
                targets.Add(Party[i]);
            }
        }
        if (mask[Party.Count])
        {
            targets.Add(Hero);
        }
        // If the mask allows nothing, the hero is returned anyway.
        return targets.Count > 0 ? targets[Help.Random.Next(targets.Count)] : Hero;
    }

    public void ApplyToRandomTarget(Action<IUnit> action, Func<IUnit, bool> filter)
    {
        List<IUnit> units = Party.GetCards();
        units.Add(Hero);
        // A null filter keeps every unit, and the action does nothing when no unit passes.
        units.RemoveAll(u => filter != null && !filter(u));
        if (units.Count > 0)
        {
            action(units[Help.Random.Next(units.Count)]);
        }
    }

    private string Prefix
    {
        get { return IsPlayer ? "Army.P." : "Army.E."; }
    }

    public void SaveState(GameSession session)
    {
        // The keys are "Army.P." or "Army.E." plus the field name, and LoadState reads back
        // exactly these keys.
        session.AddValue(Prefix + "Power", Power);
        session.AddValue(Prefix + "MaxPower", MaxPower);
        session.AddValue(Prefix + "HeroHP", Hero.HP);
        Hand.SaveState(session, Prefix + "Hand");
        Party.SaveState(session, Prefix + "Party");
    }

    public void LoadState(GameSession session)
    {
        Power = (int)session.StateValues[Prefix + "Power"].Value;
        MaxPower = (int)session.StateValues[Prefix + "MaxPower"].Value;
        Hero.HP = (int)session.StateValues[Prefix + "HeroHP"].Value;
        Hand.LoadState(session, Prefix + "Hand");
        Party.LoadState(session, Prefix + "Party");
    }
}
