/// <summary>
/// Builds the playable world for each scenario. CreateDefaultWorld lays out thirteen regions, each
/// linked to others by neighbour indices. The two scenario builders start from that layout with a
/// different home index, then override power, level ranges, ownership, buildings, faction
/// reputation and links. CreateWorld picks the builder from the enum.
/// </summary>
public static class Multiverse
{
	public enum Worlds { Default,AmerigoScenario, SyberiaDomination}
	public static World CreateWorld(Worlds world)
	{
        switch (world)
        {
            // The default label catches Worlds.Default and any undefined enum value; only this
            // path enables taunts.
            default:
                World defaultWorld = CreateDefaultWorld();
                defaultWorld.EnableTaunts();         
                return defaultWorld;
            case Worlds.AmerigoScenario:
                return CreateForAmerigoScenario();
            case Worlds.SyberiaDomination:
                return CreateForSyberiaDomination(); 
        }
    }

    /// <summary>
    /// The home index is passed to World; with the default of 0 it matches Tyrania, the one region
    /// this layout marks Owned.
    /// </summary>
    private static World CreateDefaultWorld(int home=0)
    {
        World world=new World(home);
        world.Map = "Prefabs/Maps/Default";
        world.Regions = new Region[]
        {
                new Region(Region.Names.Tyrania)
                {
                    // Neighbours are indices into this Regions array, and every link appears on
                    // both ends; for example, Tyrania lists 1 and Tarzania lists 0, so keep both
                    // sides in step when editing.
                    Neighbours = new int[] { 1,6 },                    
                    DictatorAvatar = new int[] {0,19,1,17 },
                    TotalPower = 35,
                    MinLevel=1,
                    MaxLevel=1,
                    State=Region.States.Owned
                },
                new Region(Region.Names.Tarzania)
                {
                    Neighbours = new int[] { 0, 2 , 8},
                    DictatorAvatar = new int[] { 3,18,15,16 },
                    TotalPower = 40,
                    MinLevel=1,
                    MaxLevel=1
                },
                new Region(Region.Names.Saharia)
                {
                    Neighbours = new int[] { 1, 3, 5 , 8 , 10},
                    DictatorAvatar = new int[4],
                    TotalPower = 50,
                    MinLevel=1,
                    MaxLevel=2,
               },
                new Region(Region.Names.OldUnion)
                {
                    Neighbours = new int[] { 2, 4, 5, 7 },
                    DictatorAvatar = new int[] { 0,17,14,15 },
                    TotalPower = 80,
                    MinLevel=2,
                    MaxLevel=4
                },

                new Region(Region.Names.Siberia)
                {
                    Neighbours = new int[] { 3, 5 },
                    DictatorAvatar = new int[] {0,9,22,10 },
                    TotalPower = 100,
                    MinLevel=2,
                    MaxLevel=5
                },
                new Region(Region.Names.GreatAsia)
                {
                    Neighbours = new int[] { 2, 3, 4, 6 },
                    DictatorAvatar = new int[] { 1,5,23,8 },
                    TotalPower = 65,
                    MinLevel=2,
                    MaxLevel=3
                },
                  new Region(Region.Names.Oceania)
                {
                    Neighbours = new int[] { 0, 5 },
                    DictatorAvatar = new int[] { 0,15,12,14 },
                    TotalPower = 50,
                    MinLevel=1,
                    MaxLevel=3
                },
                  new Region(Region.Names.Greendom)
                {
                    Neighbours = new int[] { 3,12 },
                    DictatorAvatar = new int[] {0,16,13,5 },
                    TotalPower = 70,
                    MinLevel=2,
                    MaxLevel=4
                },
                  new Region(Region.Names.Amazonia)
                {
                    Neighbours = new int[] { 1, 2, 9 ,10},
                    DictatorAvatar = new int[] { 0,1,1,1 },
                    TotalPower = 45,
                    MinLevel=1,
                    MaxLevel=3
                },

                  new Region(Region.Names.Argrntia)
                {
                    Neighbours = new int[] { 8},
                    DictatorAvatar = new int[] { 3,33,7,6 },
                    TotalPower = 55,
                    MinLevel=2,
                    MaxLevel=3
                },
                new Region(Region.Names.Amerigo)
                {
                    Neighbours = new int[] { 2, 8 ,12},
                    DictatorAvatar = new int[] {0,10,9,12 },
                    TotalPower = 100,
                    MinLevel=2,
                    MaxLevel=5
                },
                new Region(Region.Names.Whaleland)
                {
                    Neighbours = new int[] { 12 },
                    DictatorAvatar = new int[] { 0,3,3,5 },
                    TotalPower = 80,
                    MinLevel=1,
                    MaxLevel=4
                },
                new Region(Region.Names.Mapleland)
                {
                    Neighbours = new int[] { 7,10 ,11},
                    DictatorAvatar = new int[] {0,14,25,24  },
                    TotalPower = 90,
                    MinLevel=2,
                    MaxLevel=4
                },
        };

        return world;
    }

