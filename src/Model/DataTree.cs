/*
 * Stores typed values in a tree of named nodes addressed by dot-separated paths. A node holds one
 * value of one kind plus any number of children. Getters return the caller's default when the path
 * is missing or the stored kind differs. Setters build missing nodes only when create is true.
 * Serialize writes a version number, then each node depth-first: kind byte, value, child count,
 * and each child's name followed by the child.
 */
using System.Collections.Generic;
using System.IO;

public class DataTreeNode
{
    /// <summary>
    /// Written as a byte, so the order of these members is part of the file format.
    /// </summary>
    private enum Kind : byte
    {
        None,
        Int32,
        Int64,
        Boolean,
        String
    }

    private Kind _kind;
    private object _value;
    protected Dictionary<string, DataTreeNode> children = new Dictionary<string, DataTreeNode>();

    public int GetInt32(string path, int def)
    {
        DataTreeNode node = Find(path, false);
        // Kinds are strict: a value stored with SetInt32 reads as the default through GetInt64.
        return node != null && node._kind == Kind.Int32 ? (int)node._value : def;
    }

    public void SetInt32(string path, int value, bool create)
    {
        Set(path, Kind.Int32, value, create);
    }

    public long GetInt64(string path, long def)
    {
        DataTreeNode node = Find(path, false);
        return node != null && node._kind == Kind.Int64 ? (long)node._value : def;
    }

    public void SetInt64(string path, long value, bool create)
    {
        Set(path, Kind.Int64, value, create);
    }

    public bool GetBoolean(string path, bool def)
    {
        DataTreeNode node = Find(path, false);
        return node != null && node._kind == Kind.Boolean ? (bool)node._value : def;
    }

    public void SetBoolean(string path, bool value, bool create)
    {
        Set(path, Kind.Boolean, value, create);
    }

    public string GetString(string path, string def)
    {
        DataTreeNode node = Find(path, false);
        return node != null && node._kind == Kind.String ? (string)node._value : def;
    }

    public void SetString(string path, string value, bool create)
    {
        Set(path, Kind.String, value, create);
    }

    private void Set(string path, Kind kind, object value, bool create)
    {
        // With create false and a missing path, the value is silently dropped. Setting a value
        // replaces the node's kind as well.
        DataTreeNode node = Find(path, create);
        if (node != null)
        {
            node._kind = kind;
            node._value = value;
        }
    }

    private DataTreeNode Find(string path, bool create)
    {
        DataTreeNode node = this;
        // "Quests.Day" walks to child "Quests", then "Day". Nodes created on the way hold
        // Kind.None, which writes no value bytes.
        foreach (string name in path.Split('.'))
        {
            DataTreeNode child;
            if (!node.children.TryGetValue(name, out child))
            {
                if (!create)
                {
                    return null;
                }
                child = new DataTreeNode();
                node.children.Add(name, child);
            }
            node = child;
        }
        return node;
    }

    protected void WriteNode(BinaryWriter writer)
    {
        writer.Write((byte)_kind);
        switch (_kind)
        {
            case Kind.Int32: writer.Write((int)_value); break;
            case Kind.Int64: writer.Write((long)_value); break;
            case Kind.Boolean: writer.Write((bool)_value); break;
            case Kind.String:
                // A flag precedes the string so that null round-trips as null; BinaryWriter
                // length-prefixes the text.
                writer.Write(_value != null);
                if (_value != null)
                {
                    writer.Write((string)_value);
                }
                break;
        }
        writer.Write(children.Count);
        foreach (KeyValuePair<string, DataTreeNode> pair in children)
        {
            writer.Write(pair.Key);
            pair.Value.WriteNode(writer);
        }
    }

    protected void ReadNode(BinaryReader reader)
    {
        _kind = (Kind)reader.ReadByte();
        switch (_kind)
        {
            case Kind.Int32: _value = reader.ReadInt32(); break;
            case Kind.Int64: _value = reader.ReadInt64(); break;
            case Kind.Boolean: _value = reader.ReadBoolean(); break;
            case Kind.String: _value = reader.ReadBoolean() ? reader.ReadString() : null; break;
            // An unknown kind byte reads no value bytes, and parsing goes on with the child count.
            default: _value = null; break;
        }
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string name = reader.ReadString();
            DataTreeNode child = new DataTreeNode();
            child.ReadNode(reader);
            // The indexer means a repeated name keeps the last child read.
            children[name] = child;
        }
    }
}

// The keyed tree of player.dat: dot-separated paths ("Stats.Turns") to typed values.
public class DataTree : DataTreeNode, ISerializable
{
    private const int FORMAT_VERSION = 1;

    public void Clear()
    {
        children.Clear();
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write(FORMAT_VERSION);
        WriteNode(writer);
    }

    public void Deserialize(BinaryReader reader)
    {
        Clear();
        // The tree is already cleared, so a wrong version leaves it empty when the exception
        // propagates.
        if (reader.ReadInt32() != FORMAT_VERSION)
        {
            throw new InvalidDataException("Unknown player file format");
        }
        ReadNode(reader);
    }
}
