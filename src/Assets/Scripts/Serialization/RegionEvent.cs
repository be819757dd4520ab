/*
 * A small record attached to a region: an event type, the turn it started, whether it has been
 * noticed, and an optional faction index. Serialize and Deserialize use the fixed order: type as a
 * byte, start turn, noticed flag, faction.
 */
using System;
using System.IO;
using UnityEngine;

public class RegionEvent : ISerializable
{
    public enum Types : byte { PopularPassion, War, Cataclysm, Plague, AssassinationWarning, PlotWarning, Assassination, Sabotage, WarVictory, OverflowWarning, WarStarted, WarDefeat }
    public Types Type;
    public int StartTurn;
    public bool WasNoticed;
    /// <summary>
    /// -1 when the event is not tied to a faction, which is the default in Region.AddEvent and
    /// RemoveEvent.
    /// </summary>
    public int Faction;

    #region Constructor
    /// <summary>
    /// Leaves every field at its default value.
    /// </summary>
    public RegionEvent()
    {
    }

    public RegionEvent(Types type, int faction = -1)
    {
        Type = type;
        // WasNoticed is not set here, so a new event starts unnoticed.
        StartTurn = GameSession.Current.Turns;
        Faction = faction;
    }

    public RegionEvent(BinaryReader reader)
    {
        Deserialize(reader);
    }
    #endregion Constructor

    public void Deserialize(BinaryReader reader)
    {
        Type = (Types)reader.ReadByte();
        StartTurn = reader.ReadInt32();
        WasNoticed = reader.ReadBoolean();
        Faction = reader.ReadInt32();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write((byte)Type);
        writer.Write(StartTurn);
        writer.Write(WasNoticed);
        writer.Write(Faction);
    }
}
