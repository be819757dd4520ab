/*
 * Region buildings share a level clamped to 0..MAX_LEVEL, upgrade costs that multiply at each
 * level and a serialized level. Each subclass turns its level into one effect, reported by GetInfo
 * together with a localized text for the next level. OilDerrick gives money, Bank gives an income
 * percentage, Jail holds factions for a number of turns, and AgitpropTower raises the weakest
 * faction's reputation on a period.
 */
using System;
using System.IO;

public enum BuildingParam
{
    Jail,
    Money,
    Reputation,
    Time
}

// A region building: level 0 = not built, upgraded up to MAX_LEVEL.
public abstract class Building : ISerializable
{
    public const int MAX_LEVEL = 10;

    private int _level;

    protected Building()
    {
    }

    protected Building(BinaryReader reader)
    {
        // Deserialize is virtual, so a subclass override also runs from here; Jail, for example,
        // reads its prisoner count as well.
        Deserialize(reader);
    }

    public int Level
    {
        get { return _level; }
        // Values outside the range are clamped: 12 becomes 10 and -1 becomes 0.
        set { _level = Math.Max(0, Math.Min(MAX_LEVEL, value)); }
    }

    public string KeyName
    {
        // The key is the concrete class name, such as "Bank", and Profit uses it to look up
        // "<name>.Profit".
        get { return GetType().Name; }
    }

    public int UpgradeMoneyCost
    {
        get { return GameConst.UPGRADE_BUILDING_MONEY_COST * UpgradeFactor; }
    }

    public int UpgradeStarsCost
    {
        get { return GameConst.UPGRADE_BUILDING_STARS_COST * UpgradeFactor; }
    }

    private int UpgradeFactor
    {
        get
        {
            int factor = 1;
            // Levels 0 and 1 give a factor of 1. At level 3 the loop runs for i = 1 and 2, so the
            // factor is UPGRADE_MULTIPLIER squared.
            for (int i = 1; i < _level; i++)
            {
                factor *= GameConst.UPGRADE_MULTIPLIER;
            }
            return factor;
        }
    }

    // What the building gives at its level, and the text of what the next level adds.
    public abstract BuildingParam GetInfo(out int value, out string profitText);

    protected string Profit(int next)
    {
        return string.Format(LangLibrary.GetText(KeyName + ".Profit"), next);
    }

    public virtual void Serialize(BinaryWriter writer)
    {
        // The base level is always written first, and a subclass's extra fields follow, so reads
        // must keep the same order.
        writer.Write(_level);
    }

    public virtual void Deserialize(BinaryReader reader)
    {
        _level = reader.ReadInt32();
    }
}

public class OilDerrick : Building
{
    public OilDerrick()
    {
    }

    public OilDerrick(BinaryReader reader) : base(reader)
    {
    }

    public int Mine()
    {
        return Level * GameConst.DERRICKS_BONUS;
    }

    public override BuildingParam GetInfo(out int value, out string profitText)
    {
        value = Mine();
        profitText = Profit(GameConst.DERRICKS_BONUS);
        return BuildingParam.Money;
    }
}

public class Bank : Building
{
    public Bank()
    {
    }

    public Bank(BinaryReader reader) : base(reader)
    {
    }

    private int Percent
    {
        // The percentage is rounded to a whole number: Level times BANK_PERSENT, times 100.
        get { return (int)Math.Round(Level * GameConst.BANK_PERSENT * 100); }
    }

    public int Income(int income)
    {
        // The bonus uses integer division, so fractions are dropped: an income of 250 at 12
        // percent gives 250 + 3000/100 = 280.
        return income + income * Percent / 100;
    }

    public override BuildingParam GetInfo(out int value, out string profitText)
    {
        value = Percent;
        profitText = Profit((int)Math.Round(GameConst.BANK_PERSENT * 100));
        return BuildingParam.Money;
    }
}

// Wards for factions caught in a plot: a jailed faction keeps its reputation for GameConst.JAIL_BY turns.
public class Jail : Building
{
    private int _prisoners;

