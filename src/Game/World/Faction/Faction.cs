/*
 * Tracks one faction's campaign state (reputation, jailing, warnings, popular passion and an
 * optional FactionTrouble) and round-trips it through BinaryWriter and BinaryReader. Reputation
 * writes go through a setter that ignores them while Jailed is above zero, clamps between 0 and a
 * cap chosen by whether the active trouble is War, and adds the net change to ReputationChanges.
 * Cards is recomputed from CardsLibrary on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class Faction : ISerializable
{
    public int Id;
    public string Name;
    public string KeyName;
    int _reputation;
    public int ReputationChanges;
    public FactionTrouble ActiveTrouble;
    public bool JustJailed;
    public int Jailed;
    public int JailedCounter;
    int _warnings;   
    public int PopularPassion;

    public Faction()
    { }
    
    public Faction(int id, string keyName)
    {
        Id = id;
        KeyName = keyName;
        Name = LangLibrary.GetText("Fractions."+keyName);
        Reputation = GameConst.STARTING_REPUTATION;
        // -1 counts as not jailed: the Reputation setter only blocks writes when Jailed is above
        // zero.
        Jailed = -1;
        JailedCounter = 0;
        _warnings = 0;
        PopularPassion = 0;
        ReputationChanges = 0;
    }

    public Faction(BinaryReader reader)
    {
        Deserialize(reader);
        Name = LangLibrary.GetText("Fractions." + KeyName);
    }


    public int Reputation
    {
        get
        {
            return _reputation;
        }
        // Example: with _reputation 4, writing -2 stores 0 and subtracts 4 from ReputationChanges;
        // callers that set ReputationChanges afterwards, like StartWar, discard that delta.
        set
        {
            if (Jailed > 0)
            {
                return;
            }
            int rMax = ActiveTrouble != null && ActiveTrouble.Type == FactionTrouble.Types.War ?
                GameConst.REPUTATION_MAX_LEVEL
                : GameConst.REPUTATION_MAX_TWICE;

            int result = value < 0 ? 0 : value > rMax ? rMax : value;
            ReputationChanges += result - _reputation;
            _reputation = result;
        }
    }

    public int Warnings
    {
        get { return _warnings; }
        set
        {
            _warnings = value;
            AchievementProgress.IncreaseBy("Risk", 1);
        }
    }

    public List<CardData> Cards
    {
        get
        {
            { return CardsLibrary.Cards.Where((CardData c) => { return c.Faction == Id && !c.IsToken; }).OrderByDescending((CardData c) => { return c.Cost; }).ToList(); }

        }
    }

    public void StartWar()
    {
        PopularPassion = 0;
        ActiveTrouble = new FactionTrouble(FactionTrouble.Types.War);
        // ActiveTrouble is set first so this write is clamped with the War cap; ReputationChanges
        // is zeroed after so the jump isn't counted.
        Reputation = GameConst.WAR_REPUTATION;
        ReputationChanges = 0;
    }

    public void SetJailed(int jailBy)
    {
        Reputation = GameConst.JAILED_REPUTATION;
        Jailed = jailBy;
        JustJailed = true;
        JailedCounter++;
        AchievementProgress.IncreaseBy("Punisher", 1);
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(Id);
        writer.Write(KeyName);
        writer.Write(Reputation);
        writer.Write(Jailed);
        writer.Write(JailedCounter);
        writer.Write(_warnings);
        writer.Write(PopularPassion);
        if (ActiveTrouble != null)
        {
            writer.Write(true);
            ActiveTrouble.Serialize(writer);
        }
        else
            writer.Write(false);
        writer.Write(ReputationChanges);
    }

    public void Deserialize(BinaryReader reader)
    {
        Id = reader.ReadInt32();
        KeyName = reader.ReadString();
        // When called from the reader constructor, Jailed is still 0 and ActiveTrouble null here,
        // so the stored value passes the setter with the non-war cap; the delta this adds to
        // ReputationChanges is overwritten below.
        Reputation = reader.ReadInt32();
        Jailed = reader.ReadInt32();
        JailedCounter = reader.ReadInt32();
        _warnings = reader.ReadInt32();
        PopularPassion = reader.ReadInt32();
        if (reader.ReadBoolean())
            ActiveTrouble = new FactionTrouble(reader);
        if (Help.ToVersion(GameSession.Current.Version) < new Version(1, 1))
        {
            ReputationChanges = 0;
        }
        else
            ReputationChanges = reader.ReadInt32();
    }
}
