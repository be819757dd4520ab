using UnityEngine;

namespace Host
{
    /// <summary>The prefab registry: for each Resources path that the game loads as a prefab, the builder that makes its objects.
    /// Builders run once, on first load, with their objects kept out of the scenes; Instantiate clones them.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
            // Example: Resources.RegisterPrefab("Prefabs/Maps/Default", PrefabsC2.BuildMap);
            Resources.RegisterPrefab("Prefabs/Maps/Default", PrefabsC2.BuildMap);
            Resources.RegisterPrefab("Prefabs/modalCamera", PrefabsF2.BuildModalCamera);
            Resources.RegisterPrefab("SceneShadow", PrefabsF2.BuildSceneShadow);
            Resources.RegisterPrefab("Prefabs/Splash", PrefabsC2.BuildSplash);
            Resources.RegisterPrefab("Prefabs/MainMenuLogo", PrefabsDM.BuildMainMenuLogo);
            Resources.RegisterPrefab("Prefabs/Mask", PrefabsDM.BuildMask);
            Resources.RegisterPrefab("Prefabs/BattleSplash", PrefabsC1.BuildBattleSplash);
            Resources.RegisterPrefab("Prefabs/CardPointer", PrefabsC1.BuildCardPointer);
            Resources.RegisterPrefab("Particles/Rain", PrefabsC1.BuildRain);
            Resources.RegisterPrefab("Particles/Clouds", PrefabsC1.BuildClouds);
            Resources.RegisterPrefab("Particles/CardFlames", PrefabsC1.BuildCardFlames);
            Resources.RegisterPrefab("Particles/Confetti", () => PrefabsC1.BuildParticles("Confetti"));
            Resources.RegisterPrefab("Particles/Charge", () => PrefabsC1.BuildParticles("Charge"));
            Resources.RegisterPrefab("Particles/Release", () => PrefabsC1.BuildParticles("Release"));
            Resources.RegisterPrefab("Particles/Heal", () => PrefabsC1.BuildParticles("Heal"));
        }
    }
}
