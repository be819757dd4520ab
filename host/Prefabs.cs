using UnityEngine;

namespace Host
{
    /// <summary>The prefab registry: for each Resources path that the game loads as a prefab, the builder that makes its objects.
    /// Builders run once, on first load, with their objects kept out of the scenes; Instantiate clones them.</summary>
    public static class Prefabs
    {
        /// <summary>
        /// Each path must equal, exactly, the string the game loads. A path not listed here gets no
        /// builder from this registry.
        /// </summary>
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/Maps/Default", MapPrefabs.BuildMap);
            Resources.RegisterPrefab("Prefabs/modalCamera", DialogPrefabs.BuildModalCamera);
            Resources.RegisterPrefab("SceneShadow", DialogPrefabs.BuildSceneShadow);
            Resources.RegisterPrefab("Prefabs/Splash", MapPrefabs.BuildSplash);
            Resources.RegisterPrefab("Prefabs/MainMenuLogo", MenuPrefabs.BuildMainMenuLogo);
            Resources.RegisterPrefab("Prefabs/Mask", MenuPrefabs.BuildMask);
            Resources.RegisterPrefab("Prefabs/BattleSplash", BattlePrefabs.BuildBattleSplash);
            Resources.RegisterPrefab("Prefabs/CardPointer", BattlePrefabs.BuildCardPointer);
            Resources.RegisterPrefab("Particles/Rain", BattlePrefabs.BuildRain);
            Resources.RegisterPrefab("Particles/Clouds", BattlePrefabs.BuildClouds);
            Resources.RegisterPrefab("Particles/CardFlames", BattlePrefabs.BuildCardFlames);
            // One builder serves four paths. The name passed must stay "Confetti" or "Heal" for
            // those effects to remove themselves.
            Resources.RegisterPrefab("Particles/Confetti", () => BattlePrefabs.BuildParticles("Confetti"));
            Resources.RegisterPrefab("Particles/Charge", () => BattlePrefabs.BuildParticles("Charge"));
            Resources.RegisterPrefab("Particles/Release", () => BattlePrefabs.BuildParticles("Release"));
            Resources.RegisterPrefab("Particles/Heal", () => BattlePrefabs.BuildParticles("Heal"));
        }
    }
}
