/*
 * Defines the game's fixed card catalogue as one static array of CardData entries, grouped by a
 * numeric Faction from 0 to 5 that Faction.Cards matches against its Id. Each entry sets the card
 * Type, five ATK and five HP values, a Cost, and optional Abilities and flags. Faction.Cards
 * filters this array by faction, drops IsToken entries and sorts by Cost descending, so within
 * that list the order here only breaks ties in Cost. A few AvailableOnStart values read
 * AppProfile.Instance.IsFree while the array is being built.
 */
using System;

/// <summary>
/// Holds no instance state; the runtime runs the Cards initializer once before the array is first
/// used, so every reader shares one array instance, and readonly only stops the field being
/// reassigned, not its elements being replaced.
/// </summary>
public static class CardsLibrary
{
    /// <summary>
    /// Faction.Cards rebuilds its list from this array on every access. Example for Faction 3:
    /// Bodybuilder (8), Banker and Hitman (7, kept in this order because OrderByDescending is
    /// stable), Helicopter (6), Ferrari (5), Hammer and Kim (4), Bond and Sommelier (3). Tokens
    /// such as BombToken, SoldierToken, LikeToken and BikerToken carry a Faction but never appear
    /// in that list. AvailableOnStart = !AppProfile.Instance.IsFree is computed once here, so a
    /// later change to IsFree doesn't alter these entries. Abilities = new Ability[1] gives one
    /// element holding Ability's default value, which differs from leaving Abilities unset.
    /// </summary>
    public static readonly CardData[] Cards = new CardData[] 
    {
        //RICHES CARDS
        new CardData() {
            // Riches group, Faction 3. Object initializers set only the listed members, so flags
            // not written on an entry, such as AvailableOnStart, IsPromo or IsToken, keep whatever
            // default CardData gives them. Every entry in this table gives ATK and HP five values
            // each while Cost is a single number; keep that length when editing stats.
            Type = Card.Type.Bond,
            ATK = new int[] { 2, 3, 4, 5, 6 },
            HP = new int[] { 3, 3, 3, 3, 4},
            Cost = 3, 
            Abilities = new Ability[] { Ability.Stealth },
            AvailableOnStart = true,
            Faction = 3
        },
        new CardData() { 
            Type = Card.Type.Hammer,
            ATK = new int[] { 4, 5, 5, 6, 7 },
            HP = new int[] { 4, 4, 5, 6, 7},
            Cost = 4,
            AvailableOnStart = true,
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Helicopter,
            ATK = new int[] { 4, 5, 6, 6, 6 },
            HP = new int[] { 4, 4, 4, 5, 6},
            Cost = 6,
            Abilities = new Ability[] { Ability.DoubleTurn },
            AvailableOnStart = true,
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Ferrari,
            ATK = new int[] { 4, 4, 5, 5, 6 },
            HP = new int[] { 3, 4, 4, 5, 5},
            Cost = 5,
            Abilities = new Ability[] { Ability.Haste },
            AvailableOnStart = true,
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Banker,
            ATK = new int[] { 2, 2, 3, 4, 5 },
            HP = new int[] { 3, 4, 4, 5, 5},
            Cost = 7,
            Abilities = new Ability[] { Ability.ControlPP1 },
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Bodybuilder,
            ATK = new int[] { 6, 7, 8, 9, 10 },
            HP = new int[] { 5, 5, 5, 5, 5},
            Cost = 8,
            Abilities = new Ability[] { Ability.Deshielding },
            AvailableOnStart = !AppProfile.Instance.IsFree,
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Sommelier,
            ATK = new int[] { 1, 1, 2, 2, 3 },
            HP = new int[] { 3, 4, 4, 5, 5},
            Cost = 3,
            Abilities = new Ability[] { Ability.Destealthing },
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Hitman,
            ATK = new int[] { 4, 5, 5, 6, 6 },
            HP = new int[] { 4, 4, 5, 5,6},
            Cost = 7,
            Abilities = new Ability[] { Ability.DestroyAll },
            Faction = 3
        },
        new CardData {
            Type = Card.Type.Kim,
            ATK = new int[] { 2, 3, 3, 4, 4 },
            HP = new int[] { 1, 1, 2, 2,3},
            Cost = 4,
            Abilities = new Ability[] { Ability.HitHero5, Ability.HealHero5 },
            Faction = 3
        },

         //PEASANTS CARDS
        new CardData { Type = Card.Type.Farmer,
            ATK = new int[] { 1, 1, 1, 2, 2},
            HP = new int[] { 5, 6, 7, 7,8},
            Cost = 3,
            Abilities = new Ability[1],
            AvailableOnStart = true,
            Faction = 2
        },
        new CardData { Type = Card.Type.Timberman,
            ATK = new int[] { 5, 6, 6, 7, 7},
            HP = new int[] { 3, 3, 4,4, 5},
            Cost = 4,
            Abilities = new Ability[] { Ability.HealthUp1 },
            AvailableOnStart = true,
            Faction = 2
        },
        new CardData { Type = Card.Type.Harvester,
            ATK = new int[] { 6, 7, 8, 9, 10},
            HP = new int[] { 6, 6, 7, 8, 9},
            Cost = 8,
            AvailableOnStart = !AppProfile.Instance.IsFree,
            Faction = 2
        },
        new CardData { Type = Card.Type.Nurse,
            ATK = new int[] { 1, 1, 1, 2, 2},
            HP = new int[] { 3, 4, 5, 5,6},
            Cost = 2,
            Abilities = new Ability[] { Ability.Heal },
            AvailableOnStart = true,
            Faction = 2
        },
        new CardData { Type = Card.Type.SportFan,
            ATK = new int[] { 2, 3, 3, 4, 4},
            HP = new int[] { 5, 5, 6,6, 7},
            Cost = 6,
            Abilities = new Ability[] { Ability.DoubleTurn, Ability.Haste },
            AvailableOnStart = true,
            Faction = 2
        },
        new CardData { Type = Card.Type.SteelMaker,
            ATK = new int[] { 2, 2, 3, 4, 5},
            HP = new int[] { 1, 2, 2, 3,3},
            Cost = 5,
            Abilities = new Ability[] { Ability.HealthUp2 },
            Faction = 2
        },
        new CardData { Type = Card.Type.Butcher,
            ATK = new int[] { 5, 6, 7, 8, 8},
            HP = new int[] { 5, 5, 5, 5,6},
            Cost = 7,
            Abilities = new Ability[] { Ability.HealthUpR5 },
            Faction = 2
        },
        new CardData { Type = Card.Type.Hater,
            ATK = new int[] { 3, 4, 4, 5, 5},
            HP = new int[] { 3, 3, 4,4, 5},
            Cost = 6,
            Abilities = new Ability[] { Ability.HasteAura },
            Faction = 2
        },
        new CardData { Type = Card.Type.Pastor,
            ATK = new int[] { 2, 2, 2, 3, 4},
            HP = new int[] { 2, 3, 4, 4,4},
            Cost = 3,
            Abilities = new Ability[] { Ability.HealAll },
            Faction = 2
        },
        new CardData { Type = Card.Type.Rapper,
            ATK = new int[] { 3, 3, 3, 3, 4},
            HP = new int[] { 2, 3, 4, 5,5 },
            Cost = 4,
            Abilities = new Ability[] { Ability.Shield, Ability.Taunt },
            Faction = 2
        },
        new CardData { Type = Card.Type.Bear,
            ATK = new int[] { 5, 6, 7, 8, 9},
            HP = new int[] { 10, 10, 10, 10, 10 },
            Cost = 8,
            Abilities = new Ability[] { Ability.Taunt, Ability.Haste, Ability.DoubleTurn },
            IsPromo = true,
            Faction = 2
        },

         //MILITARY CARDS
        new CardData { Type = Card.Type.Miner,
            ATK = new int[] { 3, 4, 5, 6, 7},
            HP = new int[] { 1, 1, 1, 1, 2},
            Cost = 3,
            Abilities = new Ability[] { Ability.DoubleTurn, Ability.Shield },
            AvailableOnStart = true,
            Faction = 1
        },
        new CardData { Type = Card.Type.Airplane,
            ATK = new int[] { 5, 5, 5, 6, 6},
            HP = new int[] { 3, 4, 5, 5, 6},
            Cost = 5,
            Abilities = new Ability[] { Ability.Shot },
            AvailableOnStart = true,
            Faction = 1
        },
        new CardData { Type = Card.Type.Tank,
            ATK = new int[] { 8, 9, 10, 11, 11},
            HP = new int[] { 5, 5, 5, 5, 6},
            Cost = 6,
            Abilities = new Ability[] { Ability.Shield },
            AvailableOnStart = true,
            Faction = 1
        },
        new CardData { Type = Card.Type.Rad,
            ATK = new int[] { 3, 4, 5, 5, 5},
            HP = new int[] { 5, 5, 5, 6, 7},
            Cost = 7,
            Abilities = new Ability[] { Ability.HitAll2 },
            Faction = 1
        },
        new CardData { Type = Card.Type.Sniper,
            ATK = new int[] { 3, 4, 5, 6, 7},
            HP = new int[] { 1, 1, 1, 1, 1},
            Cost = 5,
            Abilities = new Ability[] { Ability.RandomKill },
            AvailableOnStart = true,
            Faction = 1
        },
        new CardData { Type = Card.Type.Sergeant,
            ATK = new int[] { 2, 2, 3, 3, 4},
            HP = new int[] { 2, 3, 3, 4,4},
            Cost = 6,
            Abilities = new Ability[] { Ability.SoldierSummon },
            IsPromo = true,
            Faction = 1
        },
        new CardData { Type = Card.Type.MineMan,
            ATK = new int[] { 3, 4, 5, 5, 6},
            HP = new int[] { 1, 1, 2, 2,3},
            Cost = 6,
            Abilities = new Ability[] { Ability.BombSummon },
            Faction = 1
        },
        new CardData { Type = Card.Type.Blimp,
            ATK = new int[] { 2, 3, 3, 3, 3},
            HP = new int[] { 10, 10, 11, 12,13},
            Cost = 8,
            Abilities = new Ability[1],
            Faction = 1
        },
        new CardData { Type = Card.Type.Rambo,
            ATK = new int[] { 2, 2, 3, 4, 5},
            HP = new int[] { 4, 5, 6, 6,7},
            Cost = 8,
            Abilities = new Ability[] { Ability.HitR8 },
            Faction = 1
        },


        //TOKENS
        new CardData {
            Type = Card.Type.BombToken,
            ATK = new int[] { 1, 1, 1, 1, 1 },
            HP = new int[] { 1, 1, 1, 1, 1 },
            Abilities = new Ability[] {Ability.Boom },
            Cost = 2,
            IsToken = true,
            Faction = 1
        },
        new CardData {
            Type = Card.Type.SoldierToken,
            ATK = new int[] { 2, 2, 2, 2, 3 },
            HP = new int[] { 2, 2, 3, 3, 3 },
            Cost = 2,
            IsToken = true,
            Faction = 1
        },

        //STATE CARDS
        new CardData {
            Type = Card.Type.Police,
            ATK = new int[] { 1, 1, 2, 2, 3 },
            HP = new int[] { 2, 3, 3, 4, 4},
            Cost = 3,
            Abilities = new Ability[] { Ability.AttackUpAura },
            Faction = 0
        },
        new CardData { Type = Card.Type.Dog,
            ATK = new int[] { 3, 3, 4, 5, 6},
            HP = new int[] { 3, 4, 4, 4, 4},
            Cost = 2,
            Abilities = new Ability[] { Ability.Stealth },
            AvailableOnStart = true,
            Faction = 0
        },
        new CardData { Type = Card.Type.Armoured,
            ATK = new int[] { 2, 3, 4, 4, 4},
            HP = new int[] { 10, 10, 10, 11,12},
            Cost = 4,
            AvailableOnStart = true,
            Faction = 0
        },
        new CardData {
            Type = Card.Type.Patrol,
            ATK = new int[] { 3, 4, 5, 5, 6 },
            HP = new int[] { 1, 1, 1, 2,2},
            Cost = 3,
            Abilities = new Ability[] { Ability.Shield, Ability.Haste },
            AvailableOnStart = true,
            Faction = 0
        },
        new CardData {
            Type = Card.Type.Judge,
            ATK = new int[] { 1, 1, 1, 2, 3 },
            HP = new int[] { 3, 4, 5, 5,5},
            Cost = 6,
            Abilities = new Ability[] {Ability.AttackUpAuraN2 },
            Faction = 0
        },
        new CardData { Type = Card.Type.Antiterror,
            ATK = new int[] { 5, 6, 6, 7, 8},
            HP = new int[] { 4, 4, 5, 6,6},
            Cost = 8,
            Abilities = new Ability[] { Ability.WildWind },
            AvailableOnStart = true,
            Faction = 0
        },
        new CardData {
            Type = Card.Type.Themis,
            ATK = new int[] { 2, 3, 4, 5, 6 },
            HP = new int[] { 1, 1, 1, 1,1},
            Cost = 6,
            Abilities = new Ability[] { Ability.AllEqualHealth1 },
            AvailableOnStart = !AppProfile.Instance.IsFree,
            Faction = 0
        },
        new CardData {
            Type = Card.Type.DieHard,
            ATK = new int[] { 3, 4, 5, 6, 7 },
            HP = new int[] { 5, 5, 5, 5,5},
            Cost = 7,
            Abilities = new Ability[] { Ability.HitHero5 },
            Faction = 0
        },
        new CardData {
            Type = Card.Type.Like,
            ATK = new int[] { 1, 2, 2, 3, 3 },
            HP = new int[] { 1, 1, 2, 2, 3 },
            Cost = 7,
            Abilities = new Ability[] { Ability.Haste, Ability.ReleaseLikes },
            IsPromo = true,
            Faction = 0
        },
        new CardData {
            Type = Card.Type.LikeToken,
            ATK = new int[] { 2, 2, 2, 2, 2 },
            HP = new int[] { 1, 1, 1, 2, 2 },
            Abilities = new Ability[] { Ability.Haste },
            Cost = 2,
            IsToken = true,
            Faction = 0
        },

        //LIBERAL CARDS
        new CardData {
            Type = Card.Type.Fox,
            ATK = new int[] { 2, 2, 2, 3, 3 },
            HP = new int[] { 2, 3, 4, 4,5},
            Cost = 2,
            Abilities = new Ability[] { Ability.Shield},
            AvailableOnStart = true,
            Faction = 4
        },
        new CardData { Type = Card.Type.SuitMan,
            ATK = new int[] { 3, 3, 4, 5, 5},
            HP = new int[] { 5, 6, 7, 7,8},
            Cost = 3,
            AvailableOnStart = true,
            Faction = 4
        },
        new CardData { Type = Card.Type.Earthmover,
            ATK = new int[] { 5, 5, 5, 5, 6},
            HP = new int[] { 8, 9, 10,11,11},
            Cost = 7,
            Abilities = new Ability[1],
            Faction = 4
        },
        new CardData { Type = Card.Type.BinWagon,
            ATK = new int[] { 2, 2, 2, 3, 3},
            HP = new int[] { 6, 7, 8,8,9},
            Cost = 5,
            Abilities = new Ability[] { Ability.Freeze},
            AvailableOnStart = true,
            Faction = 4
        },
        new CardData { Type = Card.Type.Propagandist,
            ATK = new int[] { 2,3,4,5,6},
            HP = new int[] { 8, 8, 8, 8,8},
            Cost = 4,
            Abilities = new Ability[] { Ability.AttackDebuffAura1 },
            Faction = 4
        },
        new CardData {
            Type = Card.Type.Lawyer,
            ATK = new int[] { 3, 3, 4, 4, 5 },
            HP = new int[] { 1, 2, 2, 3,3},
            Cost = 5,
            Abilities = new Ability[] { Ability.GiveTauntR },
            AvailableOnStart = !AppProfile.Instance.IsFree,
            Faction = 4
        },
        new CardData {
            Type = Card.Type.Dissident,
            ATK = new int[] { 3, 3, 3, 4, 4 },
            HP = new int[] { 1,2,2,3, 3},
            Cost = 5,
            Abilities = new Ability[] { Ability.SwapParameters },
            AvailableOnStart = true,
            Faction = 4
        },
        new CardData { Type = Card.Type.Hippie,
            ATK = new int[] { 1,1, 1, 1, 1},
            HP = new int[] { 2, 3, 4,5,6},
            Cost = 6,
            Abilities = new Ability[] { Ability.AllEqualAttack1 },
            Faction = 4
        },
        new CardData { Type = Card.Type.Sensei,
            ATK = new int[] { 2, 3, 4, 5, 5},
            HP = new int[] { 6, 6, 6,6,7},
            Cost = 7,
            Abilities = new Ability[] { Ability.DoubleTurnAura },
            Faction = 4
        },
        new CardData { Type = Card.Type.Paparazzi,
            ATK = new int[] { 3,3, 4, 5, 5},
            HP = new int[] { 3, 4, 4,4,5},
            Cost = 6,
            Abilities = new Ability[] { Ability.ReturnToHandR },
            Faction = 4
        },
        new CardData { Type = Card.Type.UncleSam,
            ATK = new int[] { 3,3, 4, 5, 5},
            HP = new int[] { 3, 4, 4,4,5},
            Cost = 7,
            Abilities = new Ability[] { Ability.PartySwap },
            IsPromo = true,
            Faction = 4
        },

         //MAFIA CARDS
        new CardData { Type = Card.Type.Amie,
            ATK = new int[] { 1,1, 1, 2, 2},
            HP = new int[] { 1, 2, 3,3,4},
            Cost = 3,
            Abilities = new Ability[] { Ability.ShieldsUpAura },
            AvailableOnStart = true,
            Faction = 5
        },
        new CardData { Type = Card.Type.Machinegunman,
            ATK = new int[] { 2,3, 4, 5, 6},
            HP = new int[] { 6, 6, 6,6,6},
            Cost = 4,
            Abilities = new Ability[] { Ability.HitAll1 },
            AvailableOnStart = true,
            Faction = 5
        },
        new CardData { Type = Card.Type.Bikers,
            ATK = new int[] { 7, 8, 8, 9, 9},
            HP = new int[] { 5, 5, 6,6,7},
            Cost = 5,
            Abilities = new Ability[] { Ability.Uncontrollable },
            AvailableOnStart = !AppProfile.Instance.IsFree,
            Faction = 5
        },
        new CardData { Type = Card.Type.Gang,
            ATK = new int[] { 5, 6, 7, 7, 8},
            HP = new int[] { 10, 10, 10,11,11},
            Cost = 8,
            Abilities = new Ability[] { Ability.DoubleTurn, Ability.Shield },
            AvailableOnStart = true,
            Faction = 5
        },

        new CardData {
            Type = Card.Type.Racers,
            ATK = new int[] { 3, 3, 4, 4, 4 },
            HP = new int[] { 9, 10, 10, 11, 11},
            Cost = 7,
            Abilities = new Ability[] { Ability.Haste, Ability.ReleaseBikers },
            Faction = 5
        },
        new CardData { Type = Card.Type.Thief,
            ATK = new int[] { 3,4, 5, 6, 7},
            HP = new int[] { 9, 9, 9,9,9},
            Cost = 6,
            Abilities = new Ability[] { Ability.ControlPH1 },
            Faction = 5
        },
        new CardData { Type = Card.Type.DragDealer,
            ATK = new int[] { 3,4, 4, 5, 5},
            HP = new int[] { 5, 5, 6,6,7},
            Cost = 5,
            Abilities = new Ability[] { Ability.HealHero5 },
            AvailableOnStart = true,
            Faction = 5
        },
        new CardData { Type = Card.Type.BikerToken,
            ATK = new int[] { 2,2, 2, 2, 3},
            HP = new int[] { 1, 1, 1,2,2},
            Cost = 1,
            IsToken = true,
            Faction = 5
        },
        new CardData { Type = Card.Type.Godfather,
            ATK = new int[] { 3,4, 5, 6, 7},
            HP = new int[] { 6, 6, 6,6,6},
            Cost = 8,
            Abilities = new Ability[] { Ability.DeathKill },
            Faction = 5
        },
        new CardData {
            Type = Card.Type.Maniac,
            ATK = new int[] { 5, 5, 5, 6, 6 },
            HP = new int[] { 10, 11, 12, 12, 13 },
            Cost = 9,
            Abilities = new Ability[] { Ability.DestroyAll },
            Faction = 5
        },
    };
}
