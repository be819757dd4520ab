using UnityEngine;

namespace Host
{
    /// <summary>The prefab registry: for each Resources path that the game loads as a prefab, the builder that makes its objects.
    /// Builders run once, on first load, with their objects kept out of the scenes; Instantiate clones them.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
        }
    }
}