    private static World CreateForAmerigoScenario()
    {
        // Home 10 is Amerigo's position in the default array, the region this scenario marks Owned
        // below.
        World world = CreateDefaultWorld(10);
        foreach (var region in world.Regions)
        {
            // Each case sets power and a level range by region Id. Saharia (2) is pinned at level
            // 3, and any Id without a case gets power 50 with levels 1 to 3.
            switch (region.Id)
            {
                case 12: region.TotalPower = 50; region.MinLevel = 1; region.MaxLevel = 3; break;
                case 8: region.TotalPower = 65; region.MinLevel = 1; region.MaxLevel = 2; break;
                case 7: region.TotalPower =60; region.MinLevel = 1; region.MaxLevel = 4; break;
                case 1: region.TotalPower = 75; region.MinLevel = 1; region.MaxLevel = 3; break;
                case 3: region.TotalPower = 75; region.MinLevel = 2; region.MaxLevel = 4; break;
                case 2: region.TotalPower = 85; region.MinLevel = 3; region.MaxLevel = 3; break;
                case 5: region.TotalPower = 90; region.MinLevel = 3; region.MaxLevel = 5; break;
                default:
                    region.TotalPower = 50; region.MinLevel = 1; region.MaxLevel = 3; break;
            }
        }
        // The default layout marks Tyrania Owned. Setting it to Unavailable here leaves Amerigo,
        // set just below, as the owned region at the home index.
        world.Regions[0].State = Region.States.Unavailable;
        var amerigo = world.Regions[10];
        amerigo.State = Region.States.Owned;
        amerigo.OilDerrick.Level = 2;
        amerigo.AgitpropTower.Level = 1;
        amerigo.Bank.Level = 2;
        amerigo.Jail.Level = 1;
        // Every faction of the home region starts at reputation 15 with no pending change.
        for (int i = 0; i < amerigo.Factions.Length; i++)
        {
            amerigo.Factions[i].Reputation = 15;
            amerigo.Factions[i].ReputationChanges = 0;
        }

        // These three overrides cut Saharia (2) off from Amazonia (8) and Amerigo (10). Both ends
        // are changed, so the links stay symmetric.
        world.Regions[10].Neighbours = new int[] { 8, 12 };
        world.Regions[8].Neighbours = new int[] { 1, 9, 10 };
        world.Regions[2].Neighbours = new int[] { 1, 3, 5 };

        return world;
    }

    private static World CreateForSyberiaDomination()
    {
        // Home 4 is Siberia's index, the region whose factions are reset below.
        World world = CreateDefaultWorld(4);
        foreach(var region in world.Regions)
        {
            // In this scenario every region starts Owned with its oil derrick at level 2.
            region.State = Region.States.Owned;
            region.OilDerrick.Level = 2;
        }

        var siberia = world.Regions[4];
        for(int i=0;i<siberia.Factions.Length;i++)
        {
            siberia.Factions[i].Reputation = 15;
            siberia.Factions[i].ReputationChanges = 0;
        }

        return world;
    }
}