    public Jail()
    {
    }

    public Jail(BinaryReader reader) : base(reader)
    {
    }

    private int Wards
    {
        // The number of wards grows with the level but never exceeds MAX_JAIL_SIZE.
        get { return Math.Min(Level, GameConst.MAX_JAIL_SIZE); }
    }

    public bool IsLeftFreeWard()
    {
        return _prisoners < Wards;
    }

    public bool JailFaction(Faction faction)
    {
        if (!IsLeftFreeWard())
        {
            return false;
        }
        // When no ward is free, the faction is left as it was and false is returned; otherwise the
        // ward is taken and the player's jail total increases.
        faction.SetJailed(GameConst.JAIL_BY);
        _prisoners++;
        Alpha.Player.RealPlayer.TotalJails++;
        return true;
    }

    public void Update(Region region)
    {
        for (int i = 0; i < region.Factions.Length; i++)
        {
            Faction faction = region.Factions[i];
            if (faction.Jailed > 0)
            {
                faction.JustJailed = false;
                // Each call counts down every jailed faction by one turn, and a ward is freed when
                // a sentence reaches zero.
                faction.Jailed--;
                if (faction.Jailed == 0)
                {
                    _prisoners = Math.Max(0, _prisoners - 1);
                }
            }
        }
    }

    public void CheckJailedFactions(Region region)
    {
        // While prisoners outnumber wards, jailed factions are released in array order and given
        // JAIL_DESTROYED_REPUTATION. The loop stops as soon as the count fits the wards.
        for (int i = 0; i < region.Factions.Length && _prisoners > Wards; i++)
        {
            Faction faction = region.Factions[i];
            if (faction.Jailed > 0)
            {
                faction.Jailed = 0;
                faction.JustJailed = false;
                faction.Reputation = GameConst.JAIL_DESTROYED_REPUTATION;
                _prisoners--;
            }
        }
    }

    public override BuildingParam GetInfo(out int value, out string profitText)
    {
        value = Wards;
        // The next level adds one ward until the level reaches MAX_JAIL_SIZE, and after that
        // nothing.
        profitText = Profit(Level < GameConst.MAX_JAIL_SIZE ? 1 : 0);
        return BuildingParam.Jail;
    }

    public override void Serialize(BinaryWriter writer)
    {
        base.Serialize(writer);
        writer.Write(_prisoners);
    }

    public override void Deserialize(BinaryReader reader)
    {
        base.Deserialize(reader);
        _prisoners = reader.ReadInt32();
    }
}

// Propaganda: every Period turns the least loyal free faction of the region gains a point of reputation.
public class AgitpropTower : Building
{
    private const int SLOWEST_PERIOD = 11;

    public AgitpropTower()
    {
    }

    public AgitpropTower(BinaryReader reader) : base(reader)
    {
    }

    private int Period
    {
        // The period shortens by one turn per level and never goes below 1; level 3, for example,
        // acts every 8 turns.
        get { return Math.Max(1, SLOWEST_PERIOD - Level); }
    }

    public void Agitate(Region region)
    {
        // The tower does nothing unless it is built and the turn count is a multiple of the
        // period.
        if (Level <= 0 || GameSession.Current.Turns % Period != 0)
        {
            return;
        }
        Faction target = null;
        for (int i = 0; i < region.Factions.Length; i++)
        {
            Faction faction = region.Factions[i];
            // Only free factions below the maximum reputation are candidates. The comparison is
            // strict, so among equally low factions the first one in the array is chosen.
            if (faction.Jailed <= 0 && faction.Reputation < GameConst.REPUTATION_MAX_LEVEL &&
                (target == null || faction.Reputation < target.Reputation))
            {
                target = faction;
            }
        }
        if (target != null)
        {
            target.Reputation++;
        }
    }

    public override BuildingParam GetInfo(out int value, out string profitText)
    {
        value = Period;
        // The text shows the period that the next level would give, which is never less than 1.
        profitText = Profit(Math.Max(1, Period - 1));
        return BuildingParam.Time;
    }
}
