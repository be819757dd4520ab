/*
 * Holds one card's battle state: HP, attack, abilities and per-turn attack flags, filled from its
 * catalogue entry at its level. Setting Level runs Reset, so any field assigned before it is
 * overwritten. Every change calls ViewChanged, and a view can take over Hit and Destroy through
 * the partial hooks at the end. Hit marks the turn flags and then runs Strike, at once or from the
 * view's animation. A dying card leaves its army's party or hand exactly once through Destroy, and
 * SaveState and LoadState turn the state into a comma string and back.
 */
using System;
using System.Collections.Generic;

// One card in play (hand, party, picker, pack). Model only: a view (KGUI) may be attached by the battle screen;
// without one everything runs at once and touches no engine object, so the AI can simulate on a worker thread.
public partial class Card : IUnit
{
    // Order = index in CardsLibrary.Cards; the value is saved in the player file and the session.
    public enum Type
    {
        Bond, Hammer, Helicopter, Ferrari, Banker, Bodybuilder, Sommelier, Hitman, Kim, Farmer,
        Timberman, Harvester, Nurse, SportFan, SteelMaker, Butcher, Hater, Pastor, Rapper, Bear,
        Miner, Airplane, Tank, Rad, Sniper, Sergeant, MineMan, Blimp, Rambo, BombToken,
        SoldierToken, Police, Dog, Armoured, Patrol, Judge, Antiterror, Themis, DieHard, Like,
        LikeToken, Fox, SuitMan, Earthmover, BinWagon, Propagandist, Lawyer, Dissident, Hippie, Sensei,
        Paparazzi, UncleSam, Amie, Machinegunman, Bikers, Gang, Racers, Thief, DragDealer, BikerToken,
        Godfather, Maniac
    }

    /// <summary>
    /// Strike returns this, but Hit passes on only whether the target died (EnemyDead or BothDead).
    /// </summary>
    public enum HitResult
    {
        AllAlive,
        EnemyDead,
        AttackerDead,
        BothDead
    }

    public CardData Data;
    /// <summary>
    /// Rebuilt from Data.Abilities by Reset; granted and removed abilities change only this list,
    /// which is why HaveInborn reads the catalogue instead.
    /// </summary>
    public List<Ability> Abilities;

    public CCG.CardBattleHandler OnPlay;
    public CCG.CardBattleHandler OnDeath;
    public CCG.CardBattleHandler OnEndOfTurn;

    public bool PostSummoninSickness;
    public bool AttackedThisTurn;
    /// <summary>
    /// Set by an attack made while AttackedThisTurn is already true; with DoubleTurn this allows
    /// exactly one extra attack per turn.
    /// </summary>
    public bool UsedSecondTurn;

    private int _level;
    private int _hp;
    private int _maxHP;
    private int _realATK;
    private bool _freezed;
    /// <summary>
    /// Makes Destroy run once. Reset does not clear it, and MemberwiseClone copies it.
    /// </summary>
    private bool _dead;

    public Card(CardData data)
    {
        Data = data;
        // A locked type reads level 0, raised to 1 here. The Level setter then runs Reset, which
        // fills HP, ATK and abilities.
        Level = Math.Max(1, data.Level);
    }

    public Army Army { get; set; }

    public KGUI View { get; set; }

