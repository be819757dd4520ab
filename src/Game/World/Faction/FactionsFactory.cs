/// <summary>
/// Builds the six factions each region starts with, pairing ids 0 to 5 with the name constants
/// above.
/// </summary>
public class FactionsFactory
{
    public const string POLICE = "Police";
    public const string PEOPLE = "People";
    public const string RICHES = "Riches";
    public const string OPPOSITION = "RightDefenders";
    public const string MAFIA = "Mafia";
    public const string ARMY = "Military";

    /// <summary>
    /// Each enum value equals the id that CreateForRegion gives the matching faction; for example,
    /// Mafia is 5.
    /// </summary>
    public enum Factions { Police,Military,People,Oligarchs,RightDefenders,Mafia}

    public static Faction[] CreateForRegion()
    {
        Faction[] result = new Faction[]
        {
            new Faction(0,POLICE),
            new Faction(1,ARMY),
            new Faction(2,PEOPLE),
            new Faction(3,RICHES),
            new Faction(4,OPPOSITION),
            new Faction(5,MAFIA)
        };

        return result;
    }

}
