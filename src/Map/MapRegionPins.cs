/// <summary>
/// Kind of pin shown over a region of the map
/// </summary>
public enum MapRegionPins
{
    None,
    Info,
    Warning,
    Passion,
    War,
    Alert
}

/// <summary>
/// Event icons shown over a region of the map
/// </summary>
[System.Flags]
public enum RegionIcons
{
    None = 0,
    Disaster = 1,
    Epidemic = 2,
    War = 4
}
