/*
 * Holds the state of one map region: its six factions, ownership state, an outgoing missile, an
 * active trouble, an event list and four buildings, plus counters for income, safe zones and
 * messages. Lost resets the region to Unavailable with fresh factions and buildings. It also
 * clears missiles in the current GameSession that target it. Invade marks it Owned, drops hit
 * missiles that originated from it and updates invasion records and achievement progress. Both end
 * by asking the world to recalculate region states. Serialize and Deserialize write and read the
 * fields in one fixed order, which is the binary layout of a saved region.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Region : ISerializable
{
    public enum Names { Tyrania, Tarzania, Saharia, OldUnion, Siberia, GreatAsia, Oceania, Greendom, Amazonia, Argrntia, Amerigo, Whaleland, Mapleland }
    public enum States { Unavailable, Available, Owned }

    /// <summary>
    /// The numeric value of the Names member passed to the constructor. It also keys the localized
    /// name texts.
    /// </summary>
    public int Id;
    public Faction[] Factions;
    public int MayorLeft;
    public States State;
    public Missile Missile;
    public int WarSafeZone;
    /// <summary>
    /// An absolute turn number, set when the active trouble is cleared.
    /// </summary>
    public int SafeZoneUntil;
    private RegionTrouble _activeTrouble;

    public List<RegionEvent> Events;

    public int[] Neighbours; //регионы, с которыми есть общие границы
    public int[] DictatorAvatar;
    public int TotalPower;
    public int MinLevel, MaxLevel;
    public int LastIncome;
    public int AdditionalOutcome;
    public int ThreatMessagesCount;
    public int NeutralMessagesCount;
    public OilDerrick OilDerrick;
    public Jail Jail;
    public Bank Bank;
    public AgitpropTower AgitpropTower;

    #region Fields
    /// <summary>
    /// -1 means no faction is recorded. Lost resets it to this.
    /// </summary>
    public int LastAudienceFaction = -1;
    #endregion Fields

    #region Constructor
    /// <summary>
    /// A new region starts Unavailable, with factions from FactionsFactory and new instances of the
    /// four buildings.
    /// </summary>
    public Region(Names name)
    {
        Id = (int)name;
        State = States.Unavailable;
        Factions = FactionsFactory.CreateForRegion();
        Events = new List<RegionEvent>();
        OilDerrick = new OilDerrick();
        Jail = new Jail();
        Bank = new Bank();
        AgitpropTower = new AgitpropTower();
    }

    /// <summary>
    /// Events must exist before Deserialize runs, because Deserialize clears and refills it.
    /// </summary>
    public Region(BinaryReader reader)
    {
        Events = new List<RegionEvent>();
        Deserialize(reader);
    }
    #endregion Constructor

  
	public string Name
	{
		get
		{
			return LangLibrary.GetText("Region.Name" + Id);
        }
    }

    public string NameForBattle
    {
        get
        {
            return LangLibrary.GetText("Region.ForName" + Id);
        }
    }

    public RegionTrouble ActiveTrouble
    {
        get
        {
            return _activeTrouble;
        }
        // Clearing the trouble, by setting null, starts a safe period. For example, at turn 40
        // with an EVENTS_SAFE_ZONE of 5, SafeZoneUntil becomes 45. Setting a non-null trouble
        // leaves SafeZoneUntil unchanged.
        set
        {
            _activeTrouble = value;
            if (_activeTrouble == null)
            {
                SafeZoneUntil = GameSession.Current.Turns + GameConst.EVENTS_SAFE_ZONE;
            }
        }
    }

    private Building[] _buildings;
    /// <summary>
    /// The array is built once from the current building references. Anything that replaces a
    /// building must reset _buildings to null, as Lost and Deserialize do.
    /// </summary>
    public Building[] Buildings
    {
        get
        {
            if (_buildings == null)
            {
                _buildings = new Building[]
                {
                    OilDerrick,
                    Jail,
                    Bank,
                    AgitpropTower,
                };
            }
            return _buildings;
        }
    }

    /// <summary>
    /// Returns a new array of the buildings whose Level is above zero on each call.
    /// </summary>
    public Building[] Builded
    {
        get
        {
            return Buildings.Where(b => b.Level > 0).ToArray();
        }
    }

    /// <summary>
    /// Returns this region's index in the world's Regions array, found by matching Id. It falls
    /// back to 0 when no entry matches.
    /// </summary>
    public int ViewId
    {
        get
        {
            for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
            {
                if (Id == GameSession.Current.World.Regions[i].Id)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    #region Fields
    private int _holdedTime;
    public int HoldedTime
    {
        get
        {
            return _holdedTime;
        }
        // Every assignment adds 1 to "Willpower" achievement progress, whatever the new value is.
        set
        {
            _holdedTime = value;
            AchievementProgress.IncreaseBy("Willpower", 1);
        }
    }

    /// <summary>
    /// Sums only the first six factions, matching the count that serialization writes and reads.
    /// </summary>
    public int TotalReputation
    {
        get
        {
            int value = 0;
            for (int i = 0; i < 6; i++)
            {
                value += Factions[i].Reputation;
            }
            return value;
        }
    }
    #endregion Fields

    #region Methods
    /// <summary>
    /// The event is skipped if one with the same type and faction already exists, so each type and
    /// faction pair appears at most once.
    /// </summary>
    public void AddEvent(RegionEvent.Types type, int faction = -1)
    {
        for (int i = 0; i < Events.Count; i++)
        {
            if (Events[i].Type == type && Events[i].Faction == faction)
            {
                return;
            }
        }
        Events.Add(new RegionEvent(type, faction));
    }

    /// <summary>
    /// With a negative faction, only the first event of that type is removed, whatever its faction.
    /// With a faction given, every event matching both type and faction is removed. The index
    /// advances only when nothing was removed, so the next element is not skipped.
    /// </summary>
    public void RemoveEvent(RegionEvent.Types type, int faction = -1)
    {
        if (Events.Count == 0)
        {
            return;
        }
        for (int i = 0; i < Events.Count;)
        {
            if (Events[i].Type == type)
            {
                if (faction < 0)
                {
                    Events.RemoveAt(i);
                    return;
                }
                if (Events[i].Faction == faction)
                {
                    Events.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
            else
            {
                ++i;
            }
        }
    }

    public void Lost()
    {
        State = Region.States.Unavailable;
        Factions = FactionsFactory.CreateForRegion();
        Events.Clear();
        // Missiles held by any region and aimed at this one are cancelled.
        for (int i = 0; i < GameSession.Current.World.Regions.Length; i++)
        {
            if (GameSession.Current.World.Regions[i].Missile != null && GameSession.Current.World.Regions[i].Missile.Target == Id)
            {
                GameSession.Current.World.Regions[i].Missile = null;
            }
        }
        if (GameSession.Current != null)
        {
            for (int i = 0; i < GameSession.Current.HitMissiles.Count;)
            {
                if (GameSession.Current.HitMissiles[i].Target == Id)
                {
                    GameSession.Current.HitMissiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        LastAudienceFaction = -1;
        MayorLeft = 0;
        WarSafeZone = GameConst.WAR_SAFE_ZONE;
        OilDerrick = new OilDerrick();
        Jail = new Jail();
        Bank = new Bank();
        AgitpropTower = new AgitpropTower();
        // Dropping the cached array makes Buildings rebuild it from the new instances.
        _buildings = null;
        GameSession.Current.World.RecalculateRegionsStates();
    }

    public void Invade()
    {
        State = States.Owned;
        Missile = null;
        if (GameSession.Current != null)
        {
            for (int i = 0; i < GameSession.Current.HitMissiles.Count;)
            {
                // Only hit missiles whose origin is this region are removed here. Lost removes
                // those whose target is this region.
                if (GameSession.Current.HitMissiles[i].Origin == Id)
                {
                    GameSession.Current.HitMissiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        GameSession.Current.World.RecalculateRegionsStates();
        Alpha.Player.RealPlayer.RegionsInvaded++;
        // Records a new best when the owned-region count exceeds the previous best.
        if (GameSession.Current.BestInvasion < GameSession.Current.World.GetOwnedRegionsCount())
        {
            GameSession.Current.BestInvasion = GameSession.Current.World.GetOwnedRegionsCount();
        }
        AchievementProgress.IncreaseBy("Militaristic", 1);
        AchievementProgress.IncreaseBy("Commander", 1);
    }

    public void ResetReputationChanges()
    {
        for (int i = 0; i < Factions.Length; i++)
        {
            Factions[i].ReputationChanges = 0;
        }
    }
    #endregion Methods

    #region ISerializable
    /// <summary>
    /// The field order here must match Deserialize exactly. Optional parts, the missile and the
    /// trouble, are preceded by a bool presence flag, and events by their count.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Id);
        for (int i = 0; i < 6; i++)
        {
            Factions[i].Serialize(writer);
        }
        writer.Write(MayorLeft);
        writer.Write((int)State);
        writer.Write(Missile != null);
        if (Missile != null)
        {
            Missile.Serialize(writer);
        }
        writer.Write(LastIncome);
        writer.Write(AdditionalOutcome);
        writer.Write(SafeZoneUntil);
        writer.Write(LastAudienceFaction);
        if (_activeTrouble != null)
        {
            writer.Write(true);
            _activeTrouble.Serialize(writer);
        }
        else
        {
            writer.Write(false);
        }
        writer.Write(_holdedTime);
        writer.Write(Events.Count);
        for (int i = 0; i < Events.Count; i++)
        {
            Events[i].Serialize(writer);
        }
        OilDerrick.Serialize(writer);
        Jail.Serialize(writer);
        Bank.Serialize(writer);
        AgitpropTower.Serialize(writer);
        writer.Write(WarSafeZone);
    }

    public void Deserialize(BinaryReader reader)
    {
        Id = reader.ReadInt32();
        Events.Clear();
        Missile = null;
        // These resets matter when the instance is reused, so a false flag or zero count in the
        // data leaves nothing from the previous state.
        _activeTrouble = null;
        _buildings = null;
        Factions = new Faction[6];
        for (int i = 0; i < 6; i++)
        {
            Factions[i] = new Faction(reader);
        }
        MayorLeft = reader.ReadInt32();
        State = (States)reader.ReadInt32();
        if (reader.ReadBoolean())
        {
            Missile = new Missile(reader);
        }
        LastIncome = reader.ReadInt32();
        AdditionalOutcome = reader.ReadInt32();
        SafeZoneUntil = reader.ReadInt32();
        LastAudienceFaction = reader.ReadInt32();
        if (reader.ReadBoolean())
        {
            // Assigned to the field directly, so loading does not run the ActiveTrouble setter and
            // leaves the loaded SafeZoneUntil intact.
            _activeTrouble = new RegionTrouble(reader);
        }
        _holdedTime = reader.ReadInt32();
        int count = reader.ReadInt32();
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                Events.Add(new RegionEvent(reader));
            }
        }
        OilDerrick = new OilDerrick(reader);
        Jail = new Jail(reader);
        Bank = new Bank(reader);
        AgitpropTower = new AgitpropTower(reader);
        // For a session version below 1.1 the data ends after the buildings. WarSafeZone then
        // keeps its current value, which is 0 for an instance built from a reader.
        if (Help.ToVersion(GameSession.Current.Version) < new Version(1, 1))
        {
            return;
        }
        WarSafeZone = reader.ReadInt32();
    }
    #endregion ISerializable
}
