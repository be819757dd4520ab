/*
 * Describes a temporary calamity on a region, either a cataclysm or a plague, and the turn it
 * began. Only the type and start turn are stored. Create derives Id, Name and KeyName from the
 * type both on construction and after loading.
 */
using System.IO;

public class RegionTrouble : ISerializable
{
    public enum Types : byte { Cataclysm, Plague }
    
    #region Fields
    public int Id;
    public string Name;
    public string KeyName;
    public Types Type;
    public int StartedTurn;
    #endregion Fields

    #region Constructor
    public RegionTrouble(Types type)
    {
        Type = type;
        Create();
        StartedTurn = GameSession.Current.Turns;
    }

    public RegionTrouble(BinaryReader reader)
    {
        Deserialize(reader);
    }
    #endregion Constructor

    /// <summary>
    /// A type outside the two cases leaves Id, Name and KeyName unchanged.
    /// </summary>
    private void Create()
    {
        switch (Type)
        {
            case Types.Cataclysm:
                {
                    Id = 1000;
                    Name = LangLibrary.GetText("Actions.Cataclysm");
                    KeyName = "Cataclysm"; 
                }
                break;
            case Types.Plague:
                {
                    Id = 1001;
                    Name = LangLibrary.GetText("Actions.Plague");
                    KeyName = "Plague";
                }
                break;
        }
    }

    #region ISerializable
    public void Serialize(BinaryWriter writer)
    {
        // Type is written as one byte, matching the byte-backed enum.
        writer.Write((byte)Type);
        writer.Write(StartedTurn);
    }

    public void Deserialize(BinaryReader reader)
    {
        // Create must run after Type is read, since it picks the fields from it. The name is
        // looked up again in the current language.
        Type = (Types)reader.ReadByte();
        Create();
        StartedTurn = reader.ReadInt32();
    }
    #endregion ISerializable
}
