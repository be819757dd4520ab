/*
 * Describes a faction trouble of type Plot, War or Attempt together with the turn it began. Create
 * fills Id, Name and KeyName from Type, so only Type (one byte) and StartedTurn are serialized,
 * and Deserialize rebuilds the rest, looking Name up again through LangLibrary.
 */
using System;

using System.IO;


public class FactionTrouble : ISerializable
{
    public int Id;
    public string Name;    
    public string KeyName;
    public Types Type;
    public int StartedTurn;

    public FactionTrouble(Types type)
    {
        this.Type = type;
        Create();
        this.StartedTurn = GameSession.Current.Turns;
    }

    public FactionTrouble(BinaryReader reader)
    {
        Deserialize(reader);
    }

    void Create()
    {
        switch (Type)
        {
            case Types.Plot:
                Id = 2000;
                Name = LangLibrary.GetText("Action.Plot");
                KeyName = "Delation";
                break;
            case Types.War:
                Id = 2001;
                Name = LangLibrary.GetText("Actions.War");
                KeyName = "War";
                break;
            case Types.Attempt:
                Id = 2002;
                Name = LangLibrary.GetText("Actions.Attempt");
                KeyName = "Attempt";
                break;
        }
    }
 
    public void Serialize(BinaryWriter writer)
    {
            writer.Write((byte)Type);
            writer.Write(StartedTurn);
    }

    public void Deserialize(BinaryReader reader)
    {
            // A byte outside 0 to 2 matches no case in Create, leaving Id, Name and KeyName at
            // their defaults.
            Type =(Types) reader.ReadByte();
            Create();
            StartedTurn = reader.ReadInt32();

    }

    public enum Types : byte
    {
        Plot, War, Attempt
    }
}
