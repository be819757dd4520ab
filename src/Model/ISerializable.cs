/*
 * Objects that write themselves to a BinaryWriter and read themselves back from a BinaryReader.
 */
using System.IO;

public interface ISerializable
{
    void Serialize(BinaryWriter writer);

    void Deserialize(BinaryReader reader);
}
