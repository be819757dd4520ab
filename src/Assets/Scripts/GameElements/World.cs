/*
 * Holds the campaign map as an array of regions whose neighbour lists are indices into that same
 * array, plus the index of the home region. Region states drive progression: owned regions make
 * their unavailable neighbours available, and the owned count and the full-invasion check read the
 * same states. The world is written as home index, region count, then each region in order, and
 * Deserialize reads that same layout back.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class World : ISerializable
{
	public Region[] Regions;
	private int _home;
    public string Map;

	public World()
	{
	}

    public World(int home)
	{
        _home = home;
    }

	public Region Home
	{
		get
		{
			// Regions must be assigned before this is read.
			return Regions[_home];
		}
	}

    public MapController Controller
    {
        get
        {
            // Each read loads the prefab at the resource path in Map and instantiates a new scene
            // object.
            return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(Map)).GetComponent<MapController>();
        }
    }

	public void UpdateFactionNames()
	{
		for (int i = 0; i < Regions.Length; i++)
		{
			for (int j = 0; j < Regions[i].Factions.Length; j++)
			{
                Regions[i].Factions[j].Name = LangLibrary.GetText("Fractions." + Regions[i].Factions[j].KeyName);
            }
		}
	}

    public int GetDistanceBetween(int from, int to)
    {
        // The arrays hold 13 entries, so from, to and every neighbour index must be below 13.
        int[] distances = new int[13];
        bool[] progress = new bool[13];
        for (int i = 0; i < distances.Length; i++)
        {
            // int.MaxValue marks a region not yet reached, and it is what an unreachable target
            // returns.
            distances[i] = int.MaxValue;
        }
        distances[from] = 0;
        SetDistancesFrom(from, ref distances, ref progress);
        return distances[to];
    }

    /// <summary>
    /// Depth-first search that sets each neighbour to one hop more and recurses when that improves
    /// it. Progress marks only the current path and is cleared on return, so a region can be
    /// re-entered by a shorter route. Example: with edges 0-1, 1-2 and 0-2, starting at 0, region 2
    /// first gets 2 via 1, then drops to 1 directly from 0.
    /// </summary>
    private void SetDistancesFrom(int from, ref int[] distances, ref bool[] progress)
    {
        progress[from] = true;
        for (int i = 0; i < Regions[from].Neighbours.Length; i++)
        {
            int toID = Regions[from].Neighbours[i];
            if (!progress[toID] && distances[toID] > distances[from] + 1)
            {
                distances[toID] = distances[from] + 1;
                SetDistancesFrom(toID, ref distances, ref progress);
            }
        }
        progress[from] = false;
    }

    public void RecalculateRegionsStates()
    {
        // Available regions are reset first, so availability comes only from current ownership.
        Region[] regions = Regions.Where(r => r.State == Region.States.Available).ToArray();
        for (int i = 0; i < regions.Length; i++)
        {
            regions[i].State = Region.States.Unavailable;
        }
        for (int i = 0; Regions.Length > i; i++)
        {
            if (Regions[i].State == Region.States.Owned)
            {
                for (int j = 0; j < Regions[i].Neighbours.Length; j++)
                {
                    if (Regions[Regions[i].Neighbours[j]].State == Region.States.Unavailable)
                    {
                        Regions[Regions[i].Neighbours[j]].State = Region.States.Available;
                    }
                }
            }
        }
    }

    public int GetOwnedRegionsCount()
    {
        var regions = Regions;
        int count = 0;
        for (int i = 0; i < regions.Length; i++)
        {
            if (regions[i].State == Region.States.Owned)
            {
                count++;
            }
        }
        return count;
    }

    public bool CheckWorldInvaded()
    {
        var regions = Regions;
        // Returns false at the first region that is not owned; an empty array counts as invaded.
        for (int i = regions.Length - 1; i >= 0; i--)
        {
            if (regions[i].State != Region.States.Owned)
            {
                return false;
            }
        }
        return true;
    }

    public void EnableTaunts()
    {
        for (int i = 0; i < Regions.Length; i++)
        {
            // The region with Id 0 keeps its counts; Id 4 gets 13 neutral messages, the others 12.
            if (Regions[i].Id != 0)
            {
				if (Regions[i].Id == 4)
				{
					Regions[i].NeutralMessagesCount = 13;
					Regions[i].ThreatMessagesCount = 14;
				}
				else
				{
					Regions[i].NeutralMessagesCount = 12;
					Regions[i].ThreatMessagesCount = 14;
				}
            }
        }
    }

    #region ISerializable
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(_home);
        writer.Write(Regions.Length);
        for (int i = 0; i < Regions.Length; i++)
        {
            Regions[i].Serialize(writer);
        }
    }

    public void Deserialize(BinaryReader reader)
    {
        _home = reader.ReadInt32();
        int regionsCount = reader.ReadInt32();
        // Without an array, regions are built from the stream; otherwise existing ones are
        // overwritten in place, which needs at least regionsCount of them.
        if (Regions == null)
        {
            Regions = new Region[regionsCount];
            for (int i = 0; i < regionsCount; i++)
            {
                Regions[i] = new Region(reader);
            }
        }
        else
        {
            for (int i = 0; i < regionsCount; i++)
            {
                Regions[i].Deserialize(reader);
            }
        }
    }
    #endregion ISerializable
}
