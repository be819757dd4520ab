/*
 * Holds one play-through's progress, map view, offer timers and free-form key/value state, and
 * writes and reads all of it as a flat binary record. A static Current instance is the live
 * session. Load picks the campaign or scenario file, builds a fresh session and deserializes into
 * it through StorageOld. On success it switches to the gameplay scene; on failure it resets and
 * returns to the main menu. Each constructor, and any scenario read during deserialization,
 * rebuilds the world, which must exist before its own state is read. SerializableValue stores each
 * extra value with a one-byte type tag so it can be read back without an outside schema.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

using Hive;
using SmartLocalization;

public class GameSession : ISerializable
{

    /// <summary>
    /// Written as a count followed by each id; cleared before a load refills it.
    /// </summary>
    public List<int> RemovedQuestions = new List<int>();

    public string Mark = "Result.Nothing";

    /// <summary>
    /// Stored as one byte, and these numbers are what save files contain, so changing them alters
    /// how existing saves decode.
    /// </summary>
    public enum States: byte
    {
        Map = 1,

        Audience = 2,

        Question = 3,

        Report = 4,

        Result = 5,

        Army = 6,

        BrokersBoard = 7
    };

    /// <summary>
    /// Chooses which file Load opens: Campaign maps to the session file, Scenario to the scenario
    /// file.
    /// </summary>
    public enum Type : byte
    {
        Campaign = 1,

        Scenario = 2
    };

    public const string CAMPAIGN_FILE_NAME = "session";
    public const string SCENARIO_FILE_NAME = "scenario";

    public States State = States.Map;

    /// <summary>
    /// -1 marks a balance not set yet; the Money getter turns it into the starting amount on first
    /// read.
    /// </summary>
    private int _money = -1;

    /// <summary>
    /// Same -1 sentinel as _money; the first read of Turns makes it 1.
    /// </summary>
    private int _turns = -1;

    private int _moneySpend;

    public int CoinsSpend;

    /// <summary>
    /// Overwritten by the first string of a save, so after loading it holds the version that wrote
    /// the file, which Deserialize compares against 1.3.
    /// </summary>
    public string Version = GameConst.VERSION;

    public int BattlesCount;

    public int MaxCapturedRegions;

    public int CompletedQuestsCount;

    public int CoinsFromQuestions;

    public int CoinsFromQuests;

    public Vector2 MapPosition = Vector2.zero;

    public Vector2 MapAnchorPoint = Vector2.zero;

    /// <summary>
    /// Only x is saved; loading copies it into y, so the scale is treated as uniform.
    /// </summary>
    public Vector2 MapScale = Vector2.zero;


    public int MapRegionInvaded = -1;

    public int MapRegionLost = -1;

    public int LastArmySize;
    public int MaxOilDerricsLevel;
    public int RegionInvadingCount;
    public bool CoinsBundleOfferDismissed;

    /// <summary>
    /// Absolute UTC deadline for the unlock-more-cards offer, saved as raw ticks.
    /// </summary>
    private DateTime _unlockMoreCardsOfferTime;
    public bool UnlockMoreCardsOfferActive;

    public bool UnlockMoreCardsOfferDismissed;
    public bool LikeItOfferDismissed;

    public List<Missile> HitMissiles = new List<Missile>();

    public bool WorldInvaded = false;

    public int ArmyRest = 0;

    public bool SecurityBought = false;

    public int BestInvasion = 1;

    /// <summary>
    /// Saved by its Id and restored by indexing the world's region list with that Id.
    /// </summary>
    public Region ActiveRegion = null;

    /// <summary>
    /// Rebuilt by LoadWorld from either the default world or the scenario's world.
    /// </summary>
    private World _world;

    private Scenario _scenario = null;

    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------

    public static GameSession Current;

    //--------------------------------------------------------------------------

    public Dictionary<string, SerializableValue> StateValues = new Dictionary<string, SerializableValue>();

    //--------------------------------------------------------------------------

    //--------------------------------------------------------------------------

    public GameSession()
    {
        // A session starts with a freshly built world because Deserialize reads into _world rather
        // than creating it.
        LoadWorld();
    }

    public GameSession(Scenario scenario)
    {
        // Must be assigned before LoadWorld, which reads it to pick the scenario's world.
        _scenario = scenario;
        LoadWorld();
    }

    //--------------------------------------------------------------------------

    public int Money
    {
        get
        {
            // Lazy default: an unset balance reads as GameConst.STARTING_MONEY and keeps that
            // value from then on.
            if (_money == -1)
            {
                _money = GameConst.STARTING_MONEY;
            }
            return _money;
        }
        set
        {
            // The event carries the new value and is raised before the field changes.
            Events.Instance.Raise(new MoneyChangedEvent(value));
            _money = value;
        }
    }

    public int Turns
    {
        get
        {
            if (_turns == -1)
            {
                _turns = 1;
            }
            return _turns;
        }
        set
        {
            Events.Instance.Raise(new TurnsChangedEvent(value));
            _turns = value;
        }
    }

    public int MoneySpend
    {
        get
        {
            return _moneySpend;
        }
        set
        {
            // Forwards only the difference to the player's lifetime total: raising from 10 to 25
            // adds 15, and lowering subtracts.
            Alpha.Player.RealPlayer.TotalMoneySpend += value - _moneySpend;
            _moneySpend = value;
        }
    }

    public World World
    {
        get
        {
            return _world;
        }
    }

    public Scenario Scenario
    {
        get
        {
            return _scenario;
        }
    }

    //--------------------------------------------------------------------------

    private void LoadWorld()
    {
        if (_scenario == null)
        {
            _world = Multiverse.CreateWorld(Multiverse.Worlds.Default);
        }
        else
        {
            _world = Multiverse.CreateWorld(_scenario.World);
        }
        _world.RecalculateRegionsStates();
    }

    /// <summary>
    /// Returns seconds left on the unlock-more-cards offer, or 0. Nothing starts before three
    /// battles. The first qualifying call arms a 3540-second deadline and returns 3540; later calls
    /// return the remainder clamped at 0, e.g. 600 seconds after arming it returns 2940.
    /// </summary>
    public float GetUnlockMoreCardsSaleTime()
    {
        float time = 0;
        if (BattlesCount >= 3)
        {
            if (!UnlockMoreCardsOfferActive)
            {
                time = 3540;
                _unlockMoreCardsOfferTime = DateTime.UtcNow.AddSeconds(time);
                UnlockMoreCardsOfferActive = true;
            }
            else
            {
                time = (float)(_unlockMoreCardsOfferTime.Subtract(DateTime.UtcNow).TotalSeconds);
                if (time < 0)
                {
                    time = 0;
                }
            }
        }
        return time;
    }

    public void ResetUnlockMoreCardsSaleTime()
    {
        // Moving the deadline to now makes the next call on an active offer return 0; it does not
        // clear UnlockMoreCardsOfferActive.
        _unlockMoreCardsOfferTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Returns seconds left on the coins bundle offer, measured from the player's stored timestamp
    /// once three region invasions have happened. An elapsed time of 0 or less, or of two days
    /// (172800 s) or more, restarts the 3540-second window and returns 3540. From 3540 s up to two
    /// days it returns 0; otherwise it returns the remainder, e.g. 540 s elapsed gives 3000.
    /// </summary>
    public float GetCoinsBundleSaleTime()
    {
        float time = 0;
        if (RegionInvadingCount >= 3)
        {
            DateTime now = DateTime.UtcNow;
            time = (float)(now.Subtract(Alpha.Player.RealPlayer.TokensOfferTimeStamp).TotalSeconds);
            if (time <= 0 || time >= 2 * 24 * 3600)
            {
                time = 3540; // 3540 / 60 = 59 minuts
                Alpha.Player.RealPlayer.TokensOfferTimeStamp = now;
            } else if (time >= 3540)
            {
                time = 0;
            } else
            {
                time = 3540 - time;
            }
        }
        return time;
     }

    public void ResetCoinsBundleSaleTime()
    {
        // Backdating the stamp by 3540 s makes the offer read as expired (0) until the two-day
        // mark restarts it.
        Alpha.Player.RealPlayer.TokensOfferTimeStamp = DateTime.UtcNow.AddSeconds(-3540);
    }

    /// <summary>
    /// Insert-or-overwrite, so a key appears at most once in StateValues.
    /// </summary>
    public void AddValue(string key, SerializableValue value)
    {
        if (StateValues.ContainsKey(key))
        {
            StateValues[key] = value;
        }
        else
        {
            StateValues.Add(key, value);
        }
    }

    //--------------------------------------------------------------------------

    public void Save()
    {
        // The file is chosen by whether a scenario is attached, matching the Type that Load takes.
        string fName = (_scenario == null) ? CAMPAIGN_FILE_NAME : SCENARIO_FILE_NAME;
        StorageOld.Save(this, fName);
    }

    public static void Load(Type type)
    {
        string fName = (type == Type.Campaign) ? CAMPAIGN_FILE_NAME : SCENARIO_FILE_NAME;
        if (StorageOld.FileExists(fName))
        {
            // Current must be set before LoadFromSave, which deserializes into Current rather than
            // into this.
            Current = new GameSession();
            Current.LoadFromSave(fName);
        }
        else
        {
            SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0));
        }
    }

    private void LoadFromSave(string fname)
    {
        // StorageOld.Load returns true when the file parses and also when no file is found; it
        // returns false only when reading threw.
        if (StorageOld.Load(Current, fname))
        {
            SceneTranslatorManager.Instance.SwitchScene("Gameplay", new VerticalSceneTranslator(1));
        }
        else
        {
            Debug.LogError("Backup corrupted to so we just loading the main menu. Sorry for that :(");
            // On failure the game is reset and Current cleared, so no half-filled session stays
            // reachable.
            Help.ResetGame(false);
            Current = null;
            SceneTranslatorManager.Instance.SwitchScene("MainMenu", new VerticalSceneTranslator(0));
        }
    }

    /// <summary>
    /// Writes a fixed field order that Deserialize reads back one for one; any field added, removed
    /// or moved must change both methods.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(GameConst.VERSION);

        // POINT OF IMPLEMENTING V1.3 STATE
        // !!! DON'T delete this !!!

        if (_scenario == null)
        {
            // A flag, then the scenario Id only when a scenario is attached.
            writer.Write(false);
        } else
        {
            writer.Write(true);
            writer.Write(_scenario.Id);
        }

        writer.Write((byte)State);
        writer.Write(_money);
        writer.Write(_turns);
        writer.Write(_moneySpend);
        writer.Write(CoinsSpend);
        writer.Write(ArmyRest);
        writer.Write(SecurityBought);
        writer.Write(BestInvasion);

        writer.Write(BattlesCount);
        writer.Write(LastArmySize);
        writer.Write(MaxOilDerricsLevel);

        writer.Write(RemovedQuestions.Count);
        for (int i = 0; i < RemovedQuestions.Count; i++)
        {
            writer.Write(RemovedQuestions[i]);
        }

        writer.Write(Mark);

        _world.Serialize(writer);

        // Presence flag first, then the Id, so a null region costs one byte.
        writer.Write(ActiveRegion != null);
        if (ActiveRegion != null)
        {
            writer.Write(ActiveRegion.Id);
        }

        Help.Write(writer, MapPosition);
        Help.Write(writer, MapAnchorPoint);
        // Only the x component of the scale is written.
        writer.Write(MapScale.x);
        writer.Write(MapRegionInvaded);
        writer.Write(MapRegionLost);
        writer.Write(WorldInvaded);
        writer.Write(LikeItOfferDismissed);

        writer.Write(UnlockMoreCardsOfferActive);
        writer.Write(UnlockMoreCardsOfferDismissed);
        // The DateTime is stored as raw ticks and rebuilt from them on load.
        writer.Write(_unlockMoreCardsOfferTime.Ticks);

        writer.Write(RegionInvadingCount);
        writer.Write(CoinsBundleOfferDismissed);

        writer.Write(MaxCapturedRegions);
        writer.Write(CompletedQuestsCount);
        writer.Write(CoinsFromQuestions);
        writer.Write(CoinsFromQuests);
        writer.Write(HitMissiles.Count);
        for (int i = 0; i < HitMissiles.Count; i++) {
            HitMissiles[i].Serialize(writer);
        }

        // The analytics cache sits between the missiles and the StateValues block and must be read
        // back at the same position.
        AnalyticsHelper.Instance.SerializeGameSessionCache(writer);

        // Called only when a Gameplay instance exists, and before the StateValues block is
        // written.
        if (Gameplay.Instance != null) {
            Gameplay.Instance.SaveRootState();
        }

        if (StateValues == null)
        {
            // A null dictionary is written as an empty one, count 0.
            writer.Write(0);
        }
        else
        {
            writer.Write(StateValues.Count);

            foreach(KeyValuePair<string, SerializableValue> pair in StateValues)
            {
                writer.Write(pair.Key);
                // Each value writes its own type tag before its data.
                pair.Value.Serialize(writer);
            }
        }
    }

    public void Deserialize(BinaryReader reader)
    {
        // Version comes first so the later steps can tell how the rest was written.
        Version = reader.ReadString();
        // Collections are emptied up front because the session may already hold data.
        RemovedQuestions.Clear();
        StateValues.Clear();

        // POINT OF IMPLEMENTING V1.3 GAME STATE

        if (Version.ToVersion() < new System.Version(1, 3))
        {
            // For files older than 1.3, the byte in the scenario-flag position is read and
            // ignored, and no scenario Id is expected after it.
            reader.ReadBoolean();
        } 
        else if (reader.ReadBoolean())
        {
            // A scenario save swaps in that scenario and rebuilds the world, which has to happen
            // before _world.Deserialize below reads into it.
            QuestControl.Instance.HideButton(true);
            _scenario = Scenarios.All[reader.ReadInt32() + 1];
            LoadWorld();
        }

        State = (States)reader.ReadByte();
        _money = reader.ReadInt32();
        _turns = reader.ReadInt32();
        _moneySpend = reader.ReadInt32();
        CoinsSpend = reader.ReadInt32();
        ArmyRest = reader.ReadInt32();
        SecurityBought = reader.ReadBoolean();
        BestInvasion = reader.ReadInt32();

        BattlesCount = reader.ReadInt32();
        LastArmySize = reader.ReadInt32();
        MaxOilDerricsLevel = reader.ReadInt32();

        int questionCount = reader.ReadInt32();
        for (int i = 0; i < questionCount; i++)
        {
            RemovedQuestions.Add(reader.ReadInt32());
        }

        Mark = reader.ReadString();

        _world.Deserialize(reader);

        if (reader.ReadBoolean())
        {
            ActiveRegion = _world.Regions[reader.ReadInt32()];
        }

        MapPosition = Help.ReadVector2(reader);
        MapAnchorPoint = Help.ReadVector2(reader);
        // One stored float fills both axes.
        MapScale.x = reader.ReadSingle();
        MapScale.y = MapScale.x;

        MapRegionInvaded = reader.ReadInt32();
        MapRegionLost = reader.ReadInt32();
        WorldInvaded = reader.ReadBoolean();
        LikeItOfferDismissed = reader.ReadBoolean();
        UnlockMoreCardsOfferActive = reader.ReadBoolean();
        UnlockMoreCardsOfferDismissed = reader.ReadBoolean();
        _unlockMoreCardsOfferTime = new DateTime(reader.ReadInt64());
        RegionInvadingCount = reader.ReadInt32();
        CoinsBundleOfferDismissed = reader.ReadBoolean();

        MaxCapturedRegions = reader.ReadInt32();
        CompletedQuestsCount = reader.ReadInt32();
        CoinsFromQuestions = reader.ReadInt32();
        CoinsFromQuests = reader.ReadInt32();
        int missileCount = reader.ReadInt32();
        // Replaced by a new list sized to the stored count rather than cleared.
        HitMissiles = new List<Missile>(missileCount);
        for (int i = 0; i < missileCount; i++) {
            HitMissiles.Add(new Missile(reader));
        }

        AnalyticsHelper.Instance.DeserializeGameSessionCache(reader);

         // StateValues was emptied at the start, so a key repeated in the file would make
         // Dictionary.Add throw.
         var valueCount = reader.ReadInt32();
        if (valueCount > 0)
        {
            for(int i=0;i<valueCount;i++)
            {
                StateValues.Add(reader.ReadString(), new SerializableValue(reader));
            }
        }
    }
}

/// <summary>
/// Tagged value for StateValues that pairs an object with a Types tag. In code it is built through
/// the implicit conversions below, so assigning a string, number, bool, byte, vector, quaternion or
/// color to a SerializableValue picks the tag automatically.
/// </summary>
public class SerializableValue : ISerializable
{
    /// <summary>
    /// Numbered implicitly from 0 by position (Float 0 through Byte 10), and those numbers are the
    /// tags in saved files, so reordering changes how existing saves decode.
    /// </summary>
    private enum Types: byte
    {
        Float,
        String,
        Int32,
        Double,
        UInt32,
        Vector3,
        Vector2,
        Quaternion,
        Color,
        Boolean,
        Byte
    }

    public object Value;
    private Types Type;

    private SerializableValue(object value, Types type)
    {
        Type = type;
        Value = value;
    }

    public SerializableValue(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void Serialize(BinaryWriter writer)
    {
        // Tag byte first, then the payload for that tag; each case unboxes Value with its exact
        // type, so Value must hold that type.
        writer.Write((byte)Type);
        switch(Type)
        {
            case Types.Float: writer.Write((float)Value); break;
            case Types.String: writer.Write((string)Value); break;
            case Types.Int32: writer.Write((int)Value); break;
            case Types.UInt32: writer.Write((uint)Value); break;
            case Types.Double: writer.Write((double)Value); break;
            case Types.Vector2:
                {
                    Vector2 v = (Vector2)Value;
                    writer.Write(v.x);
                    writer.Write(v.y);
                }
                break;
            case Types.Vector3:
                {
                    Vector3 v = (Vector3)Value;
                    writer.Write(v.x);
                    writer.Write(v.y);
                    writer.Write(v.z);
                }
                break;
            case Types.Quaternion:
                {
                    Quaternion v = (Quaternion)Value;
                    // Quaternion is written w, x, y, z; Deserialize reads the components in the
                    // same order.
                    writer.Write(v.w);
                    writer.Write(v.x);
                    writer.Write(v.y);
                    writer.Write(v.z);
                }
                break;
            case Types.Color:
                {
                    Color v = (Color)Value;
                    writer.Write(v.r);
                    writer.Write(v.g);
                    writer.Write(v.b);
                    writer.Write(v.a);
                }
                break;
            case Types.Boolean: writer.Write((bool)Value); break;
            case Types.Byte: writer.Write((byte)Value); break;
        }
    }

    public void Deserialize(BinaryReader reader)
    {
        // An unknown tag matches no case, reads no payload and leaves Value unchanged.
        Type = (Types)reader.ReadByte();
        switch (Type)
        {
            case Types.Float: Value = reader.ReadSingle(); break;
            case Types.String: Value = reader.ReadString(); break;
            case Types.Int32: Value = reader.ReadInt32(); break;
            case Types.UInt32: Value = reader.ReadUInt32(); break;
            case Types.Double: Value = reader.ReadDouble(); break;
            // Object initializer assignments run left to right, so the reads consume the
            // components in the order Serialize wrote them.
            case Types.Vector2: Value = new Vector2() { x = reader.ReadSingle(), y = reader.ReadSingle() }; break;
            case Types.Vector3: Value = new Vector3() { x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle() }; break;
            case Types.Quaternion: Value = new Quaternion() { w = reader.ReadSingle(), x = reader.ReadSingle(), y = reader.ReadSingle(), z = reader.ReadSingle() }; break;
            case Types.Color: Value = new Color() { r = reader.ReadSingle(), g = reader.ReadSingle(), b = reader.ReadSingle(), a = reader.ReadSingle() }; break;
            case Types.Boolean: Value = reader.ReadBoolean(); break;
            case Types.Byte: Value = reader.ReadByte(); break;
        }
    }

    public static implicit operator SerializableValue(string value)
    {
        return new SerializableValue(value, Types.String);
    }

    public static implicit operator SerializableValue(float value)
    {
        return new SerializableValue(value, Types.Float);
    }

    public static implicit operator SerializableValue(int value)
    {
        return new SerializableValue(value, Types.Int32);
    }

    public static implicit operator SerializableValue(uint value)
    {
        return new SerializableValue(value, Types.UInt32);
    }

    public static implicit operator SerializableValue(double value)
    {
        return new SerializableValue(value, Types.Double);
    }

    public static implicit operator SerializableValue(Vector2 value)
    {
        return new SerializableValue(value, Types.Vector2);
    }

    public static implicit operator SerializableValue(Vector3 value)
    {
        return new SerializableValue(value, Types.Vector3);
    }

    public static implicit operator SerializableValue(Quaternion value)
    {
        return new SerializableValue(value, Types.Quaternion);
    }

    public static implicit operator SerializableValue(Color value)
    {
        return new SerializableValue(value, Types.Color);
    }

    public static implicit operator SerializableValue(bool value)
    {
        return new SerializableValue(value, Types.Boolean);
    }

    public static implicit operator SerializableValue(byte value)
    {
        return new SerializableValue(value, Types.Byte);
    }
}