    public bool AbleToAttack { get; set; }

    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            Reset();
        }
    }

    public int HP
    {
        get { return _hp; }
        set
        {
            // A shield absorbs the whole of any decrease. With HP 5, HP -= 3 only removes the
            // shield and HP stays 5; increases pass through, capped at the maximum.
            if (value < _hp && Have(Ability.Shield))
            {
                DeactivateShield();
                return;
            }
            _hp = Math.Min(value, _maxHP);
            ViewChanged();
        }
    }

    public int MaxHP
    {
        get { return _maxHP; }
    }

    public int ATK
    {
        // Negative attack shows as 0 while RealATK keeps the raw value, so stacked debuffs
        // persist: a real -2 plus a +3 buff gives 1, not 3.
        get { return Math.Max(0, _realATK); }
        set
        {
            _realATK = value;
            ViewChanged();
        }
    }

    public int RealATK
    {
        get { return _realATK; }
        set
        {
            _realATK = value;
            ViewChanged();
        }
    }

    public bool Freezed
    {
        get { return _freezed; }
        set
        {
            _freezed = value;
            UpdateAttackAvailability();
        }
    }

    // A buff raises health with the maximum; a lower maximum cuts health down to it.
    public void SetMaxHP(int value)
    {
        if (value > _maxHP)
        {
            // Example: max 5 and HP 3; SetMaxHP(7) gives HP 5, while SetMaxHP(2) gives HP 2.
            _hp += value - _maxHP;
        }
        _maxHP = value;
        _hp = Math.Min(_hp, _maxHP);
        ViewChanged();
    }

    public void SetHP(int value, bool force)
    {
        // With force, the maximum grows to fit the value; without it, the value is capped. Unlike
        // the HP setter, this ignores Shield.
        if (force && value > _maxHP)
        {
            _maxHP = value;
        }
        _hp = Math.Min(value, _maxHP);
        ViewChanged();
    }

    public bool Have(Ability ability)
    {
        return Abilities.Contains(ability);
    }

    public bool HaveInborn(Ability ability)
    {
        return Data.Abilities != null && Array.IndexOf(Data.Abilities, ability) >= 0;
    }

    // Back to the catalogue values of the current level.
    public void Reset()
    {
        // Clamps the level to the array range: with three HP entries, level 5 uses index 2 and
        // level 0 uses index 0. Data.ATK must be at least as long as Data.HP.
        int i = Math.Max(1, Math.Min(_level, Data.HP.Length)) - 1;
        _maxHP = Data.HP[i];
        _hp = _maxHP;
        _realATK = Data.ATK[i];
        // A copy, so granting or removing abilities never alters the catalogue array.
        Abilities = new List<Ability>(Data.Abilities ?? new Ability[0]);
        PostSummoninSickness = false;
        AttackedThisTurn = false;
        UsedSecondTurn = false;
        _freezed = false;
        AbleToAttack = false;
        ViewChanged();
    }

    public Card Clone()
    {
        // Data and the flags are copied. Army, view and handlers are cleared so that the copy
        // touches neither the original's collections nor the screen.
        Card card = (Card)MemberwiseClone();
        card.Abilities = new List<Ability>(Abilities);
        card.Army = null;
        card.View = null;
        card.OnPlay = null;
        card.OnDeath = null;
        card.OnEndOfTurn = null;
        return card;
    }

    public void Unlock()
    {
        Data.Unlock();
    }

    public void UpdateAttackAvailability()
    {
        // A card can attack only from a party slot of its own army. It must not be frozen or
        // summoned this turn, and it must either not have attacked yet or have DoubleTurn with the
        // second attack unused.
        AbleToAttack = Army != null && Army.Party != null && Army.Party.GetCardIndex(this) >= 0 && !_freezed && !PostSummoninSickness &&
            (!AttackedThisTurn || (Have(Ability.DoubleTurn) && !UsedSecondTurn));
        ViewChanged();
    }

    // Attack: the target takes ATK, a card target strikes back (not at a Shot unit); the dead are destroyed.
    // done(killed) is called at once without a view, after the view's animation otherwise.
    public void Hit(IUnit target, System.Action<bool> done)
    {
        // Checked before AttackedThisTurn is set, so only a repeat attack spends the second turn.
        if (AttackedThisTurn)
        {
            UsedSecondTurn = true;
        }
        AttackedThisTurn = true;
        // Attacking reveals a stealthed card.
        if (Have(Ability.Stealth))
        {
            DeactivateStealth(false);
        }
        UpdateAttackAvailability();

        bool animated = false;
        // If the view sets animated, it calls the strike delegate and done itself; otherwise the
        // strike happens just below.
        HitView(target, delegate { return Strike(target); }, done, ref animated);
        if (!animated)
        {
            HitResult result = Strike(target);
            if (done != null)
            {
                done(result == HitResult.EnemyDead || result == HitResult.BothDead);
            }
        }
    }

    private HitResult Strike(IUnit target)
    {
        Card enemy = target as Card;
        // Retaliation is read before damage is dealt. Only a Card target strikes back, and an
        // attacker with Shot takes none.
        int back = enemy != null && !Have(Ability.Shot) ? enemy.ATK : 0;
        Army enemyArmy = target.Army;
        target.HP -= ATK;
        if (back > 0)
        {
            HP -= back;
        }
        // Deaths are checked after both blows, so both can die. A 3-ATK/2-HP attacker hitting a
        // 2-ATK/3-HP card leaves both at 0, which gives BothDead.
        bool enemyDead = target.HP <= 0;
        bool selfDead = _hp <= 0;
        if (enemyDead)
        {
            // Each death is credited to the other side's army as the killer.
            target.Destroy(Army);
        }
        if (selfDead)
        {
            Destroy(enemyArmy);
        }
        return enemyDead ? (selfDead ? HitResult.BothDead : HitResult.EnemyDead) : (selfDead ? HitResult.AttackerDead : HitResult.AllAlive);
    }

    // Leaves its collection; OnDeath runs with the killer (null = removed without a fight).
    public void Destroy(Army killer = null)
    {
        if (_dead)
        {
            return;
        }
        _dead = true;
        if (Army != null)
        {
            // A party card leaves its slot, which becomes null. Otherwise it is removed from the
            // hand, and Remove ignores a card that is not there.
            if (Army.Party != null && Army.Party.GetCardIndex(this) >= 0)
            {
                Army.Party.Remove(this);
            }
            else if (Army.Hand != null)
            {
                Army.Hand.Remove(this);
            }
        }
        if (OnDeath != null)
        {
            // Runs after removal, so the handler already sees the slot empty.
            OnDeath(this, killer, null, null);
        }
        DestroyView();
    }

    public void ActivateShield()
    {
        Grant(Ability.Shield);
    }

    public void ActivateStealth()
    {
        Grant(Ability.Stealth);
    }

    public void ActivateTaunt()
    {
        Grant(Ability.Taunt);
    }

    public void ActivateHaste()
    {
        Grant(Ability.Haste);
        // Clears summoning sickness so a card played this turn can attack at once.
        PostSummoninSickness = false;
        UpdateAttackAvailability();
    }

    public void ActivateDoubleTurn()
    {
        Grant(Ability.DoubleTurn);
        UpdateAttackAvailability();
    }

    public void DeactivateShield()
    {
        Abilities.Remove(Ability.Shield);
        ViewChanged();
    }

    public void DeactivateStealth(bool animate)
    {
        Abilities.Remove(Ability.Stealth);
        ViewChanged();
    }

    public void DeactivateHaste()
    {
        Abilities.Remove(Ability.Haste);
        ViewChanged();
    }

    public void DeactivateDoubleTurn()
    {
        Abilities.Remove(Ability.DoubleTurn);
        // Recomputing means a card that has already attacked once loses its pending extra attack.
        UpdateAttackAvailability();
    }

    // The card's battle state as one string (kept in the session's state values).
    public string SaveState()
    {
        // Eleven comma fields: type index, level, HP, max HP, raw ATK, five 0/1 flags, and the
        // ability numbers joined by ';'. An empty list leaves the last field empty.
        string[] abilities = Abilities.ConvertAll(a => ((int)a).ToString()).ToArray();
        return string.Join(",", (int)Data.Type, _level, _hp, _maxHP, _realATK, PostSummoninSickness ? 1 : 0,
            AttackedThisTurn ? 1 : 0, UsedSecondTurn ? 1 : 0, _freezed ? 1 : 0, AbleToAttack ? 1 : 0, string.Join(";", abilities));
    }

    public static Card LoadState(string state)
    {
        string[] v = state.Split(',');
        // The type index must match the order of CardsLibrary.Cards. Level is set before the
        // fields because its setter runs Reset. Handlers are not in the string, so the caller sets
        // them again.
        Card card = new Card(CardsLibrary.Cards[int.Parse(v[0])]);
        card.Level = int.Parse(v[1]);
        card._hp = int.Parse(v[2]);
        card._maxHP = int.Parse(v[3]);
        card._realATK = int.Parse(v[4]);
        card.PostSummoninSickness = v[5] == "1";
        card.AttackedThisTurn = v[6] == "1";
        card.UsedSecondTurn = v[7] == "1";
        card._freezed = v[8] == "1";
        card.AbleToAttack = v[9] == "1";
        card.Abilities.Clear();
        // RemoveEmptyEntries lets an empty ability field give no abilities rather than a parse of
        // "".
        foreach (string a in v[10].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            card.Abilities.Add((Ability)int.Parse(a));
        }
        return card;
    }

    private void Grant(Ability ability)
    {
        if (!Abilities.Contains(ability))
        {
            Abilities.Add(ability);
        }
        ViewChanged();
    }

    // View parts, written by the battle screen in its own part of this class.
    partial void ViewChanged();

    /// <summary>
    /// If no part implements HitView, the call is dropped and animated stays false, so Hit strikes
    /// at once.
    /// </summary>
    partial void HitView(IUnit target, Func<HitResult> strike, System.Action<bool> done, ref bool animated);

    partial void DestroyView();
}
