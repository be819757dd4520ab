/*
 * Records a launch from Origin to Target with its launch and impact turns, serialized as four ints
 * in the same order they are read back. HitTurn allows three turns per unit of distance: distance
 * 2 launched on turn 10 hits on turn 16.
 */
using System.IO;

public class Missile:ISerializable
{
    public int Origin;
    public int Target;
    public int LaunchedTurn;
    public int HitTurn;

    public Missile()   { }

    public Missile(int from,int target)
    {
        Origin = from;
        Target = target;
        LaunchedTurn = GameSession.Current.Turns;
        HitTurn = LaunchedTurn + GameSession.Current.World.GetDistanceBetween(from, target)*3;
    }

    public Missile(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void Deserialize(BinaryReader reader)
    {
            Origin = reader.ReadInt32();
            Target = reader.ReadInt32();
            LaunchedTurn = reader.ReadInt32();
            HitTurn = reader.ReadInt32();
    }

    public void Serialize(BinaryWriter writer)
    {            
            writer.Write(Origin);
            writer.Write(Target);
            writer.Write(LaunchedTurn);
            writer.Write(HitTurn);
    }
}
