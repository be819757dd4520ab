/// <summary>
/// Exposes a fixed leaderboard identifier string through a read-only static property.
/// </summary>
public static class Leaderboards
{
    public static string Turns { get { return "LEADERBOARD_ID_TURNS"; } }
}
